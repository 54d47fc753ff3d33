/*
 * Starts an Excel instance from its COM ProgID and exposes a few of its settings and members,
 * forwarding each to the base class's Binder and wrapping returned windows and workbooks with
 * Wrap.
 */
using System;
using Microsoft.CSharp.RuntimeBinder;
using WelmeLio.Windows.COMWrapper.Excel.Common;
using WelmeLio.Windows.COMWrapper.Shared;
using WelmeLio.Windows.COMWrapper.Excel.Constant;

namespace WelmeLio.Windows.COMWrapper.Excel
{
	public class ExcelApplication : ComObject
	{
		// Constructors
		public ExcelApplication() : base(Activator.CreateInstance(Type.GetTypeFromProgID("Excel.Application"))) { }

		// Internal helper
		private Application App => (Application)CObject;

		// Properties
		public bool Visible { get => Binder.Visible; set => Binder.Visible = value; }
		public bool ScreenUpdating { get => Binder.ScreenUpdating; set => Binder.ScreenUpdating = value; }
		public bool DisplayAlerts { get => Binder.DisplayAlerts; set => Binder.DisplayAlerts = value; }
		public ExcelWindow ActiveWindow => Wrap<ExcelWindow>(Binder.ActiveWindow);
		public ExcelWorkbookCollection Workbooks => Wrap<ExcelWorkbookCollection>(Binder.Workbooks);

        // Methods
        public double CentimetersToPoints(double cm) => Binder.CentimetersToPoints(cm);
		/// <summary>
		/// The caller picks T, and a T that does not fit the returned value fails at run time.
		/// </summary>
		public T International<T>(XlApplicationInternational value) => (T)Binder.International(value);
		public void Quit() => Binder.Quit();
	}
}
