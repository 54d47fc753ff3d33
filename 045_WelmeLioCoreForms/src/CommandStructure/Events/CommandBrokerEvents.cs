using System;
using WelmeLio.Core.Forms.CommandStructure.Interfaces;
using WelmeLio.Core.Forms.CommandStructure.PropertyCapture;


namespace WelmeLio.Core.Forms.CommandStructure.Events
{
	/// <summary>
	/// Command execution handler
	/// </summary>
	/// <param name="sender">Origniator</param>
	/// <param name="e">Command arguements</param>
	public delegate void CommandExecuteEventHandler(CommandBroker sender, CommandExecuteEventArgs e);

	/// <summary>
	/// Notifies the command broker of an undo event
	/// </summary>
	/// <param name="sender">Origniator</param>
	/// <param name="e">Command arguements</param>
	public delegate void CommandUndoEventHandler(CommandBroker sender, CommandUndoEventArgs e);

	/// <summary>
	/// Notify of a requested captured property
	/// </summary>
	/// <param name="sender">Original Sender</param>
	/// <param name="e">Attribute for the captured property</param>
	public delegate void PropertyCaptureEventHandler(PropertyMonitor sender, PropertyCaptureEventArgs e);
}
