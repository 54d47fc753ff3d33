namespace WelmeLio.Core.TextTable.Storage.TextStoreEditable.Interfaces
{
    /// <summary>
    /// A set of cells designed to be printed or displayed.
    /// </summary>
    /// <remarks>
    /// <para>
    /// A report is a two-dimensional object, similar to a spreadsheet. It contains columns and rows.
    /// Each portion is the intersection of a column and a row.
    /// </para>
    /// </remarks>
    public interface IReportSource : ICellSource
	{
		/// <summary>
		/// Gets a reference to the original report, which serves as the basis for the current
		/// transaction context
		/// </summary>
		IReportSource Source{ get; }
    }
}
