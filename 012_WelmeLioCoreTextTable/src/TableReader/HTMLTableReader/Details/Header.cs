/*
 * Holds one column's name and zero-based position, both fixed when HeaderCollection creates it,
 * with the name already unique in that collection.
 */
using System;

namespace WelmeLio.Core.TextTable.TableReader.HTMLTableReader.Details
  {
  public class Header
    {
    internal Header(HeaderCollection ccOwner, String strName, Int32 intOrdinal)
      {
      _ccOwner = ccOwner;
      _strName = strName;
      _intOrdinal = intOrdinal;
      }

    public String Name
      {
      get
        {
        return _strName;
        }
      }

    public Int32 Ordinal
      {
      get
        {
        return _intOrdinal;
        }
      }

    #region --Private Members--
    private HeaderCollection _ccOwner;
    private readonly String _strName;
    private readonly Int32 _intOrdinal;
    #endregion --Private Members--
    }
  }
