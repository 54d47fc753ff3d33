/*
 * Dispatch-only COM view of a workbook's sheet collection; Add takes four positional object
 * arguments.
 */
using System;
using System.Runtime.InteropServices;

namespace WelmeLio.Windows.COMWrapper.Excel.Common
{
    [ComImport, Guid("000208D7-0000-0000-C000-000000000046"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    interface Worksheets
    {
        int Count { get; }
        Worksheet this[object index] { get; }
        Worksheet Add(object before, object after, object count, object type);
    }
}
