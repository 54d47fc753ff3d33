/*
 * Wraps an Excel workbook COM object, forwarding save and close calls through the base class's
 * Binder and returning its worksheets as a wrapped collection.
 */
using System;
using WelmeLio.Windows.COMWrapper.Shared;

namespace WelmeLio.Windows.COMWrapper.Excel
{
    public class ExcelWorkbook : ComObject
    {
        public ExcelWorkbook(object com) : base(com) { }

        private Common.Workbook _wb => (Common.Workbook)CObject;

        public ExcelWorksheetCollection Worksheets => Wrap<ExcelWorksheetCollection>(Binder.Worksheets);

        public void Save() => Binder.Save();
        public void SaveAs(string path) => Binder.SaveAs(path);
        /// <summary>
        /// Type.Missing fills the two later optional COM parameters so they count as omitted;
        /// without an argument, save is false.
        /// </summary>
        public void Close(bool save = false) => Binder.Close(save, Type.Missing, Type.Missing);
    }
}
