using System.IO;
using WelmeLio.ApplicationCore.Boot.Interfaces;
using WelmeLio.ApplicationCore.Boot.Product.Exceptions;
using WelmeLio.ApplicationCore.Boot.Product.Licensing.Constants;
using WelmeLio.ApplicationCore.Boot.Services;
using WelmeLio.Core.Architecture.ZoneManager;
using Xunit;

namespace AppCore.Tests
{
    /// <summary>
    /// The product service of a console program, as in DataStream.Command.
    /// </summary>
    public class TestProductService : AppProductService
    {
        public override StartupType StartupMode => StartupType.MultiInstance;
        public override string ProductCode => "APPCORE-TEST";
        public override string LicenseRolesRequired => "PRO_FULL,LITE";
        public override string GetAboutText() => string.Empty;
    }

    public class ConsoleStartTests
    {
        [Fact]
        public void ConsoleStartRegistersServicesAndRunsWithoutFullLicence()
        {
            var services = ZoneApplication.Current.Services;
            services.RegisterService<IAppProductService, TestProductService>(false);
            services.RegisterService<IAppFacilitiesService, AppFacilitiesService>(false);
            services.RegisterService<IAppEnvironmentService, AppEnvironmentLocalService>(false);
            services.RegisterService<IAppLicenseService, AppLicenseService>(false);
            services.RegisterService<IAppOnlineService, AppOnlineService>(false);
            try
            {
                var environment = services.Locate<IAppEnvironmentService>();
                Assert.False(string.IsNullOrEmpty(environment.ExeName));
                Assert.True(Directory.Exists(environment.MakeUserSubDirectory("Cleaners")));
                Assert.True(Directory.Exists(environment.TempDataPath));

                var license = services.Locate<IAppLicenseService>();
                Assert.Throws<LicenseException>(() => license.Licenses.AddCertificate("not a licence"));
                Assert.NotEqual(ApplicationMode.Full, license.ApplicationMode);
                Assert.False(license.IsFullFunctionality());
            }
            finally
            {
                services.Remove<IAppProductService>();
                services.Remove<IAppFacilitiesService>();
                services.Remove<IAppEnvironmentService>();
                services.Remove<IAppLicenseService>();
                services.Remove<IAppOnlineService>();
            }
        }
    }
}
