/*
 * Contract for a drop target that says whether moves are allowed, checks incoming data, and
 * accepts it, optionally against an IDropableElement.
 */
using System.Windows;

namespace WelmeLio.Core.MVVM.Interface.DragDrop
{
  public interface IDropable
  {
    bool DropSupportsMove();
    bool CanDropData(IDataObject dataObject, IDropableElement element = null);
    void DropData(IDataObject dataObject, IDropableElement element = null);
  }
}
