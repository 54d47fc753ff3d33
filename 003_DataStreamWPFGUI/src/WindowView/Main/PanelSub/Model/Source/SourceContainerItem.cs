/*
 * Wraps one source container as a view-model entry whose profile tree and background loading exist
 * only while it belongs to a collection. Setting Owner to a collection builds a fresh
 * ProfileTreeRoot, subscribes to its selection event and asks the panel to fetch items. Clearing
 * Owner unsubscribes, drops the tree and cancels any running load. StartLoadSource runs a profile
 * search in the background, and its completion is moved to the UI dispatcher, where the tree's
 * children are replaced with one node per profile. ResolveSources and RemoveRule use the tree, so
 * Owner must be set before calling them.
 */
namespace DataStream.WPFGUI.WindowView.Main.PanelSub.Model.Source
{
    using DataStream.Engine.Actions.Preview;
    using DataStream.Engine.Job;
    using DataStream.Engine.Job.Processors.Interface;
    using DataStream.Engine.Job.Rules;
    using DataStream.Engine.Job.Rules.SourceContainer.Shared;
    using DataStream.WPFGUI.WindowView.Main.PanelSub.Model.Interface;
    using static WelmeLio.Core.Architecture.Background;
    using WelmeLio.Core.Architecture.Interface;
    using WelmeLio.Core.MVVM.Helper;
    using WelmeLio.Core.MVVM.ViewModel.BoundTypes;
    using System;
    using System.Collections.Generic;
    using System.Windows;

