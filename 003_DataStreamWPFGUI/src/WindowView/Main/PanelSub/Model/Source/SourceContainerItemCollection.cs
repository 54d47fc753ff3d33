/*
 * Holds the SourceContainerItem view-models for a panel and attaches each one to itself. Adding an
 * item sets its Owner to this collection, which builds the item's tree and starts its fetch.
 * Removing an item or clearing the list sets Owner back to null, detaching it and cancelling its
 * load. RemoveRule removes rule matches at both container level and profile level.
 */
namespace DataStream.WPFGUI.WindowView.Main.PanelSub.Model.Source
{
    using DataStream.Engine.Job.Processors.Interface;
    using WelmeLio.Core.MVVM.ViewModelList;
    using System;

    public class SourceContainerItemCollection
        : BoundItemCollection<ISourceContainer, SourceContainerItem>
    {
        private readonly PanelJobThroughPutModel _panelOwner;
        public SourceContainerItemCollection(PanelJobThroughPutModel viewSource, Func<ISourceContainer, SourceContainerItem> funcCreateDest)
            : base(funcCreateDest)
        {
            _panelOwner = viewSource;
        }

        public PanelJobThroughPutModel Owner
        {
            get { return _panelOwner; }
        }

        public int RemoveRule(Guid ruleID)
        {
            int result = 0;
            int nRow = 0;
            while (nRow < this.Count)
            {
                SourceContainerItem item = this[nRow];
                // A container whose own rule matches is removed whole and counts as one.
                // Otherwise, its matching profile nodes are removed and added to the count, and
                // the index advances.
                if (item.Rule.ID == ruleID)
                {
                    this.RemoveAt(nRow);
                    result++;
                }
                else
                {
                    result += item.RemoveRule(ruleID);
                    nRow++;
                }
            }
            return result;
        }

        protected override void OnItemAdded(SourceContainerItem tModelView)
        {
            // Assigning Owner is what creates the item's tree and starts its item fetch.
            tModelView.Owner = this;
            base.OnItemAdded(tModelView);
        }

        protected override void OnItemRemoving(SourceContainerItem tModelView)
        {
            tModelView.Owner = null;
            base.OnItemRemoving(tModelView);
        }

        protected override void OnListClearing()
        {
            foreach (var item in this)
            {
                // Every item is detached before the list empties, so its tree subscription is
                // dropped and any running load is cancelled.
                item.Owner = null;
            }
            base.OnListClearing();
        }
    }
}
