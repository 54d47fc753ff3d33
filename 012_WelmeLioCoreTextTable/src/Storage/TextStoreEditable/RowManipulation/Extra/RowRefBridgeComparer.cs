/*
 * Compares row references text by text with a supplied StringComparer, both for ordering and for
 * equality. Equality first compares the stored HashCode, so references that compare as equal must
 * also carry equal hash codes. Both interfaces share _Compare.
 */
using System;
using System.Collections.Generic;
using WelmeLio.Core.TextTable.Storage.TextStoreEditable.RowManipulation.Interface;
namespace WelmeLio.Core.TextTable.Storage.TextStoreEditable.RowManipulation.Extra
{
  public class RowRefBridgeComparer: IEqualityComparer<IRowCompRef>, IComparer<IRowCompRef>
  {
    #region ' Fields '

    private readonly StringComparer _stringComparer;

    #endregion

    #region · Constructors and Initializers ·

    public RowRefBridgeComparer( StringComparer stringComparer)
    {
      _stringComparer = stringComparer;
    }

    #endregion
    #region · IEqualityComparer implementation ·
    public bool Equals(IRowCompRef x, IRowCompRef y)
    {
      if (ReferenceEquals(x, y)) return true;
      if (x == null) return false;
      if (y == null) return false;
      // Returns early when the hash codes differ, before any text is compared.
      if (x.HashCode != y.HashCode) return false;
      return (_Compare(x, y) == 0);
		}

    /// <summary>
    /// Uses the precomputed HashCode from the reference instead of hashing the texts.
    /// </summary>
    public int GetHashCode(IRowCompRef obj)
    {
      return obj.HashCode;
    }
    #endregion
    #region · IComparer implementation ·

		public int Compare(IRowCompRef x, IRowCompRef y)
		{
			if (ReferenceEquals(x, y)) return 0;
      // A null reference sorts before any non-null one.
      if (x == null) return -1;
      if (y == null) return 1;
      return _Compare(x, y);
		}
    #endregion
    #region ' Private Methods '

    /// <summary>
    /// Compares matching positions and stops at the first difference or at the end of the shorter
    /// reference. A reference that is a prefix of another therefore compares equal: ("a") against
    /// ("a","b") gives 0.
    /// </summary>
    private int _Compare(IRowCompRef x, IRowCompRef y)
		{
			int intRet = 0;
      for( int i = 0; ((intRet == 0) && ( i < x.Count) && ( i < y.Count)); i++)
      {
				string strX = x.GetText(i);
				string strY = y.GetText(i);
				intRet = _stringComparer.Compare(strX, strY);
			}
			return intRet;
		}
    #endregion
  }
}
