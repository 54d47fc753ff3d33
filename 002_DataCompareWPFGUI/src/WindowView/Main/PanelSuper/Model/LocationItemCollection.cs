/*
 * Keeps each LocationItem's Parent in step with the item's membership in this list. Setting Parent
 * is what attaches or detaches the item's tree and monitor. The collection also exposes the panel
 * model that items call back to for fetching and refreshing.
 */
using DataApp.Shared.Engine.DataLocation.Location.Interface;
using WelmeLio.Core.MVVM.ViewModelList;
using System;

namespace DataCompare.WPFGUI.WindowView.Main.PanelSuper.Model
{
    public class LocationItemCollection : BoundItemCollection<ILocation, LocationItem>
    {
        private readonly PanelNavigationModel _panelOwner;

        public LocationItemCollection(PanelNavigationModel viewSource, Func<ILocation, LocationItem> funcCreateDest)
            : base(funcCreateDest)
        {
            _panelOwner = viewSource;
        }

        public PanelNavigationModel Owner { get { return _panelOwner; } }

        protected override void OnItemAdded(LocationItem tModelView)
        {
            // Parent is set before the base handler runs, so the item already has its tree when
            // the base handler sees it.
            tModelView.Parent = this;
            base.OnItemAdded(tModelView);
        }

        protected override void OnItemRemoving(LocationItem tModelView)
        {
            tModelView.Parent = null;
            base.OnItemRemoving(tModelView);
        }

        protected override void OnListClearing()
        {
            // Each entry is detached before the base clear runs, which releases its tree and
            // monitor subscriptions.
            foreach (var iEntry in this)
            {
                iEntry.Parent = null;
            }
            base.OnListClearing();
        }
    }
}
