/*
 * Describes a write target that sends output into a PreviewTable and not to a named location. Its
 * identity and location properties are empty strings. It reports no preview or group support. Its
 * container and profile always read as null, and their setters discard the value. CreateTarget
 * ignores the group name and log target and wraps the table in a TargetPreview.
 */
using System;
using DataApp.Shared.Engine.Exchange.LoggerDescriptor.Interface;
using DataApp.Shared.Engine.Exchange.Shaper.Interface;
using DataApp.Shared.Engine.Exchange.Target.Interface;
using DataStream.WPFGUI.WindowView.DataBuilder.PreviewStore;
using WelmeLio.Core.Collections.Interfaces;
using WelmeLio.Core.Text.Serialisation.Collections.ValueBag;

namespace DataStream.WPFGUI.WindowView.DataBuilder.Target;

public class PreviewTargetDescriptor : ITargetDescriptor
{
	private readonly PreviewTable _previewTable;

	public PreviewTargetDescriptor(PreviewTable previewTable)
	{
		this._previewTable = previewTable;
	}

	public String ID { get; } = String.Empty;
	/// <summary>
	/// Always reads Guid.Empty; assignments are discarded.
	/// </summary>
	public Guid? ContainerID { get => Guid.Empty; set { } }
	public string Name { get; } = string.Empty;
	public string Location { get; } = string.Empty;
	public string LocationName { get; } = string.Empty;
	public virtual bool SupportPreview { get; } = false;
	public virtual bool SupportGroups { get; } = false;
	public ITargetContainerDescriptor? Container { get => null; set { } }
	public ITargetInstanceDescriptor? Profile { get => null; set { } }
	public ITargetNamer? Shaper { get; }
	public ILoggerDescriptor? Logger { get; }

	/// <summary>
	/// Returns the group name unchanged.
	/// </summary>
	public string CleanGroupName(string groupName)
	{			
		return groupName;
	}

	public ITarget CreateTarget(string groupName, NameValueBagObject? valueBag, WelmeLio.Core.Architecture.Logging.Interface.ILogTarget? logTarget)
	{
		// The value bag is passed with the null-forgiving operator, so a null bag reaches
		// TargetPreview unchanged.
		return new TargetPreview(this._previewTable, valueBag!);
	}
}
