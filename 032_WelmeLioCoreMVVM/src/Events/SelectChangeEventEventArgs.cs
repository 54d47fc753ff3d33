/*
 * Defines the handler signature and argument for a selecting collection's SelectionChanged,
 * BeginEdit and EndEdit events; the argument carries the item concerned.
 */
using WelmeLio.Core.MVVM.ViewModel;
using WelmeLio.Core.MVVM.ViewModel.BoundTypes;

namespace WelmeLio.Core.MVVM.Events
    {
    public delegate void SelectChangeEventDelegate<TModel, TModelView>(MMVCollectionBase<TModel, TModelView> sender, SelectChangeEventEventArgs<TModel, TModelView> args)
        where TModelView : ItemSelect<TModel>;

    /// <summary>
    /// Argument to pass on selection change event.
    /// </summary>
    /// <typeparam name="TModel"></typeparam>
    /// <typeparam name="TModelView"></typeparam>
    public class SelectChangeEventEventArgs<TModel, TModelView> where TModelView : ItemSelect<TModel>
        {
        readonly ItemSelect<TModel> _tItem;
        public SelectChangeEventEventArgs(ItemSelect<TModel> tItem)
            {
            _tItem = tItem;
            }
        /// <summary>
        /// Null when a bulk call such as SelectAllItems reports one combined change in place of
        /// each item's change.
        /// </summary>
        public ItemSelect<TModel> Item => _tItem;
        }
    }
