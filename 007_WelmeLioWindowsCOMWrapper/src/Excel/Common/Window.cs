/*
 * Dispatch-only COM view of an Excel window, exposing only whether panes are frozen.
 */
using System;
using System.Runtime.InteropServices;

namespace WelmeLio.Windows.COMWrapper.Excel.Common
{
    [ComImport, Guid("00020893-0000-0000-C000-000000000046"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    interface Window
    {
        // プロパティ
        bool FreezePanes { get; set; }
    }
}
