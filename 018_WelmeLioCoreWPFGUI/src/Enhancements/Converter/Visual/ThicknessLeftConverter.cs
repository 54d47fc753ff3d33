using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace WelmeLio.Core.WPFGUI.Enhancements.Converter.Visual
{
	/// <summary>
	/// Keeps only the left side of a Thickness; a double becomes a left-only Thickness.
	/// </summary>
	[ValueConversion(typeof(Thickness), typeof(Thickness))]
	public class ThicknessLeftConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			if (value is Thickness thickness) return new Thickness(thickness.Left, 0, 0, 0);
			if (value is double left) return new Thickness(left, 0, 0, 0);
			return new Thickness();
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			throw new NotSupportedException();
		}
	}
}
