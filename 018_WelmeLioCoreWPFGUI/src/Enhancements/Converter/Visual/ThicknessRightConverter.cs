using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace WelmeLio.Core.WPFGUI.Enhancements.Converter.Visual
{
	/// <summary>
	/// Keeps only the right side of a Thickness; a double becomes a right-only Thickness.
	/// </summary>
	[ValueConversion(typeof(Thickness), typeof(Thickness))]
	public class ThicknessRightConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			if (value is Thickness thickness) return new Thickness(0, 0, thickness.Right, 0);
			if (value is double right) return new Thickness(0, 0, right, 0);
			return new Thickness();
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			throw new NotSupportedException();
		}
	}
}
