namespace WelmeLio.ApplicationCore.Boot.Messages
	{
	/// <summary>
	/// Sent when someone has changed the local license
	/// </summary>
	public class MsgLicenseChanged
		{
		public MsgLicenseChanged ()
			{

			}
		}
	}
