/*
 * Keeps a most-recently-used file list, newest first, inside an ObservableCollection the caller
 * supplies, trimmed to a size limit (six by default). AddEntry and Clean edit that shared
 * collection in place, so anything bound to it sees each change.
 */
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace WelmeLio.Core.WPFGUI.Common
{
  public class MRUFileAdaptor : IEnumerable<MRUFile>
  {
    private readonly ObservableCollection<MRUFile> _lstItems;
    private readonly int _nSizeLimit;

    public MRUFileAdaptor(ObservableCollection<MRUFile> lstItems)
      : this(6, lstItems)
    {
    }

    public MRUFileAdaptor(int intSizeLimit, ObservableCollection<MRUFile> lstItems)
    {
      _nSizeLimit = intSizeLimit;
      _lstItems = lstItems;
    }

    #region IEnumerable and associated

    public int Count
    {
      get { return _lstItems.Count; }
    }

    public MRUFile this[int intIndex]
    {
      get { return _lstItems[intIndex]; }
    }

    public IEnumerator<MRUFile> GetEnumerator()
    {
      return _lstItems.GetEnumerator();
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
      return _lstItems.GetEnumerator();
    }

    #endregion IEnumerable and associated

    /// <summary>
    /// The old entry is removed before the existence check. Adding a file that no longer exists
    /// therefore drops it from the list without putting it back. An existing entry that the
    /// collection treats as equal moves to the front.
    /// </summary>
    public void AddEntry(string strFileName)
    {
      var newMRU = new MRUFile(strFileName);
      _lstItems.Remove(newMRU);
      if (newMRU.Exists)
      {
        _lstItems.Insert(0, newMRU);
        CheckSize();
      }
    }

    public void Clean()
    {
      var i = 0;

      // i only moves on when an item is kept, because RemoveAt shifts the next item into slot i.
      while (i < _lstItems.Count)
      {
        var mru = _lstItems[i];
        mru.Refresh();
        if (mru.Exists)
          i++;
        else
          _lstItems.RemoveAt(i);
      }
      CheckSize();
    }

    public void Clear()
    {
      _lstItems.Clear();
    }

    /// <summary>
    /// Trims from the end, where the oldest entries sit; e.g. with limit 6 and 8 items, the last
    /// two are removed.
    /// </summary>
    private void CheckSize()
    {
      while (_lstItems.Count > _nSizeLimit)
      {
        _lstItems.RemoveAt(_lstItems.Count - 1);
      }
    }
  }
}