    public class SourceContainerItem
        : ItemList<ISourceContainer>
        , ISourceDescriptorContainer
    {
        /// <summary>
        /// Lazily cached by Rule: once found it is kept, while a null lookup is retried on the next
        /// read.
        /// </summary>
        private RuleSource_Base _ruleContainer = null;
        private ProfileTreeRoot _treeRoot = null;
        private SourceContainerItemCollection _parent = null;
        private ITracker _trackerLoadItems;
        private bool _expanded = false;

        public SourceContainerItem(ISourceContainer location)
            : base(location)
        { }

        //-----------------------------------------------------------

        /// <summary>the item we are wrapping into a view model</summary>
        public ISourceContainer Container
        {
            get
            {
                return this.Model;
            }
        }

        public JobRule_Base Rule
        {
            get
            {
                if (_ruleContainer is null)
                {
                    // Matches on the container's ID; stays null while the item is detached,
                    // because JobRules is then null.
                    _ruleContainer = this.JobRules?.SourceContainers?.FindByID(this.Model.ID);
                }

                return _ruleContainer;
            }
        }

        public ProfileTreeRoot ItemTree { get { return _treeRoot; } }

        public JobRules JobRules
        {
            get
            {
                // Reached through the owning collection and then its panel, so it is null while
                // the item is detached.
                return this.Owner?.Owner?.JobRules;
            }
        }
        public ITracker TaskLoadItems
        {
            get { return _trackerLoadItems; }
            // IsLoadingItems is computed from the tracker, so it is announced as changed whenever
            // the tracker is replaced.
            private set { if (SetAndNotify(ref _trackerLoadItems, value)) RaisePropertyChanged(nameof(IsLoadingItems)); }
        }

        public InvertableBool IsLoadingItems
        {
            get
            {
                if (_trackerLoadItems != null)
                {
                    // True while a tracker exists and reports not completed; false when there is
                    // no tracker.
                    return (InvertableBool)!_trackerLoadItems.IsCompleted();
                }
                return (InvertableBool)false;
            }
        }

        public bool Expanded
        {
            get { return _expanded; }
            set { SetAndNotify(ref _expanded, value); }
        }

        //-----------------------------------------------------------

        internal SourceContainerItemCollection Owner
        {
            get { return _parent; }
            set
            {
                // Re-assigning the same collection does nothing, so the tree is not rebuilt and no
                // duplicate fetch starts.
                if (!object.Equals(_parent, value))
                {
                    // Detach from the old collection: unsubscribe first so the discarded tree can
                    // no longer forward selections, then cancel any load.
                    if (_treeRoot != null)
                    {
                        _treeRoot.SelectedFileChanged -= _treeRoot_SelectedFileChanged;
                        _treeRoot = null;
                        StopLoadSource();
                    }

                    _parent = value;

                    if (_parent != null)
                    {
                        _treeRoot = new ProfileTreeRoot(this);
                        _treeRoot.SelectedFileChanged += _treeRoot_SelectedFileChanged;
                        // now start loading the individual source files

                        _parent.Owner.StartFetchItems(this);
                    }
                }
            }
        }

        // call when all i want to know about are profiles
        public void StartLoadSource(JobExecutor jobExecutor)
        {
            // While a load is running, a second call does nothing, so at most one profile search
            // per item is in flight.
            if (!(bool)this.IsLoadingItems)
            {
                FindSourceProfilesParams p = new FindSourceProfilesParams()
                {
                    ProcessorExecutor = jobExecutor,
                    SourceContainer = this.Model
                };

                // Storing the tracker makes IsLoadingItems true; AsyncLoadSourceComplete receives
                // the tracker when the action ends.
                this.TaskLoadItems = Messenger.Start<FindSourceProfilesAction, FindSourceProfilesParams, FindSourceProfilesResult>(p, AsyncLoadSourceComplete);
            }
        }

        public void StopLoadSource()
        {
            if ((bool)this.IsLoadingItems)
            {
                _trackerLoadItems.Cancel();
            }
        }

        /// <summary>
        /// Lazy: the tree is only walked when the caller enumerates the result.
        /// </summary>
        public IEnumerable<DataApp.Shared.Engine.Exchange.Source.Interface.ISourceDescriptor> ResolveSources()
        {
            foreach (var item in _treeRoot.ResolveSources())
            {
                yield return item;
            }

            yield break;
        }

        public int RemoveRule(Guid ruleID)
        {
            int result = 0;
            int nItem = 0;
            // Only top-level profile nodes with a matching rule ID are removed. The index advances
            // only when nothing was removed, so the node that shifts into the slot is also
            // checked. For example, [A match, B match, C] removes A, then B at index 0, keeps C,
            // and returns 2.
            while (nItem < _treeRoot.Children.Count)
            {
                if (_treeRoot.Children[nItem] is ProfileTreeItemProfile itemProfile && itemProfile.Rule?.ID == ruleID)
                {
                    _treeRoot.Children.RemoveAt(nItem);
                    result++;
                }
                else
                {
                    nItem++;
                }
            }
            return result;
        }

        #region private

        /// <summary>
        /// Runs on the tracker's completion thread; if reading Result throws, the UI step still
        /// runs, with a null result.
        /// </summary>
        private void AsyncLoadSourceComplete(ITracker<FindSourceProfilesResult> tracker)
        {
            FindSourceProfilesResult result = null;
            try
            {
                result = tracker.Result;
            }
            catch (Exception)
            {
                // no choice but to swallow the exception and exit without doing anything
            }
            Action<FindSourceProfilesResult> action = new Action<FindSourceProfilesResult>(SyncLoadSourceComplete);
            // Queued to the UI thread so that the tree, its children and the notified properties
            // are changed there.
            Application.Current.Dispatcher.BeginInvoke(action, result);
        }

        private void SyncLoadSourceComplete(FindSourceProfilesResult sourceResult)
        {
            // Cleared before the checks, so a failed or late result still ends the loading state
            // and allows a new load.
            this.TaskLoadItems = null;
            // Ignored when the load failed or the item was detached meanwhile, since detaching
            // nulls both the tree and the parent.
            if (sourceResult != null && _treeRoot != null && _parent != null)
            {
                // Replaces the previous profiles rather than appending to them.
                _treeRoot.Children.Clear();

                foreach (ISourceProfile profile in sourceResult.Result)
                {
                    ProfileTreeItemProfile itemProfile = new ProfileTreeItemProfile(profile);
                    _treeRoot.Children.Add(itemProfile);
                    // Each new profile node is queued for its own item fetch.
                    _parent.Owner.StartFetchItems(itemProfile);
                }

                // Expands only when at least one profile was found.
                this.Expanded = (_treeRoot.Children.Count > 0);
            }
        }

        private void _treeRoot_SelectedFileChanged(ProfileTreeRoot sender, Events.ProfileChangeEventArgs args)
        {
            if (args.Item is null)
            {
                // when selection is cleared this can be null;
                return;
            }
            // Only a selected descriptor node is forwarded to the panel; deselection and other
            // node types are ignored.
            if (args.Item.IsSelected)
            {
                if (args.Item is ProfileTreeItemDescriptor itemDescriptor)
                {
                    this.Owner?.Owner?.SourceItemSelected(itemDescriptor);
                }
            }
        }

        #endregion
    }
}
