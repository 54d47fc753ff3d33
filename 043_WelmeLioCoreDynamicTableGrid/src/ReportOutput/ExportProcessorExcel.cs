/*
 * Writes a tabular report into a new Excel workbook through a COM wrapper, as an export processor
 * that a caller drives in a fixed order. OutputOpen starts a hidden Excel instance, cuts the
 * workbook down to one sheet, applies sheet-wide formatting and freezes the title row.
 * ColumnOutput then formats each column and writes its title. For each row, RowOpen fills a shared
 * object array from the cell source, CellOutput converts individual values into forms Excel
 * accepts, and RowClose writes the whole array into the next sheet row. OutputClose sizes the
 * cells, sets up printing, releases the COM objects, shows Excel and restores the thread culture
 * saved at open.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using WelmeLio.Core.Architecture.Logging;
using WelmeLio.Core.Architecture.Logging.Extentions;
using WelmeLio.Core.DynamicTable.DataOperation.Interfaces;
using WelmeLio.Core.DynamicTable.Extensions;
using WelmeLio.Core.DynamicTable.Interfaces;
using WelmeLio.Core.DynamicTable.ReportSource;
using WelmeLio.Core.Measurement.Distance;
using WelmeLio.Core.Text.Extensions;
using WelmeLio.Windows.COMWrapper.Excel.Constant;
using Excel = WelmeLio.Windows.COMWrapper.COMObjects.Excel;

namespace WelmeLio.Core.DynamicTable.Grid.ReportOutput
{
  public class ExportProcessorExcel : IExportProcessor
  {
    ICellSource _cellSource;
    /// <summary>
    /// Culture that was current before OutputOpen switched the thread to en-US; it supplies the
    /// currency symbol and the default date and time patterns, and OutputClose puts it back.
    /// </summary>
    CultureInfo _ciCurrent;
    Excel.Application _excelApp;
    Excel.Workbook _wbBook;
    Excel.Worksheet _wsReportSheet;
    /// <summary>
    /// All cells of the report sheet; RowClose indexes it by 1-based row and column to find the
    /// start of each data row.
    /// </summary>
    Excel.Range _rngReport;
    /// <summary>
    /// One slot per source column, reused for every row: RowOpen fills it, CellOutput overwrites
    /// single slots, RowClose sends it to Excel.
    /// </summary>
    object[] _aobjData;

    /// <summary>
    /// Format_MultiLine cuts text to this length, the character limit of an Excel cell.
    /// </summary>
    public const int MAX_CELL_SIZE = 32767;
    string _strHeaderFontName = "Arial";
    string _strBodyFontName = "Arial";
    /// <summary>
    /// Null cell values are written as this, which leaves the Excel cell blank.
    /// </summary>
    readonly string _strNullValue = string.Empty;
    int _nTitleRow = 1;
    /// <summary>
    /// Last sheet row written; it starts at the title row and RowClose increments it before
    /// writing, so with title row 1 the first data row is 2.
    /// </summary>
    int _nExcelRow = 1;

    public ExportProcessorExcel()
    {
    }

    public IExportTextStorage Storage
    {
      // No text storage is offered; output goes straight into the workbook.
      get { return null; }
    }

    public string HeaderFontName
    {
      get { return _strHeaderFontName; }
      set { _strHeaderFontName = value; }
    }

    public string BodyFontName
    {
      get { return _strBodyFontName; }
      // Read once by Report_Prepare during OutputOpen, so a new body font must be set before that
      // call to take effect.
      set { _strBodyFontName = value; }
    }

    /// <summary>
    /// Must be called before any other output method, since it creates every COM object and the row
    /// buffer the others use.
    /// </summary>
    public void OutputOpen(ICellSource cellSource)
    {
      _cellSource = cellSource;
      _ciCurrent = System.Threading.Thread.CurrentThread.CurrentCulture;
      // The thread stays en-US until OutputClose restores the saved culture.
      System.Threading.Thread.CurrentThread.CurrentCulture = new CultureInfo("en-US");

      _excelApp = WelmeLio.Windows.COMWrapper.Excel.Instance.Create();
      // Fails before any workbook exists if Excel cannot be created.
      if (_excelApp == null) throw new NotSupportedException("Excel is not available.");
      _excelApp.Visible = false;
      // Both are turned back on in OutputClose once the sheet is finished.
      _excelApp.ScreenUpdating = false;

      _wbBook = _excelApp.Workbooks.Add();
      // Alerts are off only while surplus sheets are removed, so Delete raises no confirmation
      // prompt.
      _excelApp.DisplayAlerts = false;

      while(_wbBook.Worksheets.Count < 1)
        _wbBook.Worksheets.Add();
      // Sheet indexes are 1-based and shift down after each delete, so removing index 2 repeatedly
      // leaves only the first sheet.
      while(_wbBook.Worksheets.Count > 1)
        _wbBook.Worksheets[2].Delete();

      _excelApp.DisplayAlerts = true;

      _wsReportSheet = _wbBook.Worksheets[1];
      _wsReportSheet.Name = "Report";
      // Sheet-wide defaults go on before ColumnOutput, so the per-column formats applied later
      // override them.
      Report_Prepare(_wsReportSheet, _nTitleRow);
      _rngReport = _wsReportSheet.Cells;

      _nExcelRow = _nTitleRow;
      // Slot n of the buffer maps to Excel column n + 1.
      _aobjData = new object[_cellSource.Columns.Count];
    }

    /// <summary>
    /// bSucessful is not read, so the sheet is tidied and Excel shown whether the export finished
    /// or not; objects are released from the range up to the application.
    /// </summary>
    public void OutputClose(ICellSource cellSource, bool bSucessful)
    {
      if(_rngReport != null)
      {
        _rngReport.Dispose();
        _rngReport = null;
      }
      if(_wsReportSheet != null)
      {
        // Needs _cellSource still set, so it runs before that field is cleared; _nExcelRow serves
        // as the row count, e.g. title row 1 plus three data rows gives 4.
        Report_Tidy(_wsReportSheet, _nTitleRow, _nExcelRow, _cellSource.Columns.Count);
        _wsReportSheet.Activate();
        _wsReportSheet.Dispose();
        _wsReportSheet = null;
      }
      if(_wbBook != null)
      {
        _wbBook.Dispose();
        _wbBook = null;
      }

      _excelApp.ScreenUpdating = true;
      // Excel is left open and visible for the user after the wrapper is disposed.
      _excelApp.Visible = true;
      _excelApp.Dispose();
      _excelApp = null;

      System.Threading.Thread.CurrentThread.CurrentCulture = _ciCurrent;

      _cellSource = null;
    }

    public void ColumnsOpen()
    {
    }
    /// <summary>
    /// intColumn is 0-based; types not listed get neither a number format nor a title, and Boolean
    /// columns are formatted as text.
    /// </summary>
    public void ColumnOutput(int intColumn, Column colSource)
    {
      switch(colSource.ColumnType)
      {
        default: break;
        case Column.StorageType.Boolean: Prepare_StringColumn(_wsReportSheet, colSource, _nTitleRow, intColumn + 1); break;
        case Column.StorageType.Date: Prepare_DateColumn(_wsReportSheet, colSource, _nTitleRow, intColumn + 1); break;
        case Column.StorageType.Time: Prepare_TimeColumn(_wsReportSheet, colSource, _nTitleRow, intColumn + 1); break;
        case Column.StorageType.DateTime: Prepare_DateTimeColumn(_wsReportSheet, colSource, _nTitleRow, intColumn + 1); break;
        case Column.StorageType.Currency: Prepare_CurrencyColumn(_wsReportSheet, colSource, _nTitleRow, intColumn + 1); break;
        case Column.StorageType.Percent: Prepare_PercentColumn(_wsReportSheet, colSource, _nTitleRow, intColumn + 1); break;
        case Column.StorageType.Decimal: Prepare_FloatColumn(_wsReportSheet, colSource, _nTitleRow, intColumn + 1); break;
        case Column.StorageType.Number: Prepare_NumberColumn(_wsReportSheet, colSource, _nTitleRow, intColumn + 1); break;
        case Column.StorageType.Text: Prepare_TextColumn(_wsReportSheet, colSource, _nTitleRow, intColumn + 1); break;
      }
    }
    public void ColumnsClose()
    {
    }

    public void RowOpen(int intRow)
    {
      // Fills every slot with the source's raw row values; CellOutput then replaces only the
      // values needing conversion.
      _cellSource.GetRowData(intRow, _aobjData);
    }
    public void CellOutput(int intRow, int intColumn, Column colSource, object objValue)
    {
      // Nulls become the empty string, so the previous value in the slot is never left behind.
      if(objValue == null)
      {
        _aobjData[intColumn] = _strNullValue;
        return;
      }
      switch(colSource.ColumnType)
      {
        default: break;
        case Column.StorageType.Date:
        case Column.StorageType.DateTime:
        {
          // Dates inside Excel's year range keep the raw value RowOpen stored; others are replaced
          // by display text marked as an error.
          if(IsValid_Date((DateTime) objValue))
          {
            break;
          }
          _aobjData[intColumn] = "#Error: invalid Excel date '" + colSource.FormatValueForDisplay(objValue) + "'";
        }
          break;
        // Keeps only the time of day on DateTime.MinValue, e.g. 14:30 on any date becomes
        // 0001-01-01 14:30.
        case Column.StorageType.Time: _aobjData[intColumn] = DateTime.MinValue.Add(((DateTime)objValue).TimeOfDay);  break;
        case Column.StorageType.Number:_aobjData[intColumn] = Convert.ToDecimal(objValue);  break;
        case Column.StorageType.Boolean: _aobjData[intColumn] = colSource.FormatValueForDisplay(objValue); break;
        // Text is normalised and guarded by Format_MultiLine before it reaches Excel.
        case Column.StorageType.Text: _aobjData[intColumn] = Format_MultiLine(Convert.ToString(objValue)); break;
        case Column.StorageType.Currency:
        // Currency, percent and decimal values keep the raw value from RowOpen and rely on the
        // column number format.
        case Column.StorageType.Percent:
        case Column.StorageType.Decimal:
          break;

      }
    }
    public void CellError(int intRow, int intColumn, Column colSource, Exception expError)
    {
    }
    /// <summary>
    /// Writes the whole row as one array assignment to a range one row high and one column wide per
    /// source column.
    /// </summary>
    public void RowClose(int intRow)
    {
      _nExcelRow++;
      using(Excel.Range rngExcelRow = _rngReport[_nExcelRow, 1])
      using(Excel.Range rngRow = rngExcelRow.Resize(1, _cellSource.Columns.Count))
      try
      {
        rngRow.Value = _aobjData;
      }
      catch(Exception)
      {
        // If the bulk write fails, every slot is turned into marked text, using the string itself
        // or the column's display format, and the write is tried again.
        for(int nArrayIndex = 0; nArrayIndex < _cellSource.Columns.Count; nArrayIndex++)
        {
          object objValue = _aobjData[nArrayIndex];
          if(objValue is string)
            _aobjData[nArrayIndex] = "#Error(?) in:'" + (string)objValue + "'";
          else
          {
            Column rcSource = _cellSource.Columns[nArrayIndex];
            _aobjData[nArrayIndex] = "#Error(?) in:'" + rcSource.FormatValueForDisplay(objValue) + "'";
          }
        }
        try { rngRow.Value = _aobjData; }
        catch (Exception expError2) { rngRow.Value = "#Error: '" + expError2.Message + "'"; }
      }
    }

    /// <summary>
    /// Sets plain defaults on every cell, then selects the row below the titles and freezes panes
    /// so the title row stays in view while scrolling.
    /// </summary>
    private void Report_Prepare(Excel.Worksheet wsReportSheet, int nTitleRow)
    {
      using(Excel.Range rngReport = wsReportSheet.Cells)
      {
        rngReport.Font.Name = _strBodyFontName;
        rngReport.Font.Size = 10;
        rngReport.HorizontalAlignment = XlHAlign.xlHAlignLeft;
        rngReport.VerticalAlignment = XlVAlign.xlVAlignTop;
        rngReport.WrapText = false;
        rngReport.Orientation = 0;
        rngReport.AddIndent = false;
        rngReport.IndentLevel = 0;
        rngReport.ShrinkToFit = false;
        rngReport.MergeCells = false;

        // FreezePanes works on the active window, so the sheet is activated and the split row
        // selected first.
        wsReportSheet.Activate();
        wsReportSheet.Rows[nTitleRow + 1].Select();
        _excelApp.ActiveWindow.FreezePanes = true;
      }
    }
    /// <summary>
    /// Sizes cells and sets page layout; page setup failures are logged and do not stop
    /// OutputClose.
    /// </summary>
    private void Report_Tidy(Excel.Worksheet wsReportSheet, int nTitleRow, int nRows, int nColumns)
    {
      IReportSource rsSource = _cellSource as IReportSource;
      using(Excel.Range rngCells = wsReportSheet.Cells)
      {
        // Every column is set wide, then auto-fitted to its contents, which replaces any fixed
        // width set in Column_ApplyFormating; rows are shrunk and auto-fitted the same way.
        rngCells.ColumnWidth = 100;
        rngCells.EntireColumn.AutoFit();
        rngCells.RowHeight = 1;
        rngCells.EntireRow.AutoFit();
      }

      Excel.Range rngTitles = null;
      Excel.Range rngPrintArea = null;
      try
      {
        rngTitles = wsReportSheet.Rows[nTitleRow];
        // The print area starts below the titles and spans nRows - 1 rows, e.g. title row 1 and
        // nRows 4 gives rows 2 to 4; with no data rows GetBlock returns null, the Address read
        // throws, and the page setup is skipped and logged.
        rngPrintArea = GetBlock(wsReportSheet, nTitleRow + 1, 1, nColumns, nRows - 1);
        using(Excel.PageSetup objPageSetup = wsReportSheet.PageSetup)
        {
          objPageSetup.PrintTitleRows = rngTitles.Address;
          objPageSetup.PrintTitleColumns = string.Empty;
          objPageSetup.PrintArea = rngPrintArea.Address;
          // Header codes: the quoted name selects the font, &P and &N give page and page count,
          // &16 the size and &D the date.
          objPageSetup.LeftHeader = @"&""" + _strHeaderFontName + @"""Page &P of &N";
          if(rsSource != null)
            objPageSetup.CenterHeader = @"&""" + _strHeaderFontName + @",Bold""&16" + rsSource.Name;
          else
            objPageSetup.CenterHeader = @"&""" + _strHeaderFontName + @",Bold""&16Report";

          objPageSetup.RightHeader = @"&""" + _strHeaderFontName + @"""&D";
          objPageSetup.LeftFooter = string.Empty;
          objPageSetup.CenterFooter = string.Empty;
          objPageSetup.RightFooter = string.Empty;
          objPageSetup.PrintHeadings = false;
          objPageSetup.LeftMargin = _excelApp.CentimetersToPoints(2);
          objPageSetup.RightMargin = _excelApp.CentimetersToPoints(2);
          objPageSetup.TopMargin = _excelApp.CentimetersToPoints(2.5);
          objPageSetup.BottomMargin = _excelApp.CentimetersToPoints(2);
          objPageSetup.HeaderMargin = _excelApp.CentimetersToPoints(1.3);
          objPageSetup.FooterMargin = _excelApp.CentimetersToPoints(1.3);
          objPageSetup.PrintGridlines = true;
          objPageSetup.PrintComments = XlPrintLocation.xlPrintNoComments;
          objPageSetup.CenterHorizontally = true;
          objPageSetup.CenterVertically = false;
          objPageSetup.Orientation = XlPageOrientation.xlLandscape;
          objPageSetup.Draft = false;
          objPageSetup.FirstPageNumber = -4105;
          objPageSetup.Order = XlOrder.xlOverThenDown;
          // Zoom is turned off so the fit-to-pages settings apply: one page wide and up to 100
          // pages tall.
          objPageSetup.Zoom = false;
          objPageSetup.FitToPagesWide = 1;
          objPageSetup.FitToPagesTall = 100;
        }
      }
      catch(Exception expError)
      {
        AppLog.Output.WriteError("Sheet tidy", "Excel", expError);
      }
    }

    private void Prepare_StringColumn(Excel.Worksheet wsTargetSheet, Column rcDetails, int nRow, int nColumn)
    {
      using(Excel.Range rngColumn = wsTargetSheet.Columns[nColumn])
      {
        Column_ApplyFormating(rngColumn, rcDetails);
        try
        {
          // The "@" format makes Excel keep entries as text; a failure here is logged and the
          // title is still written.
          rngColumn.NumberFormatLocal = "@";
        }
        catch(Exception expError)
        {
          AppLog.Output.WriteError("Applying string format", "Excel", expError);
        }
      }
      Column_ApplyTitle(wsTargetSheet, rcDetails, nRow, nColumn);
    }
    private void Prepare_TextColumn(Excel.Worksheet wsTargetSheet, Column rcDetails, int nRow, int nColumn)
    {
      using(Excel.Range rngColumn = wsTargetSheet.Columns[nColumn])
      {
        Column_ApplyFormating(rngColumn, rcDetails);
        try
        {
          rngColumn.NumberFormatLocal = "@";
          rngColumn.VerticalAlignment = XlVAlign.xlVAlignTop;
        }
        catch(Exception expError)
        {
          AppLog.Output.WriteError("Applying text format", "Excel", expError);
        }
      }
      Column_ApplyTitle(wsTargetSheet, rcDetails, nRow, nColumn);
    }
    private void Prepare_DateColumn(Excel.Worksheet wsTargetSheet, Column rcDetails, int nRow, int nColumn)
    {
      using(Excel.Range rngColumn = wsTargetSheet.Columns[nColumn])
      {
        Column_ApplyFormating(rngColumn, rcDetails);
        try
        {
          // The column's pattern, or the culture default, is converted into the local Excel format
          // codes before being applied.
          rngColumn.NumberFormatLocal = DateTime_TranslateFormatChars(wsTargetSheet.Application, Date_CheckFormatString(rcDetails));
        }
        catch(Exception expError)
        {
          AppLog.Output.WriteError("Applying date format", "Excel", expError);
        }
      }
      Column_ApplyTitle(wsTargetSheet, rcDetails, nRow, nColumn);
    }
    private void Prepare_TimeColumn(Excel.Worksheet wsTargetSheet, Column rcDetails, int nRow, int nColumn)
    {
      using(Excel.Range rngColumn = wsTargetSheet.Columns[nColumn])
      {
        Column_ApplyFormating(rngColumn, rcDetails);
        try
        {
          rngColumn.NumberFormatLocal = DateTime_TranslateFormatChars(wsTargetSheet.Application, Time_CheckFormatString(rcDetails));
        }
        catch(Exception expError)
        {
          AppLog.Output.WriteError("Applying time format", "Excel", expError);
        }
      }
      Column_ApplyTitle(wsTargetSheet, rcDetails, nRow, nColumn);
    }
    private void Prepare_DateTimeColumn(Excel.Worksheet wsTargetSheet, Column rcDetails, int nRow, int nColumn)
    {
      using(Excel.Range rngColumn = wsTargetSheet.Columns[nColumn])
      {
        Column_ApplyFormating(rngColumn, rcDetails);
        try
        {
          rngColumn.NumberFormatLocal = DateTime_TranslateFormatChars(wsTargetSheet.Application, DateTime_CheckFormatString(rcDetails));
        }
        catch(Exception expError)
        {
          AppLog.Output.WriteError("Applying date/time format", "Excel", expError);
        }
      }
      Column_ApplyTitle(wsTargetSheet, rcDetails, nRow, nColumn);
    }
    private void Prepare_CurrencyColumn(Excel.Worksheet wsTargetSheet, Column rcDetails, int nRow, int nColumn)
    {
      using(Excel.Range rngColumn = wsTargetSheet.Columns[nColumn])
      {
        Column_ApplyFormating(rngColumn, rcDetails);
        try
        {
          // Accounting-style format with positive, negative, zero and text sections, using the
          // currency symbol of the saved culture rather than en-US.
          rngColumn.NumberFormatLocal = @"_-[$<sym>] * #,##0.00_-;-[$<sym>] * #,##0.00_-;_-[$<sym>] * ""-""??_-;_-@_-".Replace("<sym>", _ciCurrent.NumberFormat.CurrencySymbol);
        }
        catch(Exception expError)
        {
          AppLog.Output.WriteError("Applying currency format", "Excel", expError);
        }
      }
      Column_ApplyTitle(wsTargetSheet, rcDetails, nRow, nColumn);
    }
    private void Prepare_PercentColumn(Excel.Worksheet wsTargetSheet, Column rcDetails, int nRow, int nColumn)
    {
      using(Excel.Range rngColumn = wsTargetSheet.Columns[nColumn])
      {
        Column_ApplyFormating(rngColumn, rcDetails);
        try
        {
          // Excel multiplies by 100 for display, so 0.25 shows as 25%.
          rngColumn.NumberFormatLocal = "0%";
        }
        catch(Exception expError)
        {
          AppLog.Output.WriteError("Applying percent format", "Excel", expError);
        }
      }
      Column_ApplyTitle(wsTargetSheet, rcDetails, nRow, nColumn);
    }
    private void Prepare_NumberColumn(Excel.Worksheet wsTargetSheet, Column rcDetails, int nRow, int nColumn)
    {
      using(Excel.Range rngColumn = wsTargetSheet.Columns[nColumn])
      {
        Column_ApplyFormating(rngColumn, rcDetails);
        try
        {
          // Whole numbers with no decimal places.
          rngColumn.NumberFormatLocal = "0";
        }
        catch(Exception expError)
        {
          AppLog.Output.WriteError("Applying number format", "Excel", expError);
        }
      }
      Column_ApplyTitle(wsTargetSheet, rcDetails, nRow, nColumn);
    }
    private void Prepare_FloatColumn(Excel.Worksheet wsTargetSheet, Column rcDetails, int nRow, int nColumn)
    {
      using(Excel.Range rngColumn = wsTargetSheet.Columns[nColumn])
      {
        Column_ApplyFormating(rngColumn, rcDetails);
        try
        {
          // Always two decimal places, e.g. 3.14159 shows as 3.14.
          rngColumn.NumberFormatLocal = "0.00";
        }
        catch(Exception expError)
        {
          AppLog.Output.WriteError("Applying float format", "Excel", expError);
        }
      }
      Column_ApplyTitle(wsTargetSheet, rcDetails, nRow, nColumn);
    }

    private void Column_ApplyFormating(Excel.Range rngColumn, Column rcDetails)
    {
      rngColumn.HorizontalAlignment = GetExcelAlignment(rcDetails);
      // A null AllowWrap means no wrapping.
      rngColumn.WrapText = rcDetails.AllowWrap ?? false;
      if(!rcDetails.AutoWidth)
      {
        // A fixed width is converted to pixels and divided by 6 to give Excel character units,
        // e.g. 120 pixels becomes a width of 20.
        Length<Measurement.Distance.Units.Machine.Pixel> objWidth = Length<Measurement.Distance.Units.Machine.Pixel>.FromLength(rcDetails.OuputWidth);
        rngColumn.ColumnWidth = objWidth.Value / 6d;
      }
    }
    /// <summary>
    /// Writes the column name as a bold, wrapped title in the title row.
    /// </summary>
    private void Column_ApplyTitle(Excel.Worksheet wsTargetSheet, Column rcDetails, int nRow, int nColumn)
    {
      using(Excel.Range rngCell = wsTargetSheet.Cells[nRow, nColumn])
      {
        rngCell.Value = rcDetails.Name;
        rngCell.WrapText = true;
        rngCell.Font.Bold = true;
      }
    }
    /// <summary>
    /// Returns the block of nHeight rows by nWidth columns from the given corner, or null if Excel
    /// rejects it; the corner cell is disposed here, the block belongs to the caller.
    /// </summary>
    private Excel.Range GetBlock(Excel.Worksheet wsTargetSheet, int nTop, int nLeft, int nWidth, int nHeight)
    {
      Excel.Range rngCell = null, rngBlock = null;
      try
      {
        using(Excel.Range rngCells = wsTargetSheet.Cells)
        {
          rngCell = rngCells[nTop, nLeft];
          rngBlock = rngCell.Resize(nHeight, nWidth);
        }
      }
      catch(Exception)
      {
      }
      finally
      {
        if(rngCell != null)
          rngCell.Dispose();
      }
      return rngBlock;
    }

    private XlHAlign GetExcelAlignment(Column rcDetails)
    {
      // A null alignment counts as left.
      switch(rcDetails.Alignment ?? Column.HAlignment.Left)
      {
        case Column.HAlignment.Center: return XlHAlign.xlHAlignCenter;
        case Column.HAlignment.Right: return XlHAlign.xlHAlignRight;
        default: return XlHAlign.xlHAlignLeft;
      }
    }

    /// <summary>
    /// Replaces .NET pattern letters with the letters the running Excel uses for each date and time
    /// part in its own locale.
    /// </summary>
    private string DateTime_TranslateFormatChars(Excel.Application appDest, string strSource)
    {
      StringBuilder sbFormat = new StringBuilder(strSource);
      sbFormat.Replace("H", appDest.International(XlApplicationInternational.xlHourCode));
      sbFormat.Replace("m", appDest.International(XlApplicationInternational.xlMinuteCode));
      sbFormat.Replace("s", appDest.International(XlApplicationInternational.xlSecondCode));

      sbFormat.Replace("y", appDest.International(XlApplicationInternational.xlYearCode));
      sbFormat.Replace("M", appDest.International(XlApplicationInternational.xlMonthCode));
      sbFormat.Replace("d", appDest.International(XlApplicationInternational.xlDayCode));

      // The AM/PM markers are inserted after the letter replacements so their letters are not
      // rewritten, and "tt" goes before "t" so a two-letter marker becomes AM/PM instead of two
      // A/P markers.
      sbFormat.Replace("tt", "AM/PM");
      sbFormat.Replace("t", "A/P");
      return sbFormat.ToString();
  }
    private string Date_CheckFormatString(Column colSource)
    {
      string strFormat = colSource.Format;
      // A format with no year, month or day letter falls back to the saved culture's short date
      // pattern.
      if(strFormat.IndexOfAny(new char[] { 'y', 'M', 'd' }) == -1)
        strFormat = _ciCurrent.DateTimeFormat.ShortDatePattern;
      return strFormat;
    }
    private string Time_CheckFormatString(Column colSource)
    {
      string strFormat = colSource.Format;
      // A format with no hour, minute or second letter falls back to the saved culture's short
      // time pattern.
      if(strFormat.IndexOfAny(new char[] { 'H', 'm', 's' }) == -1)
        strFormat = _ciCurrent.DateTimeFormat.ShortTimePattern;
      return strFormat;
    }
    private string DateTime_CheckFormatString(Column colSource)
    {
      string strFormat = colSource.Format;
      // Only when no date or time letter appears at all is the short date plus the short time
      // pattern used.
      if(strFormat.IndexOfAny(new char[] { 'H', 'm', 's', 'y', 'M', 'd' }) == -1)
        strFormat = _ciCurrent.DateTimeFormat.ShortDatePattern + " " + _ciCurrent.DateTimeFormat.ShortTimePattern;
      return strFormat;
    }

    private bool IsValid_Date(DateTime dtTest)
    {
      // Year range accepted as a date cell, e.g. 1899-12-31 fails and is written as error text.
      return dtTest.Year >= 1900 && dtTest.Year <= 9999;
    }

    private string Format_MultiLine(string strValue)
    {
      // Every match of the line break expression becomes a single \n, the line break Excel uses
      // inside a cell.
      string strResult = LineBreak.Expression.Replace(strValue, "\n");
      // A leading -, + or = gets an apostrophe so Excel stores the text instead of reading a
      // formula, e.g. "=SUM(A1)" becomes "'=SUM(A1)".
      if(strResult.StartsWith("-") || strResult.StartsWith("+") || strResult.StartsWith("="))
        strResult = "'" + strResult;
      // The apostrophe is added first, so it counts toward the length kept when the text is cut.
      if(strResult.Length >= MAX_CELL_SIZE)
        strResult = strResult.Substring(0, MAX_CELL_SIZE);
      return strResult; 
    }
  }
}
