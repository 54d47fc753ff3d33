/*
 * Represents one output format under a target container as a folder whose children are the target
 * items found for it. StartLoadTarget clears the children and starts a find action through the
 * messenger. The completion callback turns failure into a null result and posts it to the WPF
 * dispatcher, where the children are rebuilt and the node expanded. TaskLoadItems holds the
 * running tracker, so IsLoadingItems refuses a second start until that tracker completes.
 */
using System;
using System.Windows;
using DataApp.Shared.Engine.Exchange.Source.Interface;
using DataStream.Engine.Actions.Preview;
using DataStream.Engine.Job;
using DataStream.Engine.Job.Processors.Interface;
using DataStream.Engine.Job.Rules;
using DataStream.Engine.Job.Rules.OutputFormat.Shared;
using DataStream.WPFGUI.WindowView.Main.PanelSub.Model.Interface;
using static WelmeLio.Core.Architecture.Background;
using WelmeLio.Core.Architecture.Interface;
using WelmeLio.Core.Common;
using WelmeLio.Core.MVVM.Helper;
using WelmeLio.Core.Text;

namespace DataStream.WPFGUI.WindowView.Main.PanelSub.Model.Target
{
    public class OutputTreeItemFormat : OutputTreeDirectory
    {
        private readonly IOutputFormat _outputFormat;
        private RuleFormat_Base _ruleProfile;

        private string _statusMessage;

        private ITracker _trackerLoadItems;

        /// <summary>
        /// The empty base name is never shown, since Name is overridden to come from the rule.
        /// </summary>
        protected internal OutputTreeItemFormat(IOutputFormat outputFormat) : base(string.Empty)
        {
            _outputFormat = outputFormat;
        }

        public override string Name => Rule?.Name;

        /// <summary>
        /// The rule is looked up by format ID and cached only once found; a null lookup is retried
        /// on the next read.
        /// </summary>
        public JobRule_Base Rule => _ruleProfile ?? (_ruleProfile = JobRules?.OutputFormats?.FindByID(_outputFormat.ID));

        public ITracker TaskLoadItems
        {
            get => _trackerLoadItems;
            private set
            {
                if (SetAndNotify(ref _trackerLoadItems, value))
                    RaisePropertyChanged(nameof(IsLoadingItems));
            }
        }
        public InvertableBool IsLoadingItems => _trackerLoadItems != null && _trackerLoadItems.IsCompleted() == false; 
        public InvertableBool HaveStatusMessage => string.IsNullOrEmpty(_statusMessage) == false;
        
        public string StatusMessage
        {
            get => _statusMessage;
            set
            {
                // Null is stored as empty, so HaveStatusMessage is false for both.
                if (value == null)
                    value = string.Empty;
                if (SetAndNotify(ref _statusMessage, value))
                    RaisePropertyChanged(nameof(HaveStatusMessage));
            }
        }

        public void StartLoadTarget(JobExecutor jobExecutor, ISourceDescriptor sourceDescriptor)
        {
            if (IsLoadingItems)
                return;

            var findParams = new FindTargetItemsParams
            {
                ProcessorExecutor = jobExecutor,
                SourceDescriptor = sourceDescriptor,
                OutputFormat = _outputFormat,
            };

            // Old items are removed before the find starts, so a failed load leaves the node
            // empty.
            Children.Clear();
            TaskLoadItems = Messenger.Start<FindTargetItemsAction, FindTargetItemsParams, FindTargetItemsResult>(findParams, AsyncLoadSourceComplete);
        }

        public void StopLoadSource()
        {
            if (IsLoadingItems)
                _trackerLoadItems.Cancel();
        }

        private void AsyncLoadSourceComplete(ITracker<FindTargetItemsResult> tracker)
        {
            FindTargetItemsResult findResult = null;
            try
            {
                // Reading Result may throw; any exception is swallowed and treated as no result.
                findResult = tracker.Result;
            }
            catch (Exception)
            {
            }

            Action<FindTargetItemsResult> syncAction = SyncLoadSourceComplete;
            Application.Current.Dispatcher.BeginInvoke(syncAction, findResult);
        }
        private void SyncLoadSourceComplete(FindTargetItemsResult sourceResult)
        {
            // Clearing the tracker raises IsLoadingItems, which allows the next StartLoadTarget.
            TaskLoadItems = null;

            if (sourceResult != null)
            {
                var item = this;
                Children.Clear();

                foreach (var descriptor in sourceResult.Result)
                {
                    // Every item shares the result's source descriptor, paired with its own target
                    // descriptor.
                    item.Children.Add(new OutputTreeItemDescriptor(sourceResult.SourceDescriptor, descriptor));
                }

                IsExpanded = true;
            }
        }
    }
}
