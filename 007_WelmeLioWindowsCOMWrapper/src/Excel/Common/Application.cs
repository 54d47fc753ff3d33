/*
 * Declares the dispatch-only COM view of the Excel application object: display switches, the
 * active window, workbook collection and sheet, centimetre-to-point conversion, locale queries and
 * Quit.
 */
using System;
using System.Runtime.InteropServices;

namespace WelmeLio.Windows.COMWrapper.Excel.Common
{
    [ComImport, Guid("000208D5-0000-0000-C000-000000000046"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    interface Application
    {
        // プロパティ
        bool Visible { get; set; }
        bool ScreenUpdating { get; set; }
        bool DisplayAlerts { get; set; }
        // Windowウインドウ
        Window ActiveWindow { get; }
        // Workbooksワークブックコレクション
        Workbooks Workbooks { get; }
        // Worksheetワークシート
        Worksheet ActiveSheet { get; }
        double CentimetersToPoints(double centimeters);
        object International(Constant.XlApplicationInternational index);
        void Quit();
    }
}
