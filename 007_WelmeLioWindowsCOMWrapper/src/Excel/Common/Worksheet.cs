/*
 * Dispatch-only COM view of one Excel worksheet: its name, its rows, columns, cells or a
 * two-corner range, its print setup, and activating or deleting it.
 */
using System;
using System.Runtime.InteropServices;

namespace WelmeLio.Windows.COMWrapper.Excel.Common
{
    [ComImport, Guid("000208D8-0000-0000-C000-000000000046"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    interface Worksheet
    {
        // プロパティ
        string Name { get; set; }
        Range Columns { get; }
        Range Rows { get; }
        Range Cells { get; }
        Range Range(object cell1, object cell2);
        PageSetup PageSetup { get; }
        // メソッド
        void Activate();
        void Delete();
    }
}
