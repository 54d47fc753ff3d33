/*
 * Packs a column ID and a row ID into one 64-bit cell ID and splits it back again, and maps null
 * strings to empty.
 */
namespace WelmeLio.Core.TextTable.Storage.Shared.Helper
{
    public static class CellHelper
    {
        const ulong ulRowMask = 0xFFFFFFFFFF000000;
        const ulong ulColMask = 0x0000000000FFFFFF;
        const int intLowBits = 24;

        /// <summary>
        /// The column keeps only its low 24 bits and the row its low 40 bits; any higher bits are
        /// dropped.
        /// </summary>
        public static ulong MakeCellID(uint uintColID, ulong ulngRowID)
            => ((ulngRowID << intLowBits) & ulRowMask) | (uintColID & ulColMask);

        public static void SplitCellID(ulong ulngCellID, out uint uintColID, out ulong ulngRowID)
        {
            uintColID = (uint)(ulngCellID & ulColMask);
            ulngRowID = (ulngCellID & ulRowMask) >> intLowBits;
        }

        public static string EmptyIfNull(this string value)
            => value == null ? string.Empty : value;
    }
}
