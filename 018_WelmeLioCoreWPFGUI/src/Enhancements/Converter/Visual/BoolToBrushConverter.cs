/*
 * Maps a bool binding to one of two configurable brushes, and maps a brush back to a bool; a brush
 * that was never assigned yields null.
 */
using System;
using System.Globalization;
using System.Windows.Media;

namespace WelmeLio.Core.WPFGUI.Enhancements.Converter.Visual
{
	using Data = System.Windows.Data;

	public class BoolToBrushConverter : Data.IValueConverter
	{
		public Brush BrushTrue { get; set; }
		public Brush BrushFalse { get; set; }

		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			// A null or non-bool value throws here, because the cast is an unboxing.
			if ((bool)value)
			{
				return BrushTrue;
			}
			else
			{
				return BrushFalse;
			}
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			// Brush defines no == operator, so this compares references and only the exact
			// BrushTrue instance maps back to true.
			if ((Brush)value == BrushTrue)
			{
				return true;
			}
			else
			{
				return false;
			}
		}
	}
}
