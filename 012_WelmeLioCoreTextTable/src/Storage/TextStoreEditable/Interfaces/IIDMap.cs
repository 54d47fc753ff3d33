namespace WelmeLio.Core.TextTable.Storage.TextStoreEditable.Interfaces
{
    /// <summary>
    /// Represents classes that map IDs from one source to IDs in another.
    /// </summary>
    interface IIDMap
    {
        /// <summary>
        /// Maps a column ID.
        /// </summary>
        /// <param name="uintColID">The ID to be mapped.</param>
        /// <returns>The mapped ID.</returns>
        uint MapColumnID(uint uintColID);

        /// <summary>
        /// Maps a row ID .
        /// </summary>
        /// <param name="ulongRowID">The ID to be mapped.</param>
        /// <returns>The mapped ID.</returns>
        ulong MapRowID(ulong ulongRowID);

        /// <summary>
        /// Maps a cell ID .
        /// </summary>
        /// <param name="ulongCellID">The ID to be mapped.</param>
        /// <returns>The mapped ID.</returns>
        ulong MapCellID(ulong ulongCellID);
    }
}
