/*
 * Immutable message holding one text string, set at construction and read back through Message.
 */
namespace WelmeLio.ApplicationCore.WPF.Messages
{
	public class MsgShowBarMessage
	{
		#region Data

		private readonly string _message;

		#endregion

		#region Constructors

		public MsgShowBarMessage(string message)
		{
			_message = message;
		}

		#endregion

		#region Public properties

		public string Message
		{
			get
			{
				return _message;
			}
		}

		#endregion
	}
}
