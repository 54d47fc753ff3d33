/*
 * Keeps an in-order list of cell ID and value pairs and offers only appending, clearing, counting
 * and enumeration. EditCapture appends each cell's value from before a change and later hands the
 * whole list back to the table's cells to restore those values.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace WelmeLio.Core.TextTable.Storage.TextStoreEditable.Capture
{
    internal sealed class CellCapture : IEnumerable<CellCapture.Cell>
    {
        private readonly List<Cell> _listCells = new List<Cell>();


        internal CellCapture()
        {
        }


        public int Count
        {
            get
            {
                return _listCells.Count;
            }
        }


        public IEnumerator<Cell> GetEnumerator()
        {
            return _listCells.GetEnumerator();
        }


        IEnumerator IEnumerable.GetEnumerator()
        {
            return _listCells.GetEnumerator();
        }


        public void Clear()
        {
            _listCells.Clear();
        }


        /// <summary>
        /// Nothing checks whether the ID is already present, so a cell changed twice holds two
        /// entries in the order they were captured.
        /// </summary>
        public void CaptureAdd(UInt64 ulRef, string objValue)
        {
            _listCells.Add(new Cell(ulRef, objValue));
        }


        public struct Cell
        {
            public UInt64 ID;
            public string Value;


            public Cell(UInt64 id, string value)
            {
                ID = id;
                Value = value;
            }
        }
    }
}
