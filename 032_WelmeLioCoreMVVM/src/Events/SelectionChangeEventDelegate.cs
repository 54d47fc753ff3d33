/*
 * Defines the handler shape for selection-change events: the sending collection, plus an args
 * object that wraps the affected item.
 */
using WelmeLio.Core.MVVM.ViewModel;
using WelmeLio.Core.MVVM.ViewModel.BoundTypes;

namespace WelmeLio.Core.MVVM.Events
{
    public delegate void SelectionChangeEventDelegate<TModel, TModelView>(MMVCollectionBase<TModel, TModelView> sender, SelectionChangeEventEventArgs<TModel, TModelView> args) where TModelView : ItemSelect<TModel>;
}
