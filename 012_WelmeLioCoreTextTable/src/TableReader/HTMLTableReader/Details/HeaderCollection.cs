/*
 * Builds the ordered column headers for HTMLDataReader, either from the first row's cell texts or
 * as generated names when the table has no header row. A list gives lookup by position and a
 * dictionary maps each name to its position; both are filled together, so a header's Ordinal
 * equals its list index and each name appears once.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace WelmeLio.Core.TextTable.TableReader.HTMLTableReader.Details
  {
  public class HeaderCollection : IEnumerable<Header>
    {
    internal HeaderCollection(HTMLDataReader trOwner, Int32 nColumnCount)
      {
      _trOwner = trOwner;

      // Names are zero-padded to two digits: index 3 gives "Column 03", index 12 gives "Column
      // 12".
      for(Int32 nIdx = 0; nIdx < nColumnCount; nIdx++)
        {
        String strName = String.Format("Column {0:00}", nIdx);

        _lstColumns.Add(new Header(this, strName, nIdx));
        _dictNames.Add(strName, nIdx);
        }
      }

    internal HeaderCollection(HTMLDataReader trOwner, IEnumerable<String> enumFields)
      {
      _trOwner = trOwner;

      foreach(var strName in enumFields)
        {
        Int32 nDup = 0;
        String strNewName = strName;

        // Repeated names get a numbered suffix until unique: a second "Diff" becomes "Diff (01)"
        // and a third "Diff (02)".
        while(_dictNames.ContainsKey(strNewName))
          {
          nDup++;
          strNewName = String.Format("{0} ({1:D2})", strName, nDup);
          }

        var nOrd = _lstColumns.Count;
        _lstColumns.Add(new Header(this, strNewName, nOrd));
        _dictNames.Add(strNewName, nOrd);
        }
      }

    public Int32 Count
      {
      get
        {
        return _lstColumns.Count;
        }
      }

    public Header this[Int32 nColumn]
      {
      get
        {
        return _lstColumns[nColumn];
        }
      }

    public Header this[String strColumn]
      {
      get
        {
        // An unknown name makes IndexOf return -1, and the list indexer throws
        // ArgumentOutOfRangeException for it.
        return _lstColumns[IndexOf(strColumn)];
        }
      }

    #region IEnumerable<Header> Members
    public IEnumerator<Header> GetEnumerator()
      {
      return _lstColumns.GetEnumerator();
      }
    #endregion IEnumerable<Header> Members

    #region IEnumerable Members
    IEnumerator IEnumerable.GetEnumerator()
      {
      return _lstColumns.GetEnumerator();
      }
    #endregion IEnumerable Members

    public Int32 IndexOf(String strName)
      {
      if(_dictNames.TryGetValue(strName, out var nOrd))
        return nOrd;

      return -1;
      }

    public String[] GetNames()
      {
      return _lstColumns.Select(head => head.Name).ToArray();
      }

    #region --Private Members--
    private HTMLDataReader _trOwner;
    private readonly List<Header> _lstColumns = new List<Header>();
    private readonly Dictionary<String, Int32> _dictNames = new Dictionary<String, Int32>();
    #endregion --Private Members--
    }
  }
