/*
 * Translates column, row and cell IDs read from a serialised source into new IDs issued by the
 * generator functions passed to the constructor. Each translation is remembered, so the same
 * source ID always maps to the same new ID. MapCellID splits a packed cell ID into its column and
 * row parts, maps each part through the same two dictionaries, and packs the results again, so
 * cell IDs stay consistent with columns and rows mapped separately.
 */
using System;
using WelmeLio.Core.Collections.IDCollection;
using WelmeLio.Core.TextTable.Storage.TextStoreEditable.CellOperation;
using WelmeLio.Core.TextTable.Storage.TextStoreEditable.Interfaces;

namespace WelmeLio.Core.TextTable.Storage.TextStoreEditable.Serialisation {
    internal class IDMap : IIDMap {
        private readonly Func<uint> _funcNextColumnID;
        private readonly Func<ulong> _funcNextRowID;
        private readonly IDDictionary32<uint> _dictColumnMap = new IDDictionary32<uint>();
        private readonly IDDictionary64<ulong> _dictRowMap = new IDDictionary64<ulong>();

        public IDMap(Func<uint> funcNextColumnId, Func<ulong> funcNextRowId) {
            _funcNextColumnID = funcNextColumnId;
            _funcNextRowID = funcNextRowId;
        }

        public uint MapColumnID(uint uintColID) {
            // A generator is called only the first time a source ID is seen; later lookups reuse
            // the stored result.
            if (!_dictColumnMap.TryGet(uintColID, out uint idMapped)) {
                idMapped = _funcNextColumnID();
                _dictColumnMap[uintColID] = idMapped;
            }
            return idMapped;
        }

        public ulong MapRowID(ulong ulongRowID) {
            if (!_dictRowMap.TryGet(ulongRowID, out var idMapped)) {
                idMapped = _funcNextRowID();
                _dictRowMap[ulongRowID] = idMapped;
            }
            return idMapped;
        }

        public ulong MapCellID(ulong ulongCellID) {
            uint colID;
            ulong rowId;
            CellCollection._SplitCellID(ulongCellID, out colID, out rowId);
            return CellCollection._MakeCellID(MapColumnID(colID), MapRowID(rowId));
        }
    }
}
