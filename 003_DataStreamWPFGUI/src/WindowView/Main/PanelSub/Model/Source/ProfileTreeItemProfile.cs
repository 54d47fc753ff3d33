/*
 * Folder node for one source profile whose children are loaded in the background. StartLoadSource
 * clears the children and starts a find action through the messenger, keeping the tracker so that
 * a second start is ignored and a load can be cancelled. On completion the result is read on the
 * calling thread, with any exception swallowed. The work then moves to the UI dispatcher, which
 * clears the tracker. If a result arrived, the dispatcher also replaces the children with
 * descriptor nodes, expands the folder and reports back through the owner chain.
 */
using System;
using System.Windows;
using DataStream.Engine.Actions.Preview;
using DataStream.Engine.Job;
using DataStream.Engine.Job.Processors.Interface;
using DataStream.Engine.Job.Rules;
using static WelmeLio.Core.Architecture.Background;
using WelmeLio.Core.Architecture.Interface;

namespace DataStream.WPFGUI.WindowView.Main.PanelSub.Model.Source
{
    /// <summary>
    /// A profile of a source container; its children are the source files found for it.
    /// </summary>
    public class ProfileTreeItemProfile : ProfileTreeDirectory
    {
        private readonly ISourceProfile _sourceProfile;
        private JobRule_Base _ruleProfile;
        private ITracker _trackerLoadItems;

        protected internal ProfileTreeItemProfile(ISourceProfile sourceProfile) : base(string.Empty)
        {
            _sourceProfile = sourceProfile;
        }

        /// <summary>
        /// Null until the profile's rule can be found through the tree's JobRules.
        /// </summary>
        public override string Name => Rule?.Name;

        /// <summary>
        /// Cached once found. While the lookup gives null, for example before the node is attached
        /// under a root, it is retried on each access.
        /// </summary>
        public JobRule_Base Rule => _ruleProfile ?? (_ruleProfile = JobRules?.SourceProfiles?.FindByID(_sourceProfile.ID));

        public ITracker TaskLoadItems
        {
            get => _trackerLoadItems;
            private set
            {
                // IsLoadingItems is derived from the tracker, so its change is raised only when
                // the tracker itself changes.
                if (SetAndNotify(ref _trackerLoadItems, value))
                    RaisePropertyChanged(nameof(IsLoadingItems));
            }
        }

        public bool IsLoadingItems => _trackerLoadItems != null && _trackerLoadItems.IsCompleted() == false;

        public void StartLoadSource(JobExecutor jobExecutor)
        {
            if (IsLoadingItems)
                return;

            var findParams = new FindSourceDescriptorsParams
            {
                ProcessorExecutor = jobExecutor,
                SourceProfile = _sourceProfile,
            };

            // Old children are removed at once, so the folder stays empty while the load runs.
            Children.Clear();
            TaskLoadItems = Messenger.Start<FindSourceDescriptorsAction, FindSourceDescriptorsParams, FindSourceDescriptorsResult>(findParams, AsyncLoadSourceComplete);
        }

        public void StopLoadSource()
        {
            if (IsLoadingItems)
                _trackerLoadItems.Cancel();
        }

        private void AsyncLoadSourceComplete(ITracker<FindSourceDescriptorsResult> tracker)
        {
            FindSourceDescriptorsResult findResult = null;
            try
            {
                // Any exception from Result becomes a null result. On the UI thread that only
                // clears the tracker and leaves the children empty.
                findResult = tracker.Result;
            }
            catch (Exception)
            {
            }

            Action<FindSourceDescriptorsResult> syncAction = SyncLoadSourceComplete;
            // The children and tracker are changed on the UI dispatcher rather than on the thread
            // that ran this callback.
            Application.Current.Dispatcher.BeginInvoke(syncAction, findResult);
        }

        private void SyncLoadSourceComplete(FindSourceDescriptorsResult sourceResult)
        {
            TaskLoadItems = null;

            if (sourceResult != null)
            {
                Children.Clear();
                foreach (var descriptor in sourceResult.Result)
                {
                    Children.Add(new ProfileTreeItemDescriptor(descriptor));
                }
                IsExpanded = true;
                // Any null link in the owner chain skips this notification.
                Root?.Owner?.Owner?.Owner?.CompleteFetchItems(this);
            }
        }
    }
}
