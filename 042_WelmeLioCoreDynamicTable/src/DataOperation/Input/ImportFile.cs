using System.Collections.Generic;

using WelmeLio.Core.DynamicTable.Interfaces;
using WelmeLio.Core.DynamicTable.ReportSource;

namespace WelmeLio.Core.DynamicTable.DataOperation.Input
{
	/// <summary>
	/// Defines the structure of a file to laod
	/// </summary>
	public class ImportFile : ImportData
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="ImportFile"/> class.
		/// </summary>
		/// <param name="dsSource">The reader of the file.</param>
		public ImportFile(CSVReader dsSource)
			: base(dsSource)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="ImportFile"/> class.
		/// </summary>
		/// <param name="dsSource">The reader of the file.</param>
		/// <param name="enumMappings">The enum mappings.</param>
		public ImportFile(CSVReader dsSource, IEnumerable<int> enumMappings)
			: base(dsSource, enumMappings)
		{
		}

		/// <summary>
		/// Gets the CSV source.
		/// </summary>
		/// <value>The CSV source.</value>
		protected CSVReader CSVSource
		{
			// Returns null if the source is not a CSVReader; the constructors only accept that
			// type.
			get { return Source as CSVReader; }
		}

		/// <summary>
		/// Gets the source schema.
		/// </summary>
		public override ColumnCollection GetSourceSchema(Column colNewTemplate)
		{
			ColumnCollection colSource;
			ColumnCollection colPlan;

			// Now this check just makes sure the we add everything we need to accepting this file
			colSource = Source.FetchHeader(colNewTemplate);

			// The loaded plan overrides the matching header columns, so a stored column setup wins
			// over the default template.
			colPlan = ColumnCollection.LoadColumns(CSVSource.SourceName);
			colSource.UpdateExistingFrom(colPlan);

			return colSource;
		}
	}
}
