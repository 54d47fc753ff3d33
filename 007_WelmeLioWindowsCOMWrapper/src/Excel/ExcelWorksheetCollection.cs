/*
 * Wraps a workbook's Worksheets COM object: counting sheets, looking them up by number or name,
 * and appending one, each result wrapped as an ExcelWorkSheet.
 */
using WelmeLio.Windows.COMWrapper.Excel.Common;
using WelmeLio.Windows.COMWrapper.Shared;
using System;

namespace WelmeLio.Windows.COMWrapper.Excel
{
    public class ExcelWorksheetCollection : ComObject
    {
        public ExcelWorksheetCollection(object com) : base(com) { }

        private Worksheets _wbs
        {
            get
            {
                return (Worksheets)this.CObject;
            }
        }

        public int  Count
        {
            get
            {
                return this.Binder.Count;
            }
        }

        public ExcelWorkSheet this[int index]
        {
            get
            {
                // Both indexers pass the key straight to Binder, with no bounds check here.
                return this.Wrap<ExcelWorkSheet>(this.Binder[index]);
            }
        }
        public ExcelWorkSheet this[string name]
        {
            get
            {
                return this.Wrap<ExcelWorkSheet>(this.Binder[name]);
            }
        }

        public ExcelWorkSheet Add()
        {
            // All four Add arguments are Type.Missing, leaving position, count and sheet type to
            // Excel's defaults.
            var ws = this.Binder.Add(Type.Missing, Type.Missing, Type.Missing, Type.Missing);
            return this.Wrap<ExcelWorkSheet>(ws);
        }
    }
}
