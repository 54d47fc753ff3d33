/*
 * Wraps a font COM object and exposes its name, size and bold flag as properties that read and
 * write straight through Binder.
 */
using WelmeLio.Windows.COMWrapper.Excel.Common;
using WelmeLio.Windows.COMWrapper.Shared;
namespace WelmeLio.Windows.COMWrapper.Excel
{
    public class ExcelFont : ComObject
    {
        /// <summary>
        /// Passes the raw COM object to the ComObject base constructor.
        /// </summary>
        public ExcelFont(object com) : base(com) { }

        private Font _f => (Font)CObject;

        public string Name { get => Binder.Name; set => Binder.Name = value; }
        public double Size { get => Binder.Size; set => Binder.Size = value; }
        public bool Bold { get => Binder.Bold; set => Binder.Bold = value; }
    }
}
