/*
 * Packs a column ID and a row ID into one 64-bit cell ID and splits it apart again: the column
 * takes the low 24 bits and the row takes the upper 40.
 */
namespace WelmeLio.Core.TextTable.Storage.DataStore.Shared
{
    public static class CellHelper
    {
        #region Private Members
        private const ulong    ulRowMask = 0xFFFFFFFFFF000000;
        private const ulong    ulColMask = 0x0000000000FFFFFF;
        private const int      intLowBits = 24;
        #endregion
       #region Public Static Methods
        /// <summary>
        /// Bits beyond those widths are dropped. For example, column 5 with row 3 gives (3 &lt;&lt;
        /// 24) | 5 = 50331653.
        /// </summary>
        public static ulong MakeCellID( uint uintColID, ulong ulngRowID)
        {
            return ((ulngRowID << intLowBits) & ulRowMask) | (uintColID & ulColMask);
        }

        public static void SplitCellID(ulong ulngCellID, out uint uintColID, out ulong ulngRowID)
        {
            uintColID = (uint)(ulngCellID & ulColMask);
            ulngRowID = (ulngCellID & ulRowMask) >> intLowBits;
        }

        #endregion
    }
}
