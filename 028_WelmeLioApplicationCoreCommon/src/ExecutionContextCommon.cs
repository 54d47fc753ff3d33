/*
 * Holds the process-wide execution context. Each constructed context becomes Current, and
 * ApplicationClosing clears it only while it is still the current one. Product, environment and
 * licence values are not stored; they are read through the service locator on every access, and
 * the licence members give null or false when no licence service is registered. The data paths are
 * filled lazily by the virtual InitialisePaths on the first read of either path. The maintenance
 * dispatcher is created on first access and disabled again at closing.
 */
using System;
using System.Linq;
using System.Reflection;

using WelmeLio.ApplicationCore.Boot.Architecture.ErrorHandling;
using WelmeLio.ApplicationCore.Boot.Interfaces;
using WelmeLio.ApplicationCore.Boot.Product.Licensing;
using WelmeLio.ApplicationCore.Common.Maintenance;
using WelmeLio.Core.Architecture.ZoneManager;
using WelmeLio.Core.WEB.ProxyManager.Model;

namespace WelmeLio.ApplicationCore.Common
{
    /// <summary>
    /// Base of the console and forms execution contexts, one per process. The product, environment
    /// and licence details come from the services registered in ZoneApplication.Current.Services.
    /// </summary>
    public abstract class ExecutionContextCommon
    {
        /// <summary>
        /// Set by every constructor, so the most recently constructed context is the current one
        /// until ApplicationClosing clears it.
        /// </summary>
        private static ExecutionContextCommon s_current;

        private readonly ErrorHandlerCollection _ehcErrorHandlers = new ErrorHandlerCollection();
        private Dispatcher _dispatcher;
        private string _strAppDataPath;
        private string _strUserDataPath;
        private bool _bPathsInitialised;

        protected ExecutionContextCommon(string strLicenseRolesRequired, bool bInteractive)
        {
            LicenseRolesRequired = strLicenseRolesRequired;
            IsInteractive = bInteractive;
            // Assigned in the base constructor, which runs before any derived constructor body, so
            // Current already points here while derived constructors run.
            s_current = this;
        }

        public static ExecutionContextCommon Current => s_current;

        /// <summary>
        /// Creates the one non-abstract class of the entry assembly that derives from T.
        /// </summary>
        protected static T CreateDerivedObject<T>() where T : ExecutionContextCommon
        {
            // Falls back to T's own assembly when GetEntryAssembly returns null, as it does when
            // the process was not started from a managed entry point.
            Assembly asmEntry = Assembly.GetEntryAssembly() ?? typeof(T).Assembly;
            // The first matching type in GetTypes order is taken, so with several concrete
            // subclasses the choice follows that order; T itself qualifies when it is not
            // abstract.
            Type typDerived = asmEntry.GetTypes().FirstOrDefault(typ => typeof(T).IsAssignableFrom(typ) && !typ.IsAbstract)
                ?? throw new InvalidOperationException("No class derived from " + typeof(T).Name + " in " + asmEntry.GetName().Name + ".");

            // The true argument lets a non-public parameterless constructor be used, so derived
            // contexts can keep theirs hidden.
            return (T)Activator.CreateInstance(typDerived, true);
        }

        public string LicenseRolesRequired { get; }

        public bool IsInteractive { get; }

        public ErrorHandlerCollection ErrorHandlers => _ehcErrorHandlers;

        /// <summary>
        /// Maintenance tasks run here; the dispatcher is made on first use and starts disabled.
        /// </summary>
        public Dispatcher Maintenance => _dispatcher ?? (_dispatcher = new Dispatcher(this));

        /// <summary>
        /// Resolved anew on each access rather than cached, so every product and environment
        /// property below reflects the service registered at that moment.
        /// </summary>
        protected IAppEnvironmentService EnvironmentService => ZoneApplication.Current.Services.Locate<IAppEnvironmentService>();

        /// <summary>
        /// TryLocate is used so that the licence members below give null, or false for
        /// HasAnyLicense, when no licence service is registered.
        /// </summary>
        protected IAppLicenseService LicenseService => ZoneApplication.Current.Services.TryLocate<IAppLicenseService>();

        public string ProductCode => ZoneApplication.Current.Services.TryLocate<IAppProductService>()?.ProductCode;

        public string CompanyName => EnvironmentService.CompanyName;

        public string ProductName => EnvironmentService.ProductName;

        public string ProductVersion => EnvironmentService.ProductVersion;

        public ProxyConfig ProxyConfig => EnvironmentService.ProxyConfig;

        public string AppDataPath
        {
            // The first read of either path runs InitialisePaths once, for both paths.
            get { EnsurePaths(); return _strAppDataPath; }
            // Protected so that an InitialisePaths override can supply its own paths; the default
            // InitialisePaths overwrites a value set before the first read.
            protected set { _strAppDataPath = value; }
        }

        public string UserDataPath
        {
            get { EnsurePaths(); return _strUserDataPath; }
            protected set { _strUserDataPath = value; }
        }

        public LicenseCollection Licenses => LicenseService?.Licenses;

        public ExecutionTokenCollection ExecutionTokens => LicenseService?.ExecutionTokens;

        public License PrimaryLicense => LicenseService?.PrimaryLicense;

        public bool HasAnyLicense() => LicenseService?.HasAnyLicense() ?? false;

        public bool IsInstalledSystem() => EnvironmentService.IsInstalledSystem();

        public string MakeErrorReportLocation(string strFileName) => EnvironmentService.MakeUserLogName("Error Report", strFileName);

        /// <summary>
        /// By default the paths are those of the environment service.
        /// </summary>
        protected virtual void InitialisePaths()
        {
            AppDataPath = EnvironmentService.AppDataPath;
            UserDataPath = EnvironmentService.UserDataPath;
        }

        public void ProcessErrorHandlers(Exception expError)
        {
            _ehcErrorHandlers.Process(expError);
        }

        /// <summary>
        /// Stops the maintenance tasks; the context is no longer current afterwards.
        /// </summary>
        protected virtual void ApplicationClosing()
        {
            if (_dispatcher != null)
            {
                // Disabling stops further maintenance work but keeps the dispatcher, so a later
                // Maintenance read returns this same disabled instance.
                _dispatcher.Enabled = false;
            }

            // Clears Current only while it still refers to this context, so closing an older
            // context does not unset a newer one.
            if (ReferenceEquals(s_current, this))
            {
                s_current = null;
            }
        }

        private void EnsurePaths()
        {
            if (!_bPathsInitialised)
            {
                // The flag is set before InitialisePaths runs, so a path read from inside an
                // override returns the field as it stands instead of recursing, and a failing
                // InitialisePaths is not retried.
                _bPathsInitialised = true;
                InitialisePaths();
            }
        }
    }
}
