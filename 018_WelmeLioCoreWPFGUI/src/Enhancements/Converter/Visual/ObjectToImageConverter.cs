using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;

namespace WelmeLio.Core.WPFGUI.Enhancements.Converter.Visual
{
	/// <summary>
	/// An ImageSource is passed through; a string names an image resource of the application.
	/// Anything else gives null.
	/// </summary>
	[ValueConversion(typeof(object), typeof(ImageSource))]
	public class ObjectToImageConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			if (value is ImageSource image) return image;
			if (value is string resourceName && !string.IsNullOrEmpty(resourceName))
				return Application.Current?.TryFindResource(resourceName) as ImageSource;
			return null;
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			throw new NotSupportedException();
		}
	}
}
