/*
 * Steps a single shared current cell through a rectangular range of a cell source, left to right
 * and then top to bottom. The range is the whole source or a selection's bounds. The Move methods,
 * IsValid and the value accessors all read or change that one position, and Cells() resets it to
 * the first cell and yields until it leaves the range.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using WelmeLio.Core.DynamicTable.CellOperation;
using WelmeLio.Core.DynamicTable.Extensions;
using WelmeLio.Core.DynamicTable.Interfaces;
using WelmeLio.Core.DynamicTable.ReportSource;

namespace WelmeLio.Core.DynamicTable.GUI.CellOperation
{
    public class SelectionIterator : ICellIterator
    {
        private readonly ICellSource _rsSource;
        private readonly CellRect _crBounds;

        private Cell _cellCurrent = Cell.Empty;
        public SelectionIterator( ICellSource rsSource )
        {
            _rsSource = rsSource;
            _crBounds = new CellRect( rsSource );
        }

        public SelectionIterator( Interfaces.ICellSelection selSource )
        {
            _rsSource = selSource.DataSource;
            _crBounds = selSource.Bounds;
        }

        public ICellSource Source => _rsSource;

        public CellRect Bounds => _crBounds;

        public ICell Position
        {
            get => _cellCurrent;

            set => _cellCurrent = _crBounds.WithIn( value );
        }

        public Column Column => _rsSource.Columns[ _cellCurrent.Column ];

        public object Value => _rsSource[ _cellCurrent.Row, _cellCurrent.Column ];

        public string FormatedValue => _rsSource.GetFormatedValue( _cellCurrent.Row, _cellCurrent.Column );

        public IEnumerable<ICell> Cells()
        {
            // Enumerating moves Position itself, so calling Move methods or setting Position
            // during the loop changes what is yielded next.
            for( MoveFirst(); IsValid(); MoveNext() )
                yield return this.Position;

        }

        public bool IsValid()
        {
            return _crBounds.Contains( _cellCurrent );
        }

        public void MoveFirst()
        {
            _cellCurrent.Column = _crBounds.LeftColumn;
            _cellCurrent.Row = _crBounds.TopRow;

        }
        public void MoveNext()
        {
            // Example with columns 2..3 and rows 0..1: from row 0, column 3, the column becomes 4
            // and wraps to column 2 of row 1; from row 1, column 3, the row becomes 2, IsValid
            // turns false, and further calls do nothing.
            if( _cellCurrent.Column <= _crBounds.RightColumn && _cellCurrent.Row <= _crBounds.BottomRow )
            {
                _cellCurrent.Column++;
                if( _cellCurrent.Column > _crBounds.RightColumn )
                {
                    _cellCurrent.Column = _crBounds.LeftColumn;
                    _cellCurrent.Row++;
                }
            }

        }
        public void MovePrevious()
        {
            // Mirrors MoveNext: stepping left of LeftColumn wraps to RightColumn of the row above,
            // and going above TopRow ends the walk.
            if( _cellCurrent.Column >= _crBounds.LeftColumn && _cellCurrent.Row >= _crBounds.TopRow )
            {
                _cellCurrent.Column--;
                if( _cellCurrent.Column < _crBounds.LeftColumn )
                {
                    _cellCurrent.Column = _crBounds.RightColumn;
                    _cellCurrent.Row--;
                }
            }

        }
        public void MoveLast()
        {
            _cellCurrent.Column = _crBounds.RightColumn;
            _cellCurrent.Row = _crBounds.BottomRow;
        }
    }
}
