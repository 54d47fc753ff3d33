/*
 * Immutable message that carries a version string, fixed at construction and only read afterwards
 * through Version.
 */
namespace WelmeLio.ApplicationCore.WPF.Messages
{
	public class MsgNewVersion : Core.Architecture.Interface.IParameter
	{
		#region Data

		private readonly string _strVersion;

		#endregion

		#region Constructors

		public MsgNewVersion(string strVersion)
		{
			_strVersion = strVersion;
		}

		#endregion

		#region Public Properties

		public string Version
		{
			get
			{
				return _strVersion;
			}
		}

		#endregion
	}
}
