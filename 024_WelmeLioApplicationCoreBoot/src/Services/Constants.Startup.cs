namespace WelmeLio.ApplicationCore.Boot.Services
{
	public enum StartupType
	{
		MultiInstance,
		SingleInstance
	}
}
