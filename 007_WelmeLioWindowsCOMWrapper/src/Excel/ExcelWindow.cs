/*
 * Wraps an Excel window COM object and exposes its freeze-panes flag, reading and writing it
 * straight through the base class's Binder.
 */
using WelmeLio.Windows.COMWrapper.Shared;

namespace WelmeLio.Windows.COMWrapper.Excel
{
    public class ExcelWindow : ComObject
    {
        public ExcelWindow(object com) : base(com) { }

        private Common.Window _w => (Common.Window)CObject;

        public bool FreezePanes { get => Binder.FreezePanes; set => Binder.FreezePanes = value; }
    }
}
