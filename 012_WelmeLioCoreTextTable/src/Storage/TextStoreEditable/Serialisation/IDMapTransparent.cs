/*
 * Implements the ID mapping interface as an identity: column, row and cell IDs come back
 * unchanged, so loaded data keeps its stored IDs, whereas IDMap issues new ones.
 */
using WelmeLio.Core.TextTable.Storage.TextStoreEditable.CellOperation;
using WelmeLio.Core.TextTable.Storage.TextStoreEditable.Interfaces;

namespace WelmeLio.Core.TextTable.Storage.TextStoreEditable.Serialisation {
    internal class IDMapTransparent : IIDMap {
        public uint MapColumnID(uint uintColID) {
            return uintColID;
        }

        public ulong MapRowID(ulong ulongRowID) {
            return ulongRowID;
        }

        public ulong MapCellID(ulong ulongCellID) {
            return ulongCellID;
        }
    }
}
