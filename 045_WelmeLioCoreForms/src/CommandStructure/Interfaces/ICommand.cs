namespace WelmeLio.Core.Forms.CommandStructure.Interfaces
{
	/// <summary>
	/// the interface the command structure expects when it needs to invoke a method call
	/// </summary>
	public interface ICommand
	{
		/// <summary>
		/// Called by the event sender to execute the command
		/// </summary>
		/// <param name="target">The requesting target</param>
		/// <param name="aobjParams">Optional parameters</param>
		bool Execute(ITarget target, object[] aobjParams);
	}

	/// <summary>
	/// Command Interface that provides the undo action.
	/// </summary>
	public interface ICommandUndo : ICommand
	{
		/// <summary>
		/// Called by the event sender to undo the command
		/// </summary>
		void Undo();

		/// <summary>
		/// Called by the event sender to redo the command
		/// </summary>
		void Redo();
	}
}
