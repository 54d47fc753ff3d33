using System;
using System.Threading;
using System.Windows.Forms;

using WelmeLio.ApplicationCore.Boot.Interfaces;
using WelmeLio.ApplicationCore.Boot.Messages;
using WelmeLio.ApplicationCore.Boot.Product.Licensing.Constants;
using WelmeLio.ApplicationCore.Boot.Services;
using WelmeLio.ApplicationCore.Common;
using WelmeLio.ApplicationCore.Forms.Extensions;
using WelmeLio.ApplicationCore.Forms.Instance;
using WelmeLio.Core.Architecture.Settings;
using WelmeLio.Core.Architecture.ZoneManager;

namespace WelmeLio.ApplicationCore.Forms
{
    /// <summary>
    /// The WinForms counterpart of ExecutionContextConsole: one per process, it keeps the tracked
    /// windows in a FormManger (licence check when a window is shown, evaluation banner while the
    /// licence mode is not Full) and, for single instance products, hands later launches to the
    /// first copy.
    /// </summary>
    public class ExecutionContextForm : ExecutionContextCommon, IRunningInstance
    {
        private readonly FormManger _formManger;
        private InstanceMaster _instanceMaster;
        private Mutex _mutInstance;

        protected ExecutionContextForm(string strLicenseRolesRequired)
            : base(strLicenseRolesRequired, true)
        {
            _formManger = new FormManger();
        }

        /// <summary>
        /// The cast throws if the current context is not an ExecutionContextForm.
        /// </summary>
        public new static ExecutionContextForm Current => (ExecutionContextForm)ExecutionContextCommon.Current;

        public Setting AppSettings => ZoneApplication.Current.Services.Locate<IAppFacilitiesService>().AppSettings;

        /// <summary>
        /// None when no licence service is registered.
        /// </summary>
        public ApplicationMode ApplicationMode => LicenseService?.ApplicationMode ?? ApplicationMode.None;

        public bool HasRoleAny(string strRoles) => LicenseService?.HasRoleAny(strRoles) ?? false;

        /// <summary>
        /// Invokes a delegate on the forms thread. Without an open form the delegate is skipped and
        /// null is returned.
        /// </summary>
        public object CallOnFormsThread(Delegate method, params object[] args)
        {
            Form frmSync = _formManger.GetFormForSyncCall();
            if (frmSync != null)
            {
                return frmSync.Invoke(method, args);
            }
            return null;
        }

        /// <summary>
        /// The banner shows whenever the licence mode is not Full, and its text follows the licence.
        /// </summary>
        public void RefreshLicenseState()
        {
            _formManger.InjectBanner = ApplicationMode != ApplicationMode.Full;
            _formManger.UpdateBanner();
        }

        /// <summary>
        /// Registers the services (and error handlers) of the program.
        /// </summary>
        protected virtual void ApplicationInitialise()
        {
        }

        /// <summary>
        /// The first window; with none the program ends at once.
        /// </summary>
        protected virtual Form CreateMainForm(string[] astrArguments)
        {
            return null;
        }

        /// <summary>
        /// A later launch of a single instance product: by default the first window comes to the front.
        /// </summary>
        protected virtual void StartNewInstance(string[] astrArguments)
        {
            if (_formManger.Count > 0)
            {
                FrontEnd.MakeFormVisible(_formManger[0]);
            }
        }

        protected override void ApplicationClosing()
        {
            Application.ThreadException -= Application_ThreadException;
            ZoneApplication.Current.Mediator.UnRegister(this);

            if (_instanceMaster != null)
            {
                _instanceMaster.Close();
                _instanceMaster = null;
            }
            if (_mutInstance != null)
            {
                _mutInstance.Close();
                _mutInstance = null;
            }

            base.ApplicationClosing();
        }

        /// <summary>
        /// If CreateDerivedObject throws, ecxContext stays null and the exception is swallowed, as in
        /// ExecutionContextConsole.
        /// </summary>
        public static void Embedded_Main(string[] args)
        {
            ExecutionContextForm ecxContext = null;

            try
            {
                Application.EnableVisualStyles();

                ecxContext = CreateDerivedObject<ExecutionContextForm>();
                ecxContext.ApplicationInitialise();
                if (ecxContext.StartInstance(args))
                {
                    ecxContext.Execute(args);
                }
            }
            catch (Exception exThrown)
            {
                ecxContext?.ProcessErrorHandlers(exThrown);
            }
            finally
            {
                ecxContext?.ApplicationClosing();
            }
        }

        /// <summary>
        /// Returns false when another copy of a single instance product runs: the arguments are sent
        /// to it and this copy ends.
        /// </summary>
        private bool StartInstance(string[] astrArguments)
        {
            IAppProductService productService = ZoneApplication.Current.Services.TryLocate<IAppProductService>();
            if (productService?.StartupMode != StartupType.ForceOneInstance)
            {
                return true;
            }

            string strInstanceName = "WelmeLio-" + productService.ProductCode + "-" + Environment.UserName;
            _mutInstance = new Mutex(true, strInstanceName, out bool bFirstInstance);
            if (!bFirstInstance)
            {
                InstanceSlave.SendMasterCommand(strInstanceName, new RemoteCommand { Verb = "Open", Arguments = astrArguments });
                return false;
            }

            _instanceMaster = new InstanceMaster(strInstanceName, this);
            return true;
        }

        private void Execute(string[] astrArguments)
        {
            Form frmMain = CreateMainForm(astrArguments);
            if (frmMain == null)
            {
                return;
            }

            Maintenance.Enabled = true;
            Application.ThreadException += Application_ThreadException;
            ZoneApplication.Current.Mediator.Register<MsgLicenseChanged>(this, Handler_LicenseChanged);

            RefreshLicenseState();
            _formManger.Add(frmMain);

            // Shown inside the message loop: Mono raises Shown within Show itself, and a form that
            // fails the licence check is closed from Shown, which must end a running loop. BeginInvoke
            // needs the handle made first.
            IntPtr hwndMain = frmMain.Handle;
            frmMain.BeginInvoke(new Action(frmMain.Show));

            // Runs until the last tracked form is disposed.
            Application.Run(_formManger);
        }

        private void Application_ThreadException(object sender, ThreadExceptionEventArgs e)
        {
            ProcessErrorHandlers(e.Exception);
        }

        private bool Handler_LicenseChanged(object sender, MsgLicenseChanged licenseChanged)
        {
            Form frmSync = _formManger.GetFormForSyncCall();
            if (frmSync != null && frmSync.InvokeRequired)
            {
                frmSync.BeginInvoke(new Action(RefreshLicenseState));
            }
            else
            {
                RefreshLicenseState();
            }
            return true;
        }

        /// <summary>
        /// Called on the pipe thread; 0 asks InstanceMaster to try again while no form can take the call.
        /// </summary>
        int IRunningInstance.StartNewInstance(RemoteCommand remoteCommand)
        {
            Form frmSync = _formManger.GetFormForSyncCall();
            if (frmSync == null)
            {
                return 0;
            }

            frmSync.BeginInvoke(new Action<string[]>(StartNewInstance), new object[] { remoteCommand.Arguments });
            return 1;
        }
    }
}
