/*
 * Dispatch-only COM view of Excel's open-workbook collection: count, lookup, creating a workbook
 * and opening a file.
 */
using System;
using System.Runtime.InteropServices;

namespace WelmeLio.Windows.COMWrapper.Excel.Common
{
    [ComImport, Guid("000208DB-0000-0000-C000-000000000046"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    interface Workbooks
    {
        int Count { get; }
        Workbook this[object index] { get; }
        Workbook Add(object template);
        /// <summary>
        /// The fourteen arguments after the filename are positional and typed object, so each one a
        /// caller does not set is passed as Type.Missing.
        /// </summary>
        Workbook Open(string filename, 
            object updateLinks, 
            object readOnly, 
            object format, 
            object password, 
            object writeResPassword, 
            object ignoreReadOnlyRecommended, 
            object origin, 
            object delimiter, 
            object editable, 
            object notify, 
            object converter, 
            object addToMru, 
            object local, 
            object corruptLoad);
    }
}
