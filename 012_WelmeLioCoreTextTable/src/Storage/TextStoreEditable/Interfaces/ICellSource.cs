using WelmeLio.Core.TextTable.Storage.Shared.Interface;

namespace WelmeLio.Core.TextTable.Storage.TextStoreEditable.Interfaces
{
    /// <summary>	
    /// A collection of cells organized into rows and columns.
    /// </summary>
    /// <remarks>
    /// <para>
    /// A collection is accessable by either its numeric coordinates or 
    /// by the row interface and column interface. 
    /// </para>
    /// <para>
    /// With a report an indexer exists
    /// which allows random access to the exposed cell values. This allows
    /// callers a convenient way to access the values for editing. Furthermore, 
    /// rows and columns can be manipulated through this interface.
    /// </para>
    /// </remarks>
    public interface ICellSource
	{
		/// <summary>
		/// Gets the list of columns within the report.
		/// </summary>
		IColumnCollection Columns{ get; }

		/// <summary>
		/// Gets the list of rows within the report.
		/// </summary>
		IRowCollection Rows{ get; }

		/// <summary>
		/// Allows random access to a cell within the report.
		/// </summary>
		string this[int nRow, int nColumn]{ get; set; }

		/// <summary>
		/// Allows random access to a cell within the report with a 
		/// row index and column interface.
		/// </summary>
		string this[int nRow, Column column]{ get; set; }

		/// <summary>
		/// Allows random access to a cell within the report with a 
		/// row and column interface.
		/// </summary>
		string this[IRowEx row, IColumnEx column]{ get; set; }
    }
}
