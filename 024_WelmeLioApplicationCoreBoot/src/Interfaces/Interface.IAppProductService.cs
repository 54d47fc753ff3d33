/*
 * Declares what a product supplies at boot: startup mode, portability flag, product codes,
 * required license roles, about text and proxy settings.
 */
using WelmeLio.ApplicationCore.Boot.Services;
using WelmeLio.Core.Architecture.Interface;
using WelmeLio.Core.WEB.ProxyManager.Model;

namespace WelmeLio.ApplicationCore.Boot.Interfaces
{
	public interface IAppProductService : IService
	{
		StartupType StartupMode { get; }

		bool AllowPortable { get; }

		string ProductCode { get; }

		string[] AlternativeProductCodes { get; }

		string LicenseRolesRequired { get; }

		string GetAboutText();

		ProxyConfig LoadProxySettings();
	}
}
