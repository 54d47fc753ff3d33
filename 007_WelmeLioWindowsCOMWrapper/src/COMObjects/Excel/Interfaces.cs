using System;
using WelmeLio.Windows.COMWrapper.Excel.Constant;

namespace WelmeLio.Windows.COMWrapper.COMObjects.Excel
{
    /// <summary>
    /// Contracts for Excel objects handed out by Excel.Instance.Create through COMProxy: members
    /// are matched by name at call time; indexers go to the host's Item, Dispose releases the
    /// COM object.
    /// </summary>
    public interface Application : IDisposable
    {
        bool Visible { get; set; }
        bool ScreenUpdating { get; set; }
        bool DisplayAlerts { get; set; }
        Window ActiveWindow { get; }
        Workbooks Workbooks { get; }
        double CentimetersToPoints(double centimeters);
        string International(XlApplicationInternational index);
    }

    public interface Window : IDisposable
    {
        bool FreezePanes { get; set; }
    }

    public interface Workbooks : IDisposable
    {
        int Count { get; }
        Workbook this[object index] { get; }
        Workbook Add();
    }

    public interface Workbook : IDisposable
    {
        Worksheets Worksheets { get; }
    }

    public interface Worksheets : IDisposable
    {
        int Count { get; }
        Worksheet this[object index] { get; }
        Worksheet Add();
    }

    public interface Worksheet : IDisposable
    {
        Application Application { get; }
        string Name { get; set; }
        Range Columns { get; }
        Range Rows { get; }
        Range Cells { get; }
        PageSetup PageSetup { get; }
        void Activate();
        void Delete();
    }

    public interface Range : IDisposable
    {
        string Address { get; }
        object Value { get; set; }
        Range this[object index] { get; }
        Range this[object row, object col] { get; }
        Range Resize(object rowSize, object columnSize);
        Font Font { get; }
        string NumberFormatLocal { get; set; }
        XlHAlign HorizontalAlignment { get; set; }
        XlVAlign VerticalAlignment { get; set; }
        bool WrapText { get; set; }
        int Orientation { get; set; }
        bool AddIndent { get; set; }
        int IndentLevel { get; set; }
        bool ShrinkToFit { get; set; }
        bool MergeCells { get; set; }
        double ColumnWidth { get; set; }
        double RowHeight { get; set; }
        Range EntireColumn { get; }
        Range EntireRow { get; }
        void Select();
        void AutoFit();
    }

    public interface Font : IDisposable
    {
        string Name { get; set; }
        double Size { get; set; }
        bool Bold { get; set; }
    }

    public interface PageSetup : IDisposable
    {
        double LeftMargin { get; set; }
        double RightMargin { get; set; }
        double TopMargin { get; set; }
        double BottomMargin { get; set; }
        double HeaderMargin { get; set; }
        double FooterMargin { get; set; }
        string LeftHeader { get; set; }
        string CenterHeader { get; set; }
        string RightHeader { get; set; }
        string LeftFooter { get; set; }
        string CenterFooter { get; set; }
        string RightFooter { get; set; }
        string PrintTitleRows { get; set; }
        string PrintTitleColumns { get; set; }
        string PrintArea { get; set; }
        bool PrintHeadings { get; set; }
        bool PrintGridlines { get; set; }
        XlPrintLocation PrintComments { get; set; }
        bool CenterHorizontally { get; set; }
        bool CenterVertically { get; set; }
        XlPageOrientation Orientation { get; set; }
        bool Draft { get; set; }
        /// <summary>
        /// Zoom and the fit counts take a number or false, so they stay object.
        /// </summary>
        object FirstPageNumber { get; set; }
        XlOrder Order { get; set; }
        object Zoom { get; set; }
        object FitToPagesWide { get; set; }
        object FitToPagesTall { get; set; }
    }
}
