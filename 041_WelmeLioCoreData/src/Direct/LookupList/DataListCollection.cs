/*
 * Keeps a registry of named lookup lists that are created and loaded on demand. Add stores only a
 * factory delegate and a refresh interval in minutes, and nothing runs until the list is read
 * through the indexer or GetList. On the first read, the Entry calls the delegate, creates the
 * empty list from the returned source, and loads it. Later reads reload it when a refresh was
 * requested through RefreshList or the interval has passed. Names are matched with the
 * dictionary's default case-sensitive string comparison.
 */
using System;
using System.Collections.Generic;
using WelmeLio.Core.Data.Direct.Interfaces;
using WelmeLio.Core.Data.Management;

namespace WelmeLio.Core.Data.Direct.LookupList;

public class DataListCollection
{
    #region Delegates

    public delegate IDataListSource CreateDataListSourceDelegate();

    #endregion Delegates

    #region Members

    readonly DataDirector _dmOwner;
    readonly Dictionary<string, Entry> _dictLists = [];

    #endregion Members
    #region Entry SubClass

    /// <summary>
    /// Holds one named list with its source and reload bookkeeping. The source and list are created
    /// together and kept for the entry's lifetime, so reloads fill the same list object.
    /// </summary>
    class Entry
    {
        #region Members

        readonly CreateDataListSourceDelegate _delCreate;
        IDataListSourceInt _dataList;
        ILookupItemCollection _listData;
        readonly int _intRefreshFrequency;
        bool _bLoad = true;
        /// <summary>
        /// Set at construction; each load resets it, and the refresh interval is measured from it.
        /// </summary>
        DateTime _dtLastLoad = DateTime.Now;

        #endregion Members

        #region Friends

        public Entry(CreateDataListSourceDelegate delCreate, int intRefreshFrequency)
        {
            _delCreate = delCreate;
            _intRefreshFrequency = intRefreshFrequency;

            // Intervals under 5 minutes are raised to 5. For example, 2 becomes 5 and 20 stays 20.
            _intRefreshFrequency = Math.Max(5, _intRefreshFrequency);
        }

        #endregion Friends

        #region Public Properties

        public ILookupItemCollection ListData
        {
            get
            {
                CheckObjects();

                // Loads when a reload was requested or when more minutes than the interval have
                // passed since the last load.
                if (_bLoad || ShouldAutoRefresh())
                {
                    _dataList.LoadData(_listData);
                    _dtLastLoad = DateTime.Now;
                }

                return _listData;
            }
        }

        #endregion Public Properties

        #region Public Methods

        /// <summary>
        /// Only marks the entry; the query runs on the next read of ListData.
        /// </summary>
        public void RefeshData()
        {
            _bLoad = true;
        }

        #endregion Public Methods

        #region Private Methods

        void CheckObjects()
        {
            if (_dataList is null)
            {
                // The delegate's result must also implement IDataListSourceInt, otherwise this
                // cast throws InvalidCastException.
                _dataList = (IDataListSourceInt)_delCreate();
                _listData = _dataList.CreateList();
            }
        }

        bool ShouldAutoRefresh()
        {
            TimeSpan timeSpan = (DateTime.Now - _dtLastLoad);

            // Strictly greater: with 20 minutes, a read at exactly 20 minutes does not reload, but
            // one at 20 minutes and 1 second does.
            return timeSpan > TimeSpan.FromMinutes(_intRefreshFrequency);
        }

        #endregion Private Methods
    }

    #endregion Entry SubClass

    #region Friends

    internal DataListCollection(DataDirector dmOwner)
    {
        _dmOwner = dmOwner;
    }

    #endregion Friends

    #region Public Properties

    public int Count
    {
        get { return _dictLists.Count; }
    }

    /// <summary>
    /// Throws ArgumentException for an unknown name; otherwise returns the list, loading it first
    /// when a load is due.
    /// </summary>
    public ILookupItemCollection this[string strName]
    {
        get
        {
            if (!_dictLists.TryGetValue(strName, out Entry entListData))
            {
                throw new ArgumentException("Data List does not contain an entry named '" + strName + "'.");
            }

            return entListData.ListData;
        }
    }

    #endregion Public Properties

    #region Public Methods
    public void Add(string strName, CreateDataListSourceDelegate delCreate)
    {
        // Uses a refresh interval of 20 minutes.
        Add(strName, delCreate, 20);
    }

    public void Add(string strName, CreateDataListSourceDelegate delCreate, int intRefreshFrequency)
    {
        // An existing name keeps its current entry, and the new delegate and interval are ignored.
        if (!_dictLists.TryGetValue(strName, out Entry _))
        {
            Entry entListData = new(delCreate, intRefreshFrequency);
            _dictLists.Add(strName, entListData);
        }
    }

    public void Remove(string strName)
    {
        // Unknown names are ignored.
        if (_dictLists.TryGetValue(strName, out Entry _))
        {
            _dictLists.Remove(strName);
        }
    }

    public LookupItemCollection<T> GetList<T>(string strName)
    {
        if (!_dictLists.TryGetValue(strName, out Entry entListData))
        {
            throw new ArgumentException("Data List does not contain an entry named '" + strName + "'.");
        }

        // T must match the element type of the list the source created, such as the T of a
        // DataListSource<T>, or this cast throws InvalidCastException. Reading ListData may run
        // the query first.
        return (LookupItemCollection<T>)entListData.ListData;
    }

    public void RefreshList(string strName)
    {
        if (!_dictLists.TryGetValue(strName, out Entry entListData))
        {
            throw new ArgumentException("Data List does not contain an entry named '" + strName + "'.");
        }

        // Only marks the entry; the reload happens on the next read.
        entListData.RefeshData();
    }
    #endregion Public Methods

    #region Friends

    internal void Clear()
    {
        // Dropping the entries also drops their sources and loaded lists.
        _dictLists.Clear();
    }

    internal DataDirector Owner
    {
        get { return _dmOwner; }
    }
    #endregion Friends
}
