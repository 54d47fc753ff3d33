using System;
using WelmeLio.Windows.COMWrapper.Excel.Common;
using WelmeLio.Windows.COMWrapper.Shared;

namespace WelmeLio.Windows.COMWrapper.Excel
{
    /// <summary>
    /// Wraps the application's open workbooks; every workbook it hands out is wrapped.
    /// </summary>
    public class ExcelWorkbookCollection : ComObject
    {
        public ExcelWorkbookCollection(object com) : base(com) { }

        private Workbooks _wbs => (Workbooks)CObject;

        public int Count => Binder.Count;

        /// <summary>
        /// 1-based, as the program counts workbooks.
        /// </summary>
        public ExcelWorkbook this[int index] => Wrap<ExcelWorkbook>(Binder[index]);

        public ExcelWorkbook this[string name] => Wrap<ExcelWorkbook>(Binder[name]);

        /// <summary>
        /// A missing template adds a blank workbook.
        /// </summary>
        public ExcelWorkbook Add() => Wrap<ExcelWorkbook>(Binder.Add(Type.Missing));

        public ExcelWorkbook Open(string path) => Wrap<ExcelWorkbook>(Binder.Open(path));
    }
}
