namespace WelmeLio.ApplicationCore.Boot.Services
{
	public enum StartupType
	{
		MultiInstance,
		SingleInstance,
		// Names the product services use: the first two are the same modes as above.
		Multiple = MultiInstance,
		ForceOneInstance = SingleInstance,
		AppExe,
		Local,
		SemiUser,
		SignInRequired
	}
}
