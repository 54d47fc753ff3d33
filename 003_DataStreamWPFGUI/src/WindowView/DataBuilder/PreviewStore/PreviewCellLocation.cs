using WelmeLio.Core.TextTable.Storage.Shared.Storage;

namespace DataStream.WPFGUI.WindowView.DataBuilder.PreviewStore;

/// <summary>
/// Pairs a preview row with a column to point at one cell.
/// </summary>
public struct PreviewCellLocation
{
	public PreviewRow Row { get; set; }
	public DataColumn Column { get; set; }
}
