/*
 * Base for interactive messages: Success starts null, meaning no outcome yet, until a receiver
 * sets it true or false.
 */
namespace WelmeLio.ApplicationCore.WPF.Messages
{
	public abstract class MsgInteractive : Core.Architecture.Interface.IParameter
	{
		#region Constructors

		public MsgInteractive()
		{
			Success = null;
		}

		#endregion

		#region Public properties

		public bool? Success { get; set; }

		#endregion
	}
}
