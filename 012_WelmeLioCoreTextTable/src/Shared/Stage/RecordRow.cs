/*
 * Row type whose columns are DataColumn; each constructor passes straight to DataRow, building an
 * empty row, a row from another IDataRow, or a row read from binary data.
 */
using System.IO;

using WelmeLio.Core.TextTable.Shared.Data;
using WelmeLio.Core.TextTable.Storage.DataStore.Interface;
using WelmeLio.Core.TextTable.Storage.DataStore.Storage;

namespace WelmeLio.Core.TextTable.Shared.Stage
	{
	public class RecordRow : DataRow<DataColumn>
		{
		public RecordRow() : base()
			{
			}
		public RecordRow(IDataRow row) : base(row, false)
			{
			}
		public RecordRow(BinaryReader binaryReader) : base(binaryReader)
			{
			}
		}
	}
