/*
 * Input and output for the preview action: a source, an optional target, and the cleaner rules, in
 * exchange for a table and any text the target returned.
 */
using DataApp.Shared.Engine.DataClean;
using DataApp.Shared.Engine.Exchange.Source.Interface;
using DataApp.Shared.Engine.Exchange.Target.Interface;

using DataStream.WPFGUI.WindowView.DataBuilder.PreviewStore;

using WelmeLio.Core.TextTable;


namespace DataStream.WPFGUI.Actions;

public class ProcessPreviewTableParams
{
	/// <summary>
	/// Opened once for each preview pass.
	/// </summary>
	public ISourceDescriptor Source { get; set; }
	// --
	public ITargetDescriptor Target { get; set; }
	// --
	public DataCleanRules[] DataCleaners { get; set; }
}

public class ProcessPreviewTableResult
{
	/// <summary>
	/// Always set, even when empty.
	/// </summary>
	public PreviewTable ResultTable { get; set; }
	// --
	public string ResultText { get; set; }
}
