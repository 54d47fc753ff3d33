using System;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Navigation;
using System.Windows.Threading;
using WelmeLio.ApplicationCore.Boot;
using WelmeLio.ApplicationCore.Boot.Interfaces;
using WelmeLio.ApplicationCore.Boot.Messages;
using WelmeLio.ApplicationCore.Boot.Services;
using WelmeLio.ApplicationCore.WPF.Helper;
using WelmeLio.ApplicationCore.WPF.Instance;
using WelmeLio.ApplicationCore.WPF.Interfaces;
using WelmeLio.Core.Architecture.EntityRelationship;
using WelmeLio.Core.WPFGUI.Theme;

namespace WelmeLio.ApplicationCore.WPF
{

	/// <summary>
	/// Application base that keeps a single running copy, checks licences on activation and drives
	/// the bootstrap that subclasses supply through CreateBootStrap.
	/// </summary>
	public class WelmeLioApp : Application, IRunningInstance
	{
		private InstanceMaster					_instanceMaster;
		private IAppLicenseService				_licenseService;
		private Mutex							_mutInstance;
		private BootStrapBase					_bootStrap = null;

		/// <summary>
		///	Main Application object
		/// </summary>
		public WelmeLioApp()
		{
			// Handle any runtime exceptions.
			if (!Debugger.IsAttached)
			{
				// The handler is hooked only without a debugger, so during debugging unhandled
				// exceptions still break into the debugger.
				DispatcherUnhandledException += AppCore_DispatcherUnhandledException;
			}
			SessionEnding += WelmeLioApp_SessionEnding;

			// License changes raised anywhere in the application come back here to re-check tokens
			// and refresh window banners.
			ApplicationInstance.Current.Mediator.Register<MsgLicenseChanged>(this, Handler_LicenseChanged);

		}

		protected override void OnLoadCompleted( NavigationEventArgs e )
		{
			base.OnLoadCompleted( e );
		}

		/// <summary>
		///	Handle startup
		/// </summary>
		/// <param name="e"></param>
		protected override void OnStartup( StartupEventArgs e )
		{
			// Blank stand-ins for the icon, colour and brush keys that the code names; merged first
			// so a dictionary the program's App merges itself takes precedence.
			Resources.MergedDictionaries.Insert(0, new PlaceholderResources());

			EnvironmentHelper.InitialiseWPFEnvironment();

			// Create the Bootstrap for our application
			_bootStrap = CreateBootStrap();

			// Register our start messaging system
			_bootStrap.RegisterStartupServices();

			// Pre Init the application with StartUp messaging
			_bootStrap.PreInitialiseApplication();

			_licenseService = ApplicationInstance.Current.Services.Locate<IAppLicenseService>();
			IAppProductService		appProductService = ApplicationInstance.Current.Services.Locate<IAppProductService>();

			// Startup Primer stage usually to register a placeholder ID
			bool madeNew;
			// This product-wide name stays the same across launches of the same product code, so
			// two copies starting at once collide on it.
			string appIDNamespace = InstanceSlave.MakeApplicationID("VC-" + appProductService.ProductCode);
			Mutex mutAppInstance = new Mutex(true, appIDNamespace, out madeNew);
			// If another process already owns the product mutex, it is still starting up, so this
			// copy exits at once.
			if (madeNew == false)
			{
				// Close this instance
				Application.Current.Shutdown();
				return;
			}

			// The product mutex only guards the startup moment. It is released and closed straight
			// away, and the per-instance mutex below guards the rest of the process lifetime.
			mutAppInstance.ReleaseMutex();
			mutAppInstance.Close();

			if (appProductService.StartupMode == StartupType.ForceOneInstance)
			{
				// Open another mutual exclusion which is instance based, checking for a duplication of instance
				string appIDInstance = InstanceSlave.MakeCurrentApplicationID();
				// This mutex is kept in _mutInstance for the whole run and closed only in OnExit.
				// While it is held, later launches find it already owned.
				_mutInstance = new Mutex(true, appIDInstance, out madeNew);
				if (madeNew == false)
				{
					// Issue a command to the other instance that we want to open
					RemoteCommand			remoteCommand = new RemoteCommand();
					remoteCommand.Verb = "Open";
					remoteCommand.Arguments = e.Args;
					// The second launch hands its command-line arguments to the first instance
					// before it shuts down.
					InstanceSlave.SendMasterCommand(appIDInstance, remoteCommand);

					// Close this instance, telling the other instance to do something
					Application.Current.Shutdown();
					return;
				}

				// Create our server
				_instanceMaster = new InstanceMaster(appIDInstance, this);
			}

			// Now continue with the startup
			_bootStrap.RegisterServices();
			// Services are registered only after the instance checks, so a launch that exits early
			// never initialises the full application.
			_bootStrap.InitialiseApplication();

			// Apply License Helper
			EventManager.RegisterClassHandler(typeof(Window), FrameworkElement.LoadedEvent, new RoutedEventHandler(Window_Loaded));

			// Do we bring up the First Window?
			_bootStrap.StartApplication(true, e.Args);

			// Check if we have any warnings to display
			if (_bootStrap.HaveStartMessages)
			{
				string	strMessage = _bootStrap.GetStartMessage();
				ApplicationInstance.Current.Mediator.SendAll(this, new Messages.MsgShowBarMessage(strMessage));
			}

			// Make sure the Base gets called
			base.OnStartup(e);
		}

