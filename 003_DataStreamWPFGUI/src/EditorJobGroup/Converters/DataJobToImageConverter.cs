namespace DataStream.WPFGUI.EditorJobGroup.Converters
{
	using System.Collections.Generic;
	using System.Windows;
	using System.Windows.Data;
	using System.Windows.Media;

	using DataStream.Engine.Job.Interface;
	using DataStream.Engine.Job.Rules;
	using DataStream.Engine.Job.Rules.SourceContainer.Containers;
	using DataStream.Engine.Job.Rules.SourceProfile.Profiles;
	using DataStream.Engine.Job.CleanerManagement;
	using DataStream.Engine.Job.Rules.OutputContainer.Containers;
	using DataStream.Engine.Job.Rules.OutputShaper.Shapers;
	using DataStream.Engine.Job.Rules.OutputFormat.Formatters;
	using DataStream.Engine.Job.Rules.OutputLogger.Loggers;

	/// <summary>
	/// Convert the job rule to an image.
	/// </summary>
	[ValueConversion(typeof(JobRule_Base), typeof(ImageSource))]
	public class DataJobToImageConverter : IValueConverter
	{
		/// <summary>
		/// Stores mapper from rule to resource key.
		/// </summary>
		private Dictionary<System.Type, string> _dictMappers;

		/// <summary>
		/// Gets the mapper from rule to resource key.
		/// </summary>
		private Dictionary<System.Type, string> Mappers
		{
			get
			{
				// The table is built on first use rather than in the constructor, so a converter
				// declared in XAML costs nothing until a rule is drawn; it is not locked, so only
				// the UI thread should read it.
				if (this._dictMappers == null)
				{
					this._dictMappers = new Dictionary<System.Type, string>();
					// Keys are exact runtime types, so a subclass of any listed rule gets no icon
					// unless it is added here as well.
					this._dictMappers[typeof(RuleSource_Directory)] = "folder-filled-arrow-right-filled-small";
					this._dictMappers[typeof(RuleSource_AzureBlob)] = "cloud-server-filled-arrow-right-filled-small";
					this._dictMappers[typeof(RuleSource_SQLServer)] = "database-server-filled-arrow-right-filled-small";
					this._dictMappers[typeof(RuleSource_HTTPRequest)] = "project-web-arrow-right-filled-small";

					// The same document icon is used for a profile and for its matching format;
					// the arrow direction (right for reading in, left for writing out) is what
					// tells them apart.
					this._dictMappers[typeof(RuleProfile_CSV)] = "document-format-csv-arrow-right-filled-small";
					this._dictMappers[typeof(RuleProfile_Token)] = "document-type-help-arrow-right-filled-small";
					this._dictMappers[typeof(RuleProfile_XML)] = "document-type-code-1-arrow-right-filled-small";
					this._dictMappers[typeof(RuleProfile_JSON)] = "document-type-code-2-arrow-right-filled-small";
					this._dictMappers[typeof(RuleProfile_SQLTable)] = "table-add-database-filled-arrow-right-filled-small";
					this._dictMappers[typeof(RuleProfile_HTMLTable)] = "document-type-html-arrow-right-filled-small";

					// Cleaner references sit between sources and outputs and carry no arrow, since
					// they neither read nor write data.
					this._dictMappers[typeof(CleanerReferenceExternal)] = "cleaner-link-small";
					this._dictMappers[typeof(CleanerReferenceEmbedded)] = "cleaner-attach-small";

					//output

					this._dictMappers[typeof(RuleOutput_Directory)] = "folder-filled-arrow-left-filled-small";
					this._dictMappers[typeof(RuleOutput_AzureBlob)] = "cloud-server-filled-arrow-left-filled-small";
					this._dictMappers[typeof(RuleOutput_SQLServer)] = "database-server-filled-arrow-left-filled-small";

					this._dictMappers[typeof(RuleShaper_RowCount)] = "table-row-number-1-small";
					this._dictMappers[typeof(RuleShaper_RowRatio)] = "table-row-percent-small";
					this._dictMappers[typeof(RuleShaper_RowFilter)] = "table-row-documents-small";
					this._dictMappers[typeof(RuleShaper_ColumnValue)] = "table-row-data-storage-small";

					this._dictMappers[typeof(RuleFormat_CSV)] = "document-format-csv-arrow-left-filled-small";
					this._dictMappers[typeof(RuleFormat_Token)] = "document-type-help-arrow-left-filled-small";
					this._dictMappers[typeof(RuleFormat_HTML)] = "document-type-html-arrow-left-filled-small";
					this._dictMappers[typeof(RuleFormat_XML)] = "document-type-code-1-arrow-left-filled-small";
					this._dictMappers[typeof(RuleFormat_JSON)] = "document-type-code-2-arrow-left-filled-small";
					this._dictMappers[typeof(RuleFormat_TextTemplate)] = "document-spreadsheet-template-arrow-left-filled-small";

					this._dictMappers[typeof(RuleFormat_SQLTable)] = "table-add-database-filled-arrow-left-filled-small";
					this._dictMappers[typeof(RuleFormat_SQLiteDb)] = "table-add-database-arrow-left-filled-small";

					this._dictMappers[typeof(RuleLogger_File)] = "file-library-arrow-left-filled-small";
				}
				return this._dictMappers;
			}
		}

		#region IValueConverter Members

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
			ImageSource imageSource = null;
			string mapper = string.Empty;
			// Anything that is not a rule, including null, leaves the key empty and yields no
			// image rather than an error.
			if (value is IJobRule)
			{
				System.Type valueType = value.GetType();
				// An unmapped rule type leaves the key null, which the empty check below treats
				// the same as a missing key.
				this.Mappers.TryGetValue(valueType, out mapper);
			}
			
			// mapper
			if(string.IsNullOrEmpty(mapper) == false)
			{
				// FindResource throws if the key is missing from application resources, so every
				// key in the table must exist there.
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
			// Images are display only; nothing is ever converted back into a rule.
			throw new System.NotSupportedException();
		}

		#endregion
	}
}
