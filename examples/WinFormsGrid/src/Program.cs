using System;
using System.IO;
using System.Windows.Forms;
using WelmeLio.ApplicationCore.Boot.Interfaces;
using WelmeLio.ApplicationCore.Boot.Services;
using WelmeLio.ApplicationCore.Forms;
using WelmeLio.ApplicationCore.Forms.ErrorHandlers;
using WelmeLio.Core.Architecture.ZoneManager;
using WelmeLio.Core.DynamicTable.DataOperation.Macro;

namespace WinFormsGrid
{
    /// <summary>
    /// The product service, set as DataCompare and DataStream set theirs: without a PRO_FULL or LITE
    /// licence the licence check of 025 stops the program.
    /// </summary>
    public class AppProductGridService : AppProductService
    {
        public const string ROLES = "PRO_FULL,LITE";

        public override StartupType StartupMode => StartupType.Multiple;
        public override string ProductCode => "DATA-GRID";
        public override string LicenseRolesRequired => ROLES;
        public override string GetAboutText() => string.Empty;
    }

    /// <summary>
    /// Starts through 025's ExecutionContextForm: the grid form of a CSV file (the first argument,
    /// else data/sample.csv beside the program) is the main window kept by FormManger.
    /// </summary>
    public class GridProgram : ExecutionContextForm
    {
        private GridProgram() : base(AppProductGridService.ROLES)
        {
        }

        [STAThread]
        static void Main(string[] a) => Embedded_Main(a);

        protected override void ApplicationInitialise()
        {
            var services = ZoneApplication.Current.Services;
            services.RegisterService<IAppProductService, AppProductGridService>(false);
            services.RegisterService<IAppFacilitiesService, AppFacilitiesService>(false);
            services.RegisterService<IAppEnvironmentService, AppEnvironmentLocalService>(false);
            services.RegisterService<IAppLicenseService, AppLicenseService>(false);
            ErrorHandlers.Add(new ErrorDialog());
        }

        protected override Form CreateMainForm(string[] astrArguments)
        {
            string strFile = astrArguments.Length > 0
                ? astrArguments[0]
                : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data", "sample.csv");
            return new GridForm(TableExtensions.LoadCSVFile(strFile)) { Text = Path.GetFileName(strFile) + " - " + ProductName };
        }
    }
}
