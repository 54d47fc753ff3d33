/*
 * Wraps an Excel worksheet COM object, forwarding its name, ranges, page setup, activation and
 * deletion through the base class's Binder, and wrapping returned COM objects in matching wrapper
 * types.
 */
using System;
using System.Reflection;
using WelmeLio.Windows.COMWrapper.Shared;

namespace WelmeLio.Windows.COMWrapper.Excel
{
    public class ExcelWorkSheet : ComObject
    {

        public ExcelWorkSheet(object com) : base(com)
        {
        }

        private Common.Worksheet _ws => (Common.Worksheet)CObject;

        public string Name
        {
            get
            {
                return Binder.Name;
            }

            set
            {
                Binder.Name = value;
            }
        }

        public ExcelRange Columns
        {
            get { return Wrap<ExcelRange>(Binder.Columns); }
        }

        public ExcelRange Rows
        {
            get { return Wrap<ExcelRange>(Binder.Rows); }
        }

        public ExcelRange Cells
        {
            get { return Wrap<ExcelRange>(Binder.Cells); }
        }

        public ExcelPageSetup PageSetup {
        
            get { return Wrap<ExcelPageSetup>(Binder.PageSetup); }
        }

        public ExcelRange Range(int r1, int c1, int r2, int c2)
        {
            // Both corner cells use Excel's 1-based row and column indices, so Range(1, 1, 3, 2)
            // covers A1:B3.
            return Wrap<ExcelRange>(Binder.Range(Binder.Cells[r1, c1], Binder.Cells[r2, c2]));

        }

        public void Activate()
        {
            Binder.Activate();
        }

        public void Delete()
        {
            // Only the Excel sheet is deleted; this wrapper is not cleared here.
            Binder.Delete();
        }
    }
}
