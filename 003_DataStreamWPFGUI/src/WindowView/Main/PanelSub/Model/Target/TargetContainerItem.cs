/*
 * Wraps one output container in the panel's target list and owns the output tree shown under it.
 * Attaching it to a collection through Owner creates a fresh tree root, subscribes to its
 * selection event and passes the item to the panel's StartFetchItems. Detaching unsubscribes,
 * drops the tree and cancels any load. StartLoadTarget finds the container's output formats, and
 * the dispatcher-side completion adds one format node per format, passing each to StartFetchItems
 * in turn. Selections of descriptor leaves in the tree are forwarded to the panel.
 */
using System.Collections.Generic;
using System.Windows;
using DataApp.Shared.Engine.Exchange.Model;
using DataStream.Engine.Actions.Preview;
using DataStream.Engine.Job;
using DataStream.Engine.Job.Processors.Interface;
using DataStream.Engine.Job.Rules;
using DataStream.Engine.Job.Rules.OutputContainer.Shared;
using DataStream.WPFGUI.WindowView.Main.PanelSub.Model.Interface;
using DataStream.WPFGUI.WindowView.Main.PanelSub.Model.Target.Events;
using static WelmeLio.Core.Architecture.Background;
using WelmeLio.Core.Architecture.Interface;
using WelmeLio.Core.MVVM.Helper;
using WelmeLio.Core.MVVM.ViewModel.BoundTypes;

namespace DataStream.WPFGUI.WindowView.Main.PanelSub.Model.Target
{
    public class TargetContainerItem : ItemList<IOutputContainer>, IDescriptorPairContainer
    {
        private RuleOutput_Base _ruleContainer;

        private OutputTreeRoot _treeRoot;

        private TargetContainerItemCollection _parent;
        private ITracker _trackerLoadItems;

        private bool _expanded;

        public TargetContainerItem(IOutputContainer location) : base(location) { }

        public IOutputContainer Container => Model;
        
        /// <summary>
        /// Looked up by container ID and cached once found; a failed lookup is retried on a later
        /// read.
        /// </summary>
        public JobRule_Base Rule => _ruleContainer ?? (_ruleContainer = JobRules?.OutputContainers?.FindByID(Model.ID));

        public OutputTreeRoot ItemTree => _treeRoot;

        /// <summary>
        /// Resolves through the owning collection to its panel, so it is null while the item is
        /// detached.
        /// </summary>
        public JobRules JobRules => Owner?.Owner?.JobRules;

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

        public bool Expanded
        {
            get => _expanded;
            set => SetAndNotify(ref _expanded, value);
        }

        internal TargetContainerItemCollection Owner
        {
            get => _parent;
            set
            {
                if (Equals(_parent, value) == false)
                {
                    // Teardown happens before the new owner is stored, so moving between
                    // collections always starts over with a new, empty tree.
                    if(_treeRoot != null)
                    {
                        _treeRoot.SelectedFileChanged -= _treeRoot_SelectedFileChanged;
                        _treeRoot = null;
                        StopLoadSource();
                    }

                    _parent = value;

                    if(_parent != null)
                    {
                        _treeRoot = new OutputTreeRoot(this);
                        _treeRoot.SelectedFileChanged += _treeRoot_SelectedFileChanged;
                        _parent.Owner.StartFetchItems(this);
                    }

                }
            }
        }

        public void StartLoadTarget(JobExecutor jobExecutor)
        {
            if (IsLoadingItems)
                return;

            var findParams = new FindTargetFormatsParams
            {
                ProcessorExecutor = jobExecutor,
                TargetContainer = Model,
            };

            TaskLoadItems = Messenger.Start<FindTargetFormatsAction, FindTargetFormatsParams, FindTargetFormatsResult>(findParams, AsyncLoadSourceComplete);
        }

        public void StopLoadSource()
        {
            if (IsLoadingItems)
                _trackerLoadItems.Cancel();
        }

        public IEnumerable<DescriptorPair> ResolveDescriptors()
        {
            // Requires an owner, since the tree root exists only while the item is attached.
            foreach(var item in _treeRoot.ResolveDescriptors())
                yield return item;
        }

        public int RemoveRule(System.Guid ruleID)
        {
            var nCountRemoved = 0;

            // The index advances only when nothing was removed, because RemoveAt shifts later
            // children down; with F1 and F2 on the rule and F3 off it, i stays 0 twice, then
            // reaches F3, and 2 is returned.
            for(var i = 0; i < _treeRoot.Children.Count; )
            {
                var tItem = _treeRoot.Children[i];
                if(tItem is OutputTreeItemFormat tFormat && tFormat.Rule.ID == ruleID)
                {
                    _treeRoot.Children.RemoveAt(i);
                    nCountRemoved++;
                }
                else
                {
                    i++;
                }
            }

            return nCountRemoved;
        }
        private void AsyncLoadSourceComplete(ITracker<FindTargetFormatsResult> tracker)
        {
            FindTargetFormatsResult findResult = null;
            try
            {
                // A failure or cancellation that surfaces from Result becomes a null result.
                findResult = tracker.Result;
            }
            catch (System.Exception)
            {
            }

            System.Action<FindTargetFormatsResult> syncAction = SyncLoadSourceComplete;
            Application.Current.Dispatcher.BeginInvoke(syncAction, findResult);
        }
        private void SyncLoadSourceComplete(FindTargetFormatsResult sourceResult)
        {
            TaskLoadItems = null;

            // A result that arrives after detachment finds no tree or owner and is dropped.
            if(sourceResult != null && _treeRoot != null && _parent != null)
            {
                _treeRoot.Children.Clear();
                foreach(var item in sourceResult.Result)
                {
                    var itemNew = new OutputTreeItemFormat(item);
                    _treeRoot.Children.Add(itemNew);
                    _parent.Owner.StartFetchItems(itemNew);
                }

                // Expanded reflects whether any formats were found.
                Expanded = _treeRoot.Children.Count > 0;
            }
        }

        private void _treeRoot_SelectedFileChanged(OutputTreeRoot sender, OutputChangeEventArgs args)
        {
            if (args.Item == null)
                return;

            // The root has already stored the new selection, so this holds for the item just
            // picked; only descriptor leaves go to the panel, not format nodes or folders.
            if (args.Item.IsSelected)
            {
                if(args.Item is OutputTreeItemDescriptor tDescriptor)
                    Owner?.Owner?.TargetItemSelected(tDescriptor);
            }
        }
    }
}