		/// <summary>
		///	Provides the sub class with the notification when the application is activated
		/// </summary>
		/// <param name="e"></param>
		protected override void OnActivated(EventArgs e)
		{
			Window mainWindow;

			if (_licenseService != null)
			{
				mainWindow = MainWindow;
				// Licence resolution runs only once a main window exists, because the issue
				// message goes to that window's DataContext.
				if (mainWindow != null && _licenseService.HasAnyLicense() == false)
				{
					// Try and resolve
					CheckLicenseTokens();

					// HasAnyLicense is checked again after CheckLicenseTokens, because the prompt
					// there may have added an execution token.
					if (_licenseService.HasAnyLicense() == false)
					{
						// Show the License Issue Problem
						ApplicationInstance.Current.Mediator.SendOne(mainWindow.DataContext, new Areas.LicenseIssue.Messages.MsgShowLicenseIssue());
					}
					// The third check comes after the licence issue message has been handled. The
					// window closes only if the user still has no licence.
					if (_licenseService.HasAnyLicense() == false)
					{
						mainWindow.Close();
					}
				}
			}

			// Check Online Update (TIME RELATED CHECK) If new version we will update shortly
			IAppUpdateService appUpdateService = ApplicationInstance.Current.Services.TryLocate<IAppUpdateService>();
			if (appUpdateService != null)
			{
				// With an update service present, the check respects its own timing, so calling it
				// on every activation is expected.
				appUpdateService.PeriodCheck();					// Do now periodically, or since last time - unsolicited i.e. must adhere to timings
			}
			else
			{
				// The fallback is used only when no update service is registered, and only if the
				// located service is the concrete interactive type.
				Services.AppOnlineInteractiveService		interactiveService = ApplicationInstance.Current.Services.Locate<IAppOnlineInteractiveService>() as Services.AppOnlineInteractiveService;
				if (interactiveService != null)
				{
					interactiveService.NewVersionStartCheck();
				}
			}

			// Fall through normal
			base.OnActivated(e);
		}

		/// <summary>
		///	Provides the sub class with the notification when the application is deactivated
		/// </summary>
		/// <param name="e"></param>
		protected override void OnDeactivated( EventArgs e )
		{
			// Fall through normal
			base.OnDeactivated( e );
		}

