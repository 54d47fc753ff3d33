/*
 * Carries one checkable item as an IParameter message payload. The item is assigned only in the
 * constructor and exposed read-only through ViewItem.
 */
using WelmeLio.Core.Architecture.Interface;
using WelmeLio.Core.MVVM.ViewModel.BoundTypes;
using WelmeLio.Core.MVVM.ViewModel.Interfaces;

namespace WelmeLio.Core.MVVM.Messages
{
    public class MsgItemCheckChanged<TModel> : IParameter
    {
        public MsgItemCheckChanged(ICheckableItem<TModel> listItem)
        {
            ViewItem = listItem;
        }

        public ICheckableItem<TModel> ViewItem { get; private set; }
    }
}
