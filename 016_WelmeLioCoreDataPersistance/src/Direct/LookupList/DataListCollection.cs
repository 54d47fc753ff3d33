/*
 * Keeps a name-keyed registry of lookup lists, each built lazily from a factory delegate and
 * reloaded when its entry is flagged for loading or its refresh interval in minutes has passed.
 * Add registers a factory under a name. GetList and the indexer read the entry's ListData, which
 * on first use calls the delegate, casts the result to IDataListSourceInt, asks it for an empty
 * list and then fills it. RefreshList only sets the entry's load flag, which ListData checks on
 * its next read.
 */
using System;
using System.Collections.Generic;
using WelmeLio.Core.Data.Persistance.Direct.Interfaces;
using WelmeLio.Core.Data.Persistance.Management;

namespace WelmeLio.Core.Data.Persistance.Direct.LookupList
{
  public class DataListCollection
  {
    // Fields
    private Dictionary<string, Entry> _dictLists = new Dictionary<string, Entry>();
    private DataDirector _dmOwner;

    // Methods
    internal DataListCollection(DataDirector dmOwner)
    {
      _dmOwner = dmOwner;
    }

    public void Add(string strName, CreateDataListSourceDelegate delCreate)
    {
      // Uses the default refresh interval of 20 minutes.
      Add(strName, delCreate, 20);
    }

    public void Add(string strName, CreateDataListSourceDelegate delCreate, int intRefreshFrequency)
    {
      Entry entry;
      // The first registration for a name wins: a later Add with the same name is ignored and
      // keeps the original delegate and interval.
      if (_dictLists.TryGetValue(strName, out entry))
      {
        return;
      }
      entry = new Entry(delCreate, intRefreshFrequency);
      _dictLists.Add(strName, entry);
    }

    internal void Clear()
    {
      _dictLists.Clear();
    }

    public LookupItemCollection<T> GetList<T>(string strName)
    {
      Dictionary<string, Entry> dictLists = _dictLists;
      if (!dictLists.TryGetValue(strName, out Entry entry))
      {
        throw new ArgumentException("Data List does not contain an entry named '" + strName + "'.");
      }
      // The cast throws InvalidCastException unless the source created the list as a
      // LookupItemCollection<T> with this same T.
      return (LookupItemCollection<T>)entry.ListData;
    }

    public void Remove(string strName)
    {
      // Removing a name that is not registered does nothing.
      if (_dictLists.TryGetValue(strName, out _))
      {
        _dictLists.Remove(strName);
      }
    }

    public void RefreshList(string strName)
    {
      Dictionary<string, Entry> dictLists = _dictLists;
      if (!dictLists.TryGetValue(strName, out Entry entry))
      {
        throw new ArgumentException("Data List does not contain an entry named '" + strName + "'.");
      }
      // No data is read here; ListData reloads on its next access because the flag is set.
      entry.RefeshData();
    }

    // Properties
    public int Count
    {
      get
      {
        return _dictLists.Count;
      }
    }

    public ILookupItemCollection this[string strName]
    {
      get
      {
        Dictionary<string, Entry> dictLists = _dictLists;
        if (!dictLists.TryGetValue(strName, out Entry entry))
        {
          throw new ArgumentException("Data List does not contain an entry named '" + strName + "'.");
        }
        return entry.ListData;
      }
    }

    internal DataDirector Owner
    {
      get
      {
        return _dmOwner;
      }
    }

    // Nested Types
    private class Entry
    {
      // Fields
      private readonly CreateDataListSourceDelegate _delCreate;
      private IDataListSourceInt _dataList;
      private ILookupItemCollection _listData;
      /// <summary>
      /// Replaced by the constructor, which also enforces a minimum of 5.
      /// </summary>
      private readonly int _intRefreshFrequency = 20;
      /// <summary>
      /// Starts true so the first read of ListData always loads data.
      /// </summary>
      private bool _bLoad = true;
      private DateTime _dtLastLoad = DateTime.Now;

      // Methods
      public Entry(CreateDataListSourceDelegate delCreate, int intRefreshFrequency)
      {
        _delCreate = delCreate;
        _intRefreshFrequency = intRefreshFrequency;
        // Clamps the interval to at least 5 minutes: 2, 0 or -1 become 5, while 30 stays 30.
        _intRefreshFrequency = Math.Max(5, _intRefreshFrequency);
      }

      public void RefeshData()
      {
        _bLoad = true;
      }

      private void CheckObjects()
      {
        if (_dataList == null)
        {
          // Runs once per entry, because _dataList stays set afterwards; the delegate's result
          // must also implement IDataListSourceInt or this cast throws.
          _dataList = (IDataListSourceInt)_delCreate();
          _listData = _dataList.CreateList();
        }
      }

      private bool ShouldAutoRefresh()
      {
        // With an interval of 20 and a last load 21 minutes ago, this returns true.
        return ((DateTime.Now - _dtLastLoad) > TimeSpan.FromMinutes(_intRefreshFrequency));
      }

      // Properties
      public ILookupItemCollection ListData
      {
        get
        {
          CheckObjects();
          if (_bLoad || ShouldAutoRefresh())
          {
            // Fills the same collection instance each time, so callers holding the returned list
            // see the reloaded items.
            _dataList.LoadData(_listData);
            _dtLastLoad = DateTime.Now;
          }
          return _listData;
        }
      }
    }

    // Delegates
    public delegate IDataListSource CreateDataListSourceDelegate();
  }
}
