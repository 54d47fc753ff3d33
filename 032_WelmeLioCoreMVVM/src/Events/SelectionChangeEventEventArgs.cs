/*
 * Wraps one selectable item for selection-change handlers, which read it through the read-only
 * Item property. The item is fixed at construction.
 */
using WelmeLio.Core.MVVM.ViewModel.BoundTypes;
using WelmeLio.Core.MVVM.ViewModel.Interfaces;

namespace WelmeLio.Core.MVVM.Events
{
    public class SelectionChangeEventEventArgs<TModel, TModelView> where TModelView : ItemSelect<TModel>
    {
        #region [Fields]

        private readonly ItemSelect<TModel> _tItem;

        #endregion //[Fields]

        #region Constructor(s)

        /// <summary>
        /// The item is stored as given, with no null check. It is typed as ItemSelect&lt;TModel&gt;
        /// rather than TModelView, so handlers must cast it to reach view-specific members.
        /// </summary>
        public SelectionChangeEventEventArgs(ItemSelect<TModel> tItem)
        {
            _tItem = tItem;
        }

        #endregion //Constructor(s)

        #region [Properties]

        public ItemSelect<TModel> Item { get { return _tItem; } }

        #endregion //[Properties]
    }
}
