/*
 * Write target that collects output rows into a PreviewTable. Open adds the destination schema to
 * the table's columns. WriteRow then builds a preview row for each record, and wraps non-null
 * values in PreviewCell objects carrying their change count from the table's monitor. Close does
 * nothing, so rows stay in the table after the run.
 */
using System;
using DataApp.Shared.Engine.DataClean.Monitor;
using DataApp.Shared.Engine.Exchange.Target.Interface;
using DataApp.Shared.Engine.Exchange.Target.TableConsumer;
using DataStream.WPFGUI.WindowView.DataBuilder.PreviewStore;
using WelmeLio.Core.Collections;
using WelmeLio.Core.Collections.Interfaces;
using WelmeLio.Core.TextTable.Storage.DataStore.Interface;
using WelmeLio.Core.TextTable.Storage.Shared.Interface;
using WelmeLio.Core.TextTable.Storage.Shared.Storage;
using WelmeLio.Core.Text.Serialisation.Collections.ValueBag;

namespace DataStream.WPFGUI.WindowView.DataBuilder.Target;

public class TargetPreview : TargetBase
{
	private readonly PreviewTable _previewTable;

	public TargetPreview(PreviewTable previewTable, NameValueBagObject valueBag) 
		: base(string.Empty, valueBag, null)
	{
		this._previewTable = previewTable;
	}

	public override void Open(DataColumnCollection<DataColumn> destSchema)
	{
		// Columns must exist before WriteRow runs, because each row is filled column by column
		// from this schema.
		this._previewTable.Columns.AddShadowCopy(destSchema);
	}

	/// <summary>
	/// A null value for a column leaves that column of the copied row as CreateRow produced it. The
	/// change count is looked up with the new row, not with the incoming record.
	/// </summary>
	public override void WriteRow(DataColumnCollection<DataColumn> destSchema, WelmeLio.Core.TextTable.Implementation.TableRecord.RecordRow dataRow)
	{
		// Create copy of the row
		IDataRow copyRow = this._previewTable.CreateRow(dataRow);

		// Move changed marked values across to destination row copy
		String valueSource;
		foreach (IDataColumn columnDestination in destSchema)
		{
			valueSource = dataRow[columnDestination];
			if (valueSource != null)
			{
				copyRow[columnDestination] = new PreviewCell(){ Value = valueSource, ChangeCount =  this._previewTable.Monitor.GetCellChangeCount(columnDestination, copyRow)};
			}
		}

		// Add to preview table
		this._previewTable.Rows.Add(copyRow as PreviewRow);
	}

	public override void Close(DataColumnCollection<DataColumn> destSchema, bool bSuccessful)
	{
		// Nothing to do
	}
}
