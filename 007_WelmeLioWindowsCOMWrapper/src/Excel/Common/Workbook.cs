/*
 * Dispatch-only COM view of an Excel workbook, giving its sheets and name and saving or closing
 * it.
 */
using System;
using System.Runtime.InteropServices;

namespace WelmeLio.Windows.COMWrapper.Excel.Common
{
    [ComImport, Guid("000208DA-0000-0000-C000-000000000046"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    interface Workbook
    {
        Worksheets Worksheets { get; }
        string Name { get; }
        // メソッド
        void Save();
        void SaveAs(string filename);

        /// <summary>
        /// The filename and routing arguments are object so Type.Missing can be passed.
        /// </summary>
        void Close(bool saveChanges, object filename, object routeWorkbook);
    }
}
