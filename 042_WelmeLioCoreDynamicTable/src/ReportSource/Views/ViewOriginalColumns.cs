/*
 * Wraps another report source so that it shows the wrapped rows but always against the full column
 * set of the underlying source. Name, source and rows pass straight through to the wrapped object,
 * while columns come from its Source. The indexers read and write cells through the wrapped rows.
 */
using System;
using WelmeLio.Core.DynamicTable.Interfaces;

namespace WelmeLio.Core.DynamicTable.ReportSource.Views
{
	/// <summary>
	/// Provides a view which does not columns, and only shows the stored rows and cells
	/// </summary>
    public class ViewOriginalColumns : IReportSource
    {
        private readonly IReportSource _rcWrapped;

		public ViewOriginalColumns( IReportSource rcWrapped )
		{
			_rcWrapped = rcWrapped;
		}

        #region -- IDisposable Members --
		/// <summary>
		/// The wrapped source is not disposed here and stays owned by whoever passed it in.
		/// </summary>
		public void Dispose()
		{
            // nothing to do.
		}

        #endregion

        #region -- ITableSource Members --
        public string Name
        {
            get { return _rcWrapped.Name; }
        }
        public IReportSource Source
        {
            get { return _rcWrapped.Source; }
        }

        public IColumnCollection Columns
        {
            get { return _rcWrapped.Source.Columns; }
        }

        public IRowCollection Rows
        {
            get { return _rcWrapped.Rows; }
        }

        public object this[int nRow, int nColumn]
        {
            // The row index counts the wrapped rows, while the column index counts the source's
            // columns, not any narrower column set of the wrapped view.
            get { return _rcWrapped.Rows[ nRow ][ _rcWrapped.Source.Columns[ nColumn ] ]; }
            set { _rcWrapped.Rows[ nRow ][ _rcWrapped.Source.Columns[ nColumn ] ] = value; }
        }

        public object this[int nRow, Column column]
        {
            get { return _rcWrapped.Rows[nRow][column]; }
            set { _rcWrapped.Rows[nRow][column] = value; }
        }

        public object this[Row row, Column column]
        {
            get { return ( (ICellSource)_rcWrapped )[ row, column]; }
            set { ( (ICellSource)_rcWrapped )[ row, column ] = value; }
        }

        public event EventHandler NameChanged;

        #endregion
    }
}
