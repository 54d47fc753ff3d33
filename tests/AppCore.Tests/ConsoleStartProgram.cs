using System;
using System.IO;
using WelmeLio.ApplicationCore.Boot.Interfaces;
using WelmeLio.ApplicationCore.Boot.Services;
using WelmeLio.ApplicationCore.Console;
using WelmeLio.Core.Architecture.ZoneManager;

namespace AppCore.Tests
{
    /// <summary>
    /// The product service of a console program, as in DataStream.Command.
    /// </summary>
    public class TestProductService : AppProductService
    {
        public override StartupType StartupMode => StartupType.MultiInstance;
        public override string ProductCode => "DATA-CLNR";
        public override string LicenseRolesRequired => "PRO_FULL,LITE";
        public override string GetAboutText() => string.Empty;
    }

    /// <summary>
    /// A console program started through ExecutionContextConsole, registering the services as
    /// HTMLCleaner.Command and DataStream.Command do; it prints what it located.
    /// </summary>
    public class ConsoleStartProgram : ExecutionContextConsole
    {
        private ConsoleStartProgram() : base("PRO_FULL,LITE")
        {
        }

        protected override void ApplicationInitialise()
        {
            var services = ZoneApplication.Current.Services;
            services.RegisterService<IAppProductService, TestProductService>(false);
            services.RegisterService<IAppFacilitiesService, AppFacilitiesService>(false);
            services.RegisterService<IAppEnvironmentService, AppEnvironmentLocalService>(false);
            services.RegisterService<IAppLicenseService, AppLicenseService>(false);
            services.RegisterService<IAppOnlineService, AppOnlineService>(false);
        }

        protected override void Execute()
        {
            var environment = ZoneApplication.Current.Services.Locate<IAppEnvironmentService>();
            var license = ZoneApplication.Current.Services.Locate<IAppLicenseService>();

            System.Console.WriteLine("ExeName=" + environment.ExeName);
            System.Console.WriteLine("Cleaners=" + Directory.Exists(environment.MakeUserSubDirectory("Cleaners")));
            System.Console.WriteLine("Temp=" + Directory.Exists(environment.TempDataPath));
            System.Console.WriteLine("ContextPath=" + (AppDataPath == environment.AppDataPath));
            System.Console.WriteLine("Mode=" + license.ApplicationMode);
            System.Console.WriteLine("FullLicence=" + license.IsFullFunctionality());
            System.Console.WriteLine("LicenceCheckNeeded=" + LicenseCheckNeeded());
            System.Console.WriteLine("AnyLicence=" + license.HasAnyLicense());
            System.Console.WriteLine("LicencePath=" + Path.Combine(environment.AppDataPath, "License"));
        }

        public static void Main(string[] args)
        {
            Embedded_Main(args);
        }
    }
}
