/*
 * Keeps the TargetContainerItem view models for a panel's output containers, built by the supplied
 * factory. Each item is attached to this collection on add and detached on removal or clear, which
 * creates or drops its output tree.
 */
using DataStream.Engine.Job.Processors.Interface;
using WelmeLio.Core.MVVM.ViewModelList;

namespace DataStream.WPFGUI.WindowView.Main.PanelSub.Model.Target
{
    public class TargetContainerItemCollection : BoundItemCollection<IOutputContainer, TargetContainerItem>
    {
        private readonly PanelJobThroughPutModel _panelOwner;

        public TargetContainerItemCollection(PanelJobThroughPutModel viewSource, System.Func<IOutputContainer, TargetContainerItem> funcCreateDest) : base(funcCreateDest)
        {
            _panelOwner = viewSource;
        }

        public PanelJobThroughPutModel Owner => _panelOwner;

        /// <summary>
        /// A container on the rule is removed outright; otherwise only its own matching format
        /// nodes are removed, and the total counts both kinds, so one container plus two formats
        /// gives 3.
        /// </summary>
        public int RemoveRule(System.Guid ruleID)
        {
            var nCountRemoved = 0;

            for(var i = 0; i < Count; )
            {
                var tTarget = this[i];
                if(tTarget.Rule.ID == ruleID)
                {
                    RemoveAt(i);
                    nCountRemoved++;
                }
                else
                {
                    nCountRemoved += tTarget.RemoveRule(ruleID);
                    i++;
                }
            }

            return nCountRemoved;
        }

        protected override void OnItemAdded(TargetContainerItem tModelView)
        {
            tModelView.Owner = this;
            base.OnItemAdded(tModelView);
        }

        protected override void OnItemRemoving(TargetContainerItem tModelView)
        {
            tModelView.Owner = null;
            base.OnItemRemoving(tModelView);
        }

        protected override void OnListClearing()
        {
            // Detaching each item also cancels any load it has in progress before the list
            // empties.
            foreach(var item in this)
                item.Owner = null;
            base.OnListClearing();
        }
    }
}
