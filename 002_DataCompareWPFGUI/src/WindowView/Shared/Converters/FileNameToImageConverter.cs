/*
 * Picks a DrawingImage resource for a file name, for one-way binding. "#HOME" gets the home icon,
 * and ".gz" or ".gzip" files get their own icon. Every other name, including null or empty, gets
 * the default spreadsheet icon.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;

namespace DataCompare.WPFGUI.WindowView.Shared.Converters
{
	[ValueConversion(typeof(string), typeof(ImageSource))]
	public class FileNameToImageConverter : IValueConverter
	{
		/// <summary>
		/// Lookups ignore case, so "data.csv.GZ" yields ".GZ", which matches the ".gz" entry.
		/// </summary>
		private static readonly Dictionary<string, string> _imageNames =
			new Dictionary<string, string>(StringComparer.InvariantCultureIgnoreCase) {
				{ ".gz", "document-type-spreadsheet_2-small" },
				{ ".gzip", "document-type-spreadsheet_2-small" }
			};

		public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			string strResource = GetImageName(value as string);
			// WPF's FindResource throws when the key is missing, and the "as" cast returns null if
			// the resource is not a DrawingImage.
			return Application.Current.FindResource(strResource) as System.Windows.Media.DrawingImage;
		}

		public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			throw new NotSupportedException();
		}

		public static string GetImageName(string fileName)
		{
			var strResource = "document-type-spreadsheet-small";

			if (string.IsNullOrEmpty(fileName) == false) {
				// Exact, case-sensitive match on the whole string.
				if (fileName == "#HOME")
					strResource = "home-small";
				else {
					// Path.GetExtension returns an empty string for a name with no extension; that
					// is not in the table, so the default icon stays.
					string strExtension = Path.GetExtension(fileName);
					if (_imageNames.TryGetValue(strExtension, out var strImage))
						strResource = strImage;
				}
			}

			return strResource;
		}
	}
}
