/*
 * Contract for a drag source that supplies its data as a WPF IDataObject and removes that data
 * afterwards.
 */
using System.Windows;

namespace WelmeLio.Core.MVVM.Interface.DragDrop
{
  public interface IDragable
  {
    IDataObject GetDragData();
    void RemoveDraggedData(IDataObject dataObject);
  }
}
