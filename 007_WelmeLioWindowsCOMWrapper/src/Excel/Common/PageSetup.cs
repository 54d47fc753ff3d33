/*
 * Dispatch-only COM view of a worksheet's print settings: margins, headers and footers, print
 * titles and area, orientation, order and scaling.
 */
using System;
using System.Runtime.InteropServices;

namespace WelmeLio.Windows.COMWrapper.Excel.Common
{
    [ComImport, Guid("000208AF-0000-0000-C000-000000000046"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    interface PageSetup
    {
        // プロパティ
        double LeftMargin { get; set; }
        /// <summary>
        /// Margins are in points, the same unit Application.CentimetersToPoints returns, so
        /// centimetre values can be converted there before assignment.
        /// </summary>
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
        object PrintComments { get; set; }          //"XlPrintComments "
        bool CenterHorizontally { get; set; }
        bool CenterVertically { get; set; }
        object Orientation { get; set; }            //"XlPageOrientation"
        bool Draft { get; set; }
        object FirstPageNumber { get; set; }
        object Order { get; set; }                  //"XlOrder"
        /// <summary>
        /// Zoom and the two FitToPages values are object so they can hold a number or false; Excel
        /// applies fit-to-pages only when Zoom is false.
        /// </summary>
        object Zoom { get; set; }                   
        object FitToPagesWide { get; set; }         
        object FitToPagesTall { get; set; }         
    }
}