		/// <summary>
		///	Closes the application and releases the instance resources
		/// </summary>
		/// <param name="e"></param>
		protected override void OnExit(ExitEventArgs e)
		{
			// Move to Empty Window
			_bootStrap.CloseApplication(null, _instanceMaster == null);

			// Close our local instance maste
			if (_instanceMaster != null)
			{
				_instanceMaster.Close();
			}
			ApplicationInstance.Current.Mediator.UnRegister(this);
			
			if (!Debugger.IsAttached)
			{
				DispatcherUnhandledException -= AppCore_DispatcherUnhandledException;
			}
			SessionEnding -= WelmeLioApp_SessionEnding;

			if (_mutInstance != null)
			{
				_mutInstance.Close();
				_mutInstance = null;
			}

			base.OnExit(e);
		}

		// Interface
		void IRunningInstance.StartNewInstance(RemoteCommand remoteCommand)
		{
			// The work is posted to the dispatcher so StartApplication runs on the UI thread,
			// whichever thread delivers the remote command.
			Application.Current.Dispatcher.BeginInvoke(new Action<RemoteCommand>(StartNewInstance), remoteCommand);
		}

		public virtual void StartNewInstance(RemoteCommand remoteCommand)
		{
			// Any failure is swallowed, so a bad command from a second launch cannot bring down
			// the running instance.
			try
			{
				// Bring the existing instance to the foreground, if possible
				// Delegates elsewhere our "Pop Main and then activate"
				_bootStrap.StartApplication(false, remoteCommand.Arguments);
			}
			catch (Exception)
			{
			}
		}

		// Map out our boot strap
		protected virtual BootStrapBase CreateBootStrap()
		{
			// Subclasses must override this. OnStartup calls members on the result without a null
			// check.
			return null;
		}
	
		/// <summary>
		/// This is called when an unhandled exception is thrown.
		/// </summary>
		private void AppCore_DispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
		{
			// The bootstrap gets the exception before shutdown. The second argument is true only
			// when no instance server was created.
			_bootStrap.CloseApplication(e.Exception, _instanceMaster == null);
			Application.Current.Shutdown();
		}
	
		private void WelmeLioApp_SessionEnding(object sender, SessionEndingCancelEventArgs e)
		{
			_bootStrap.SessionEnding(e.ReasonSessionEnding);
			Application.Current.Shutdown();
		}

		private bool Handler_LicenseChanged(object sender, MsgLicenseChanged licenseChanged)
		{
			// The check runs only for messages sent by a licence service. The return value is true
			// only when a licence list exists.
			return sender is IAppLicenseService && CheckLicenseTokens();
		}

		private void Window_Loaded(object sender, RoutedEventArgs e)
		{
			Window window = sender as Window;
			if (sender != null)
			{
				WindowHelper.CheckWindowBanner(window, _licenseService);
			}
		}

		/// <summary>
		/// Prompts for a token when any licence is invalid, then refreshes the banner on every open
		/// window. Returns false without doing anything when there is no licence list.
		/// </summary>
		private bool CheckLicenseTokens()
		{
			if (_licenseService?.Licenses != null)
			{
				if (_licenseService.Licenses.HaveInvalidLicenses())
				{
					Areas.CheckLicense.Messages.MsgShowCheckLicense checkToken = new Areas.CheckLicense.Messages.MsgShowCheckLicense();
					// This is null when no window is active, and then the message is sent with a
					// null target.
					Window currentWindow = Windows.OfType<Window>().FirstOrDefault(win => win.IsActive);

					ApplicationInstance.Current.Mediator.SendOne(currentWindow?.DataContext, checkToken);
					if (checkToken.Token != null)
					{
						// A token is added only if the message handler filled one in.
						_licenseService.ExecutionTokens.AddExecutionToken(checkToken.Token);
					}
				}

				// Reset our banners etc
				foreach (Window window in Windows)
				{
					WindowHelper.CheckWindowBanner(window, _licenseService);
				}

				return true;
			}
			return false;
		}
	}
}
