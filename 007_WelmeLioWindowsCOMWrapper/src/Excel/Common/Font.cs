/*
 * Dispatch-only COM view of an Excel font, reading or setting its face name, point size and bold
 * flag.
 */
using System;
using System.Runtime.InteropServices;

namespace WelmeLio.Windows.COMWrapper.Excel.Common
{
    [ComImport, Guid("0002084D-0000-0000-C000-000000000046"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    interface Font
    {
        string Name { get; set; }
        double Size { get; set; }
        bool Bold { get; set; }
    }
}
