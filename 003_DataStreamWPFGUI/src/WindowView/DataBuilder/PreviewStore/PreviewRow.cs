/*
 * The row type of the preview table. It forwards the new, copy and binary-read construction paths
 * to the DataRow base; the copy path passes false.
 */
using System.IO;
using WelmeLio.Core.TextTable.Storage.DataStore.Interface;
using WelmeLio.Core.TextTable.Storage.DataStore.Storage;
using WelmeLio.Core.TextTable.Storage.Shared.Interface;
using WelmeLio.Core.TextTable.Storage.Shared.Storage;

namespace DataStream.WPFGUI.WindowView.DataBuilder.PreviewStore;

public class PreviewRow : DataRow<DataColumn>
{
	public PreviewRow(IDataStore dataStore)
		: base(dataStore)
	{
	}

	public PreviewRow(IDataStore dataStore, IRowEx row)
		: base(dataStore, row, false)
	{
	}

	public PreviewRow(IDataStore dataStore, BinaryReader binaryReader)
		: base(dataStore, binaryReader)
	{
	}
}
