/*
 * Extends the bound list contract with selection: counting and finding selected items or indexes,
 * optionally reversed, selecting by index or all at once, and moving the selection up or down with
 * matching can-move checks.
 */
using System.Collections.Generic;

namespace WelmeLio.Core.MVVM.ViewModelList.Interface
{
  public interface IBoundItemCollectionSelect : IBoundItemCollection
  {
    int SelectedCount { get; }
    int FirstSelectedIndex();
    T FirstSelectedItem<T>() where T : class;

    IEnumerable<T> GetSelectedItems<T>();
    IEnumerable<int> GetSelectedIndexes(bool reversed);
    void SetSelectedIndex(int intIndexSelect);
    void SelectAllItems(bool bSet);
    void SelectionMoveUp();
    bool SelectionCanMoveUp();
    void SelectionMoveDown();
    bool SelectionCanMoveDown();
  }
}
