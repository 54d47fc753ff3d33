using System;
using System.Windows.Forms;

namespace WelmeLio.Core.Forms.CommandStructure.Interfaces
{
	/// <summary>
	/// Targets are used by the command structure to process and execute Command Interfaces
	/// </summary>
	public interface ITarget
	{
		Control Control
		{
			get;
		}

		bool HasInternalUndo
		{
			get;
		}

		/// <summary>
		/// Takes and returns a command Type, not a flag. How the returned Type relates to
		/// tpyCommand is up to each implementation.
		/// </summary>
		Type HandlesCommand(Type tpyCommand);
	}
}

namespace WelmeLio.Core.Forms.CommandStructure
{
	/// <summary>
	/// Invoker delegate for ICommand encapsilation
	/// </summary>
	public delegate void InitializeCommandDelegate(Interfaces.ICommand cmdInit);
}
