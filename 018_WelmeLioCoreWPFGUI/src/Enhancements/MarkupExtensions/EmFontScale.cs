/*
 * Supplies the value returned by FontInfoHelper.FontScale() at the moment XAML evaluates it; later
 * changes do not reach the target.
 */
using System;
using System.Windows.Markup;
using WelmeLio.Core.WPFGUI.FontManagment.Helper;

namespace WelmeLio.Core.WPFGUI.Enhancements.MarkupExtensions
{
	[MarkupExtensionReturnType(typeof(double))]
	public class EmFontScale : MarkupExtension
	{
		public EmFontScale()
		{
		}

		public override object ProvideValue(IServiceProvider serviceProvider)
		{
			return FontInfoHelper.FontScale();
		}
	}
}
