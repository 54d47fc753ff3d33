namespace WelmeLio.ApplicationCore.WPF.Messages
{
	public abstract class MsgInteractive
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
