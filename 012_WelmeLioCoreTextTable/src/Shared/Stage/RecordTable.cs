/*
 * Table of RecordRow rows over DataColumn columns. Every constructor hands the DataStore base a
 * new StageFactory. The base then builds columns and rows through that factory when it reads
 * binary data or copies rows, so they come out as DataColumn and RecordRow objects.
 */
using System.IO;
using WelmeLio.Core.TextTable.Shared.Data;
using WelmeLio.Core.TextTable.Storage.DataStore.Interface;
using WelmeLio.Core.TextTable.Storage.DataStore.Storage;


namespace WelmeLio.Core.TextTable.Shared.Stage
	{
	public class RecordTable : DataStore<DataColumn, RecordRow>
		{
		public RecordTable() : base(new StageFactory())
			{
			}

		public RecordTable(int intColumnCount) : base(intColumnCount, new StageFactory())
			{
			}

		public RecordTable(DataColumnCollection<DataColumn> ccCopy) : base(ccCopy, new StageFactory())
			{
			}

		/// <summary>
		/// Factory given to the base store. Each method builds the concrete DataColumn or RecordRow
		/// for the matching column or row request.
		/// </summary>
		private class StageFactory : IDataEntityFactory
			{
			public IDataColumn CreateColumn(BinaryReader binaryReader)
				{
				return new DataColumn(binaryReader);
				}


			public IDataRow CreateRow()
				{
				return new RecordRow();
				}

			public IDataRow CreateRow(IDataRow rowCopy)
				{
				return new RecordRow(rowCopy);
				}

			public IDataRow CreateRow(BinaryReader binaryReader)
				{
				return new RecordRow(binaryReader);
				}
			}
		}
	}
