/*
 * Product service built from the command line for the helper. The product code comes from the
 * arguments, the startup mode is SemiUser, portable use is off, licence roles are fixed, and proxy
 * settings are read from command-line options.
 */
using WelmeLio.ApplicationCore.Boot.Interfaces;
using WelmeLio.ApplicationCore.Boot.Local;
using WelmeLio.ApplicationCore.Boot.Services;

namespace WelmeLio.ApplicationCore.UpdateDownload.Services
{
	public class AppProductServiceDynamic : IAppProductService
	{
		private readonly string _productCode;
		private readonly CommandLineParsed _cmdLine;

		public AppProductServiceDynamic(string productCode, CommandLineParsed cmdLine)
		{
			_productCode = productCode;
			_cmdLine = cmdLine;
		}

		public StartupType StartupMode { get { return StartupType.SemiUser; } }


		public virtual bool AllowPortable
		{
			get
			{
				return false;
			}
		}

		public string ProductCode
		{
			get { return _productCode; }
		}

		/// <summary>
		/// No alternative, parent or sibling codes are given; these properties return null rather
		/// than empty arrays.
		/// </summary>
		public virtual string[] AlternativeProductCodes
		{
			get { return null; }
		}

		public string LicenseRolesRequired
		{
			get { return "PRO_FULL,LITE"; }
		}
		public virtual string ParentProductCode
		{
			get { return null; }
		}

		public virtual string[] SiblingProductCodes
		{
			get { return null; }
		}
		public string GetAboutText()
		{
			return string.Empty;
		}

		public WelmeLio.Core.WEB.ProxyManager.Model.ProxyConfig LoadProxySettings()
		{
			if (_cmdLine.HasOption("proxy"))
			{
				// With a proxy option, the host comes from its value and the port from the port
				// option, with 8080 passed as the fallback; otherwise ProxyConfig.Empty is
				// returned.
				return new Core.WEB.ProxyManager.Model.ProxyConfig(_cmdLine.GetOptionValue("proxy"), _cmdLine.GetOptionValue("port", 8080), true);
			}
			return Core.WEB.ProxyManager.Model.ProxyConfig.Empty;
		}
	}
}
