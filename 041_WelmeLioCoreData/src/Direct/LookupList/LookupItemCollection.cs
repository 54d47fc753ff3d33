/*
 * A list of LookupItem<T> entries with unique codes that can be changed only while Loading is
 * true. Loading starts true, so a new collection accepts adds until code in this assembly sets it
 * to false, as FillFromCommand does. After that, every add, insert, remove and clear throws
 * ReadOnlyException. Lookups by code scan the list in order with Equals. Every add or insert runs
 * that scan first to reject a duplicate, so loading n items costs on the order of n squared
 * comparisons.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using WelmeLio.Core.Data.Direct.Interfaces;

namespace WelmeLio.Core.Data.Direct.LookupList;

public class LookupItemCollection<T> : IList<LookupItem<T>>, IList, ILookupItemCollection
{
    #region Members

    readonly List<LookupItem<T>> _lstData = [];
    bool _bLoading = true;

    #endregion Members

    #region Public Properties

    public int Count
    {
        get { return _lstData.Count; }
    }

    public LookupItem<T> this[int intIndex]
    {
        get
        {
            return _lstData[intIndex];
        }
        set
        {
        }
    }

    object IList.this[int intIndex]
    {
        get
        {
            return _lstData[intIndex];
        }
        set
        {
        }
    }

    /// <summary>
    /// Returns null for an unknown code. When T is int, an int argument binds to the positional
    /// indexer instead, because C# prefers the overload not declared with a type parameter, so use
    /// FindCode for codes in that case.
    /// </summary>
    public LookupItem<T> this[T tCode]
    {
        get { return FindCode(tCode); }
    }

    /// <summary>
    /// IsReadOnly and IsFixedSize follow Loading, so they report true once loading has finished.
    /// </summary>
    public bool IsReadOnly
    {
        get { return !_bLoading; }
    }

    public bool IsFixedSize
    {
        get { return !_bLoading; }
    }

    public bool IsSynchronized => false;

    public object SyncRoot => _lstData;

    internal bool Loading
    {
        get { return _bLoading; }
        set { _bLoading = value; }
    }
    #endregion Public Properties

    #region Public Methods

    public IEnumerator<LookupItem<T>> GetEnumerator()
    {
        return _lstData.GetEnumerator();
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
        return _lstData.GetEnumerator();
    }

    public void Add(LookupItem<T> item)
    {
        CheckLoading();
        CheckCode(item.Code);

        _lstData.Add(item);
    }

    public int Add(object value)
    {
        Add((LookupItem<T>)value);
        // Returns the index of the appended item, which is the last position.
        return _lstData.Count - 1;
    }

    public void AddTop(T tCode, string strName)
    {
        CheckLoading();
        CheckCode(tCode);

        // Inserts at position 0, ahead of all other items; it still needs Loading and a unique
        // code.
        _lstData.Insert(0, new LookupItem<T>(tCode, strName));
    }

    public void Add(T tCode, string strName)
    {
        CheckLoading();
        CheckCode(tCode);

        _lstData.Add(new LookupItem<T>(tCode, strName));
    }

    public void Insert(int index, LookupItem<T> item)
    {
        CheckLoading();
        CheckCode(item.Code);

        _lstData.Insert(index, item);
    }

    public void Insert(int index, object value)
    {
        Insert(index, (LookupItem<T>)value);
    }

    public bool Remove(LookupItem<T> item)
    {
        CheckLoading();

        // Removal uses List.Remove with the item's own equality, which is reference equality
        // because LookupItem does not override Equals. Contains and IndexOf, by contrast, match by
        // code only.
        return _lstData.Remove(item);
    }

    public void Remove(object value)
    {
        Remove((LookupItem<T>)value);
    }

    public void RemoveAt(int index)
    {
        CheckLoading();
        _lstData.RemoveAt(index);
    }

    public void Clear()
    {
        CheckLoading();
        _lstData.Clear();
    }

    public int IndexOf(T tCode)
    {
        for (int i = 0; i < _lstData.Count; i++)
        {
            if (Equals(_lstData[i].Code, tCode))
            {
                return i;
            }
        }

        return -1;
    }

    /// <summary>
    /// Matches by code, so a different item object with the same code is found.
    /// </summary>
    public int IndexOf(LookupItem<T> item)
    {
        return IndexOf(item.Code);
    }

    public int IndexOf(object value)
    {
        return IndexOf((LookupItem<T>)value);
    }

    public bool Contains(LookupItem<T> item)
    {
        return IndexOf(item.Code) != -1;
    }

    public bool Contains(object value)
    {
        return Contains((LookupItem<T>)value);
    }

    /// <summary>
    /// Returns an empty string for an unknown code, which cannot be told apart from an item whose
    /// name is empty.
    /// </summary>
    public string CodeToName(T tCode)
    {
        int intLocation = IndexOf(tCode);

        if (intLocation != -1)
        {
            return _lstData[intLocation].Name;
        }

        return string.Empty;
    }

    public LookupItem<T> FindCode(T tCode)
    {
        int intLocation = IndexOf(tCode);
        if (intLocation != -1)
        {
            return _lstData[intLocation];
        }

        return null;
    }

    /// <summary>
    /// No space check is made; the array must have room for Count items from arrayIndex, or the
    /// assignment throws IndexOutOfRangeException.
    /// </summary>
    public void CopyTo(LookupItem<T>[] array, int arrayIndex)
    {
        for (int i = 0; i < _lstData.Count; i++)
        {
            array[i + arrayIndex] = _lstData[i];
        }
    }

    public void CopyTo(Array array, int index)
    {
        for (int i = 0; i < _lstData.Count; i++)
        {
            array.SetValue(_lstData[i], i + index);
        }
    }
    #endregion Public Methods

    #region Private Methods

    void CheckLoading()
    {
        if (!_bLoading)
        {
            throw new ReadOnlyException("The list is readonly.");
        }
    }
    /// <summary>
    /// Example: adding code 7 when 7 is present throws DuplicateNameException with the message '7'
    /// already exists in the list.
    /// </summary>
    private void CheckCode(T tCode)
    {
        if (IndexOf(tCode) != -1)
        {
            throw new DuplicateNameException("'" + tCode + "' already exists in the list.");
        }
    }

    #endregion Private Methods
}
