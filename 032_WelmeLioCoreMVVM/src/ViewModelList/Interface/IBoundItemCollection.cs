/*
 * Untyped contract for a bound list that raises collection and property change events. It offers
 * indexed access, a change count, loading from any sequence, and insert, remove, move and clear
 * operations, with Insert returning an int and the move and clear methods returning bool.
 */
using System.Collections;
using System.Collections.Specialized;
using System.ComponentModel;

namespace WelmeLio.Core.MVVM.ViewModelList.Interface
{
  public interface IBoundItemCollection
  {
    event NotifyCollectionChangedEventHandler CollectionChanged;
    event PropertyChangedEventHandler PropertyChanged;

    object this[int index] { get; set; }

    int Count { get; }
    int ChangeCount { get; }

    void Load(IEnumerable sender);

    int Insert(int index, object item);

    object ItemAt(int index);
    void RemoveAt(int index);

    bool MoveTo(int intIndexFrom, int intIndexTo);
    bool MoveItem(int intIndexFrom, int intAmount);
    bool Clear();
  }
}
