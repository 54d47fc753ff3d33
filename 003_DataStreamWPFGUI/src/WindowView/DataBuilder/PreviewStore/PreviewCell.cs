namespace DataStream.WPFGUI.WindowView.DataBuilder.PreviewStore;

/// <summary>
/// A preview cell's value and how many changes touched it.
/// </summary>
public class PreviewCell
{
	public string Value { get; set; }
	public int ChangeCount { get; set; }
	public bool HasChanged => this.ChangeCount > 0;
}
