namespace DataStream.WPFGUI.EditorJobGroup.Converters
{
	using System.Windows;
	using System.Windows.Data;
	using System.Windows.Media;

	using WelmeLio.Core.MVVM.Mapper;
	using DataStream.WPFGUI.WindowView.Main.Interface;
	using DataStream.WPFGUI.WindowView.Main.Page.Start;
	using DataStream.WPFGUI.WindowView.Main.Page.EditJob;
	using DataStream.WPFGUI.WindowView.Main.Page.EditCleaner;
	using DataStream.WPFGUI.WindowView.Main.Page.Document;

	/// <summary>
	/// Convert the panel to an image for tab.
	/// </summary>
	[ValueConversion(typeof(IStreamPage), typeof(ImageSource))]
	public class PanelToImageConverter : IValueConverter
	{
		/// <summary>
		/// Stores mapper from type to key.
		/// </summary>
		private static readonly TypeToValueMapper<string> s_typeToImage;

		/// <summary>
		/// The static constructor.
		/// </summary>
		static PanelToImageConverter()
		{
			// Built once for all instances, since the mapping never changes after start-up.
			s_typeToImage = new TypeToValueMapper<string>();
			s_typeToImage.Add<PageStartModel>("home-small");
			s_typeToImage.Add<PageEditorJobModel>("black-list-filled-small");
			s_typeToImage.Add<PageEditorCleanerModel>("cleaner-small");
			s_typeToImage.Add<PageDocumentModel>("document-type-spreadsheet-small");
		}

		/// <summary>
		/// Converts a value.
		/// </summary>
		/// <param name="value">The value produced by the binding source.</param>
		/// <param name="targetType">The type of the binding target property.</param>
		/// <param name="parameter">The converter parameter to use.</param>
		/// <param name="culture">The culture to use in the converter.</param>
		/// <returns>
		/// A converted value. If the method returns null, the valid null value is used.
		/// </returns>
		public object Convert(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			IStreamPage panel = value as IStreamPage;
			ImageSource imageSource = null;
			string mapper = string.Empty;

			if (panel != null)
			{
				PageEditorCleanerModel cleaner = panel as PageEditorCleanerModel;

				// Any page type not registered falls back to the home icon, so a known page always
				// gets an image.
				mapper = s_typeToImage.Resolve(panel, "home-small");

				// image for an embedded cleaner
				if (cleaner is not null)
				{
					// An embedded cleaner is shown with the link icon, overriding the plain
					// cleaner icon chosen above.
					if (cleaner.IsEmbedded() == true)
					{
						mapper = "cleaner-link-small";
					}
				}
			}		

			// mapper
			if(string.IsNullOrEmpty(mapper) == false)
			{
				// FindResource throws if the key is missing, so each key here must be defined in
				// application resources.
				imageSource = (ImageSource)Application.Current.FindResource(mapper);
			}

			return imageSource;

		}

		/// <summary>
		/// Converts a value.
		/// </summary>
		/// <param name="value">The value that is produced by the binding target.</param>
		/// <param name="targetType">The type to convert to.</param>
		/// <param name="parameter">The converter parameter to use.</param>
		/// <param name="culture">The culture to use in the converter.</param>
		/// <returns>
		/// A converted value. If the method returns null, the valid null value is used.
		/// </returns>
		/// <exception cref="System.NotSupportedException"></exception>
		public object ConvertBack(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			// Page icons are display only and cannot be turned back into a page.
			throw new System.NotSupportedException();
		}
	}
}
