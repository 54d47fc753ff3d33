/*
 * Defines the handler signature and its argument for check-state changes in a model-view
 * collection. The handler gets the sending collection and an argument that holds the changed check
 * item, which is read back through Item.
 */
using WelmeLio.Core.MVVM.ViewModel;
using WelmeLio.Core.MVVM.ViewModel.BoundTypes;

namespace WelmeLio.Core.MVVM.Events
    {
    public delegate void CheckChangeEventDelegate<TModel, TModelView>(MMVCollectionBase<TModel, TModelView> sender, CheckChangeEventEventArgs<TModel, TModelView> args)
        where TModelView : ItemCheck<TModel>;

    /// <summary>
    /// Argument to pass on check change event.
    /// </summary>
    /// <typeparam name="TModel"></typeparam>
    /// <typeparam name="TModelView"></typeparam>
    public class CheckChangeEventEventArgs<TModel, TModelView> where TModelView : ItemCheck<TModel>
        {
        readonly ItemCheck<TModel> _tItem;
        /// <summary>
        /// Accepts any ItemCheck&lt;TModel&gt;, not only TModelView, and stores a null item as it
        /// is.
        /// </summary>
        public CheckChangeEventEventArgs(ItemCheck<TModel> tItem)
            {
            _tItem = tItem;
            }
        public ItemCheck<TModel> Item => _tItem;
        }
    }
