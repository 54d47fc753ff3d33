/*
 * A data store for previews. A private factory makes every column a DataColumn and every row a
 * PreviewRow. The table also owns a change monitor, which TargetPreview reads to count changes per
 * cell and which the side panel model reads to match rules.
 */
using System.IO;
using DataApp.Shared.Engine.DataClean.Monitor;
using WelmeLio.Core.TextTable.Storage.DataStore.Interface;
using WelmeLio.Core.TextTable.Storage.DataStore.Storage;
using WelmeLio.Core.TextTable.Storage.Shared.Interface;
using WelmeLio.Core.TextTable.Storage.Shared.Storage;

namespace DataStream.WPFGUI.WindowView.DataBuilder.PreviewStore;

public class PreviewTable : DataStore<DataColumn, PreviewRow>
{
	/// <summary>
	/// Created with the table and never replaced, so every reader of Monitor sees the same tracker.
	/// </summary>
	private readonly ChangeMonitorTrack _changeMonitor = new();

	public PreviewTable()
		: base(new StageFactory())
	{	
	}

	public PreviewTable(int intColumnCount)
		: base(intColumnCount, new StageFactory())
	{
	}

	public PreviewTable(DataColumnCollection<DataColumn> ccCopy)
		: base(ccCopy, new StageFactory())
	{	
	}

	public ChangeMonitorTrack Monitor => _changeMonitor;

	#region class StageFactory
	/// <summary>
	/// Maps each creation path (new, copy from an existing entity, read from binary) to DataColumn
	/// or PreviewRow; the copy paths pass false to their constructors.
	/// </summary>
	private class StageFactory : IDataEntityFactory
	{
		public IDataColumn CreateColumn(IDataColumnCollection columnsOwner) => new DataColumn(columnsOwner);
		public IDataColumn CreateColumn(IDataColumnCollection columnsOwner, IColumnEx column) => new DataColumn(columnsOwner, column, false);
		public IDataColumn CreateColumn(IDataColumnCollection columnsOwner, BinaryReader binaryReader) => new DataColumn(columnsOwner, binaryReader);

		public IDataRow CreateRow(IDataStore dataStore) => new PreviewRow(dataStore);
		public IDataRow CreateRow(IDataStore dataStore, IRowEx rowCopy) => new PreviewRow(dataStore, rowCopy);
		public IDataRow CreateRow(IDataStore dataStore, BinaryReader binaryReader) => new PreviewRow(dataStore, binaryReader);
	}
	#endregion class StageFactory.
}
