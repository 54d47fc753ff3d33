/*
 * Turns a bool into Visible, or for false into Collapsed or Hidden according to the Collapse flag,
 * and maps Visible back to true.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace WelmeLio.Core.WPFGUI.Enhancements.Converter.Visual
{
	public class BoolToVisibleConverter : IValueConverter
	{
		public bool Collapse { get; set; } = false;

		public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			if ((bool)value)
			{
				return Visibility.Visible;
			}
			else
			{
				return Collapse ? Visibility.Collapsed : Visibility.Hidden;
			}
		}

		public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			// Hidden and Collapsed both convert back to false, so the way back does not record
			// which of the two was shown.
			if ((Visibility)value == Visibility.Visible)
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
