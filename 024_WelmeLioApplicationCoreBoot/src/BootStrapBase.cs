using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Text;
using System.Windows;
using WelmeLio.ApplicationCore.Boot.Architecture.ErrorHandling;
using WelmeLio.ApplicationCore.Boot.ErrorHandlers;
using WelmeLio.ApplicationCore.Boot.Interfaces;
using WelmeLio.ApplicationCore.Boot.Product;
using WelmeLio.ApplicationCore.Boot.Product.Licensing;
using WelmeLio.ApplicationCore.Boot.Tasks;
using static WelmeLio.Core.Architecture.Background;
using WelmeLio.Core.Architecture.ZoneManager;
using WelmeLio.Core.Architecture.Interface;
using WelmeLio.Core.Architecture.Logging;
using WelmeLio.Core.Architecture.Logging.Components;
using WelmeLio.Core.Architecture.Logging.Direct;
using WelmeLio.Core.Architecture.Logging.Direct.Listener;
using WelmeLio.Core.Architecture.Logging.Extentions;
using WelmeLio.Core.Architecture.Logging.LogSinks;
using WelmeLio.Core.Text.Extensions;
namespace WelmeLio.ApplicationCore.Boot
	{
	///<summary>
	///application boot strapping class provides a common base class for all boot classes
	///</summary>
	public abstract class BootStrapBase
		{
		///<summary>
		///Constructor for <c>BootStrapBase</c>
		///</summary>
		protected BootStrapBase()
			{ }

		#region Public

		///<summary>
		///First initialisation method following registration
		///</summary>
		public virtual void PreInitialiseApplication()
			{
			// boolDebugging is never set here, so only the "Application/LogDebug" user setting
			// decides whether a trace listener is added.
			Boolean boolDebugging = false;
			Boolean boolTracing = false;

			_environmentService = ZoneApplication.Current.Services.Locate<IAppEnvironmentService>();
			_facilitiesService = ZoneApplication.Current.Services.Locate<IAppFacilitiesService>();

			// The log file must exist before InitialiseApplication, because StartFileCleanup reads
			// its DirectoryPath and a null _lfAppLog would throw there.
			_lfAppLog = new LogFile(_environmentService.UserDataPath);
			AppLog.Output.Sinks.Add(new LogFileSink(MessageType.All, AdditionalInfo.All, _lfAppLog));

			// Listeners are cleared first so a repeated pre-initialisation does not stack
			// duplicate trace listeners.
			ListenerLogging.ClearListeners();

			boolTracing = _facilitiesService.UserSettings.GetValue<Boolean>("Application/LogDebug", false);
			// Non-short-circuit OR; both operands are plain locals so the result is the same as
			// ||. When neither is set _listenerTrace stays null.
			if (boolDebugging | boolTracing)
				_listenerTrace = ListenerLogging.AddTraceListener();
			_displayStartTime = _facilitiesService.UserSettings.GetValue<Boolean>("Application/DisplayStartTime", false);
			}
#pragma warning disable CSE0003 // Use expression-bodied members
		///<summary>
		///Provides the first key stage of application initialisation
		///</summary>
		///<remarks>At this point in the application life-cycle services are fully available</remarks>
		public virtual void InitialiseApplication()
			{
			IList<IScopeApplication> ilstScopedApplications;

			//we provide a default Error Handler
			ErrorHandlers.Add(new EnvironmentCapture());

			// Services are fetched and timed one at a time, so one slow service delays all that
			// follow; each is measured on its own stopwatch.
			ilstScopedApplications = ZoneApplication.Current.Services.FetchTypes<IScopeApplication>();
			foreach (IScopeApplication iscopelinstance in ilstScopedApplications)
				{
				Stopwatch watchLogTime = Stopwatch.StartNew();
				iscopelinstance.InitialiseApplication();
				watchLogTime.Stop();
				// Only services taking over MIN_SERVICE_START_TIME (250 ms) are reported; a 251 ms
				// service is logged, a 250 ms one is not.
				if (watchLogTime.ElapsedMilliseconds > MIN_SERVICE_START_TIME)
					{
					String strClassName = iscopelinstance.GetType().Name.AddSpaces();
					//Get Initialisation time
					if (_displayStartTime)
						AddStartupMessage(String.Format("'{0}' took {1} ms to Initialise.", strClassName, watchLogTime.ElapsedMilliseconds));

					AppLog.Output.WriteInformation(String.Format("'{0}' - {1} ms", strClassName, watchLogTime.ElapsedMilliseconds), "Slow Initialise");
					}
				}

			//display application and environment parameter details for this instance.
			LogApplicationParameters();

			// Cleanup runs after the environment details are logged so its results appear later in
			// the log; it runs in the background through Messenger.
			StartFileCleanup(); //start cleanup of logs

			// Messenger is only enabled after the cleanup tasks have been queued.
			Messenger.Enabled = true;
			}

		///<summary>
		///Final steps for opening all application services prior to starting the main thread
		///</summary>
		///<remarks>
		///On entry there are no restrictions to the running environment.
		///</remarks>
		public virtual void StartApplication(Boolean bFirstInstance, String[] astrArguments)
			{
			IList<IScopeApplication> ilstScopedApplications;

			// Same timing rule as InitialiseApplication, but for the start stage and logged under
			// "Slow Start".
			ilstScopedApplications = ZoneApplication.Current.Services.FetchTypes<IScopeApplication>();
			foreach (IScopeApplication iscopelinstance in ilstScopedApplications)
				{
				Stopwatch watchLogTime = Stopwatch.StartNew();
				iscopelinstance.StartApplication();
				watchLogTime.Stop();
				if (watchLogTime.ElapsedMilliseconds > MIN_SERVICE_START_TIME)
					{
					String strClassName = iscopelinstance.GetType().Name.AddSpaces();
					//Get startup time
					if (_displayStartTime)
						AddStartupMessage(String.Format("'{0}' took {1} ms to Start.", strClassName, watchLogTime.ElapsedMilliseconds));

					AppLog.Output.WriteInformation(String.Format("'{0}' - {1} ms", strClassName, watchLogTime.ElapsedMilliseconds), "Slow Start");
					}
				}
			}

		///<summary>
		///The application is restarting for various reasons, <see cref="ReasonSessionEnding"/>
		///</summary>
		///<param name="reasonEnding">A <see cref="ReasonSessionEnding"/> that provides the reason for the restart.</param>
		///<remarks>This will be called when the operating system is going to restart the application or user has requested a restart</remarks>
		public virtual void SessionEnding(ReasonSessionEnding reasonEnding)
			{
			IList<IScopeApplication> ilstScopedApplications;

			ilstScopedApplications = ZoneApplication.Current.Services.FetchTypes<IScopeApplication>();
			// Services are closed with no exception here, so none of them sees a crash; error
			// handlers are not run on session end.
			foreach (IScopeApplication iscopelinstance in ilstScopedApplications)
				iscopelinstance.CloseApplication(null);

			// Services are unregistered before logs close so messages written during
			// unregistration still reach the log file.
			UnRegisterServices();

			CloseLogs();
			}

		///<summary>
		///Close down all application services when application closes
		///</summary>
		public virtual void CloseApplication(Exception expError, Boolean slaveExit)
			{
			// Error handlers run before services close, so the crash flag and report are recorded
			// while services are still available.
			if (expError != null)
				ProcessErrorHandlers(expError);

			IList<IScopeApplication> ilstScopedApplications;

			ilstScopedApplications = ZoneApplication.Current.Services.FetchTypes<IScopeApplication>();
			foreach (IScopeApplication iscopelinstance in ilstScopedApplications)
				iscopelinstance.CloseApplication(expError);
			
			UnRegisterServices();

			CloseLogs();
			}

		#endregion Public

		#region Properties

		///<summary>
		///ErrorHandling collection provides a method of added additional <see cref="IErrorHandler"/> to the application chain when un-handled errors occur
		///</summary>
		protected ErrorHandlerCollection ErrorHandlers
			{
			get
				{
				// Created lazily; ProcessErrorHandlers checks the field for null rather than using
				// this property, so it never creates an empty collection.
				if (_ehcErrorHandlers == null) _ehcErrorHandlers = new ErrorHandlerCollection();
				return _ehcErrorHandlers;
				}
			}

		///<summary>
		///Is application crashing, use to check whether Error Handlers should or can do
		///</summary>
		public Boolean Crashing
			{
			get { return _bCrashing; }
			}

		///<summary>
		///Expose the Logging for Boot only
		///</summary>
		protected LogFile Log
			{
			get { return _lfAppLog; }
			}

		///<summary>
		///register a scoped service,  <typeparamref name="TService"/>
		///</summary>
		protected void RegisterScopedService<TService, TInstance>(TInstance instance)
			where TService : class, IService
			where TInstance : TService
			{
			ZoneApplication.Current.Services.RegisterService<TService, TInstance>(instance);
			}

		///<summary>
		///register a scoped service,  <typeparamref name="TService"/>
		///</summary>
		///<remarks>With AutoStart will Activate if it is an IScopeApplication</remarks>
		protected void RegisterScopedService<TService, TInstance>()
			where TService : class, IService
			where TInstance : TService
			{
			// Only instances that implement IScopeApplication are registered for auto-start.
			Boolean isAutostart = typeof(IScopeApplication).IsAssignableFrom(typeof(TInstance));
			ZoneApplication.Current.Services.RegisterService<TService, TInstance>(isAutostart);
			}

		///<summary>
		///Register Services for working Library
		///</summary>
		public abstract void RegisterStartupServices();

		///<summary>
		///Register Services for working Library
		///</summary>
		public abstract void RegisterServices();

		///<summary>
		///Un-Register Services that were registered for startup
		///</summary>
		public abstract void UnRegisterServices();

		#endregion Properties

		///<summary>
		///return flag indicating the existence of application startup messages
		///</summary>
		public Boolean HaveStartMessages
			{
			get
				{
				// _messageList is null until the first message is added and again after
				// GetStartMessage, so both mean "no messages".
				if (_messageList == null) return false;
				return _messageList.Count > 0;
				}
			}

		///<summary>
		///return the startup messages joined line by line and clear them.
		///</summary>
		public String GetStartMessage()
			{
			StringBuilder sbMessage = null;

			// Returns an empty string when nothing was added; a second call after reading also
			// returns empty, because the list is dropped.
			if (_messageList == null) return String.Empty;

			sbMessage = new StringBuilder();
			for (Int32 iIndex = 0; iIndex < _messageList.Count; iIndex++)
				{
				// Null or empty entries are skipped so they do not produce blank lines; e.g. "A",
				// "", "B" becomes "A" newline "B".
				if (String.IsNullOrEmpty(_messageList[iIndex])) continue;

				if (sbMessage.Length > 0)
					sbMessage.AppendLine();
				sbMessage.Append(_messageList[iIndex]);
				}

			_messageList.Clear();
			_messageList = null;
			return sbMessage.ToString();
			}

		#region Protected

		///<summary>
		///add message to collection for display after startup
		///</summary>
		protected void AddStartupMessage(String message)
			{
			if (_messageList == null)
				_messageList = new List<String>();
			_messageList.Add(message);
			}

		///<summary>
		///Log product and environmental information
		///</summary>
		protected void LogApplicationParameters()
			{
			IAppLicenseService licensingSvc = ZoneApplication.Current.Services.Locate<IAppLicenseService>();
			LogMessageBuilder messageBuilder = new LogMessageBuilder("Application Core", "Environment", MessageType.Information);

			messageBuilder.WriteLine(String.Concat("Product:\t'", _environmentService.ProductName, "'"));
			messageBuilder.WriteLine(String.Concat("Version:\t'", _environmentService.ProductVersion, "'"));
			messageBuilder.WriteLine(String.Concat("Company:\t'", _environmentService.CompanyName, "'"));

			// PrimaryLicense may be null, in which case the URL lines are left out.
			License primaryLicense = licensingSvc.PrimaryLicense;
			if (primaryLicense != null)
			{
				messageBuilder.WriteLine(String.Concat("Product URL:\t'", primaryLicense.ProductURL, "'"));
				messageBuilder.WriteLine(String.Concat("Download URL:\t'", primaryLicense.DownloadURL, "'"));
			}

			messageBuilder.WriteLine(String.Concat("Executable path:\t'", _environmentService.ExePath, "'"));
			messageBuilder.WriteLine(String.Concat("Command Line:\t", Environment.CommandLine));
			messageBuilder.WriteLine(String.Concat("User data path:\t'", _environmentService.UserDataPath, "'"));
			messageBuilder.WriteLine(String.Concat("Application data path:\t'", _environmentService.AppDataPath, "'"));
			messageBuilder.WriteLine(String.Concat("Temp data path:\t'", _environmentService.TempDataPath, "'"));

			AppLog.Output.Write(messageBuilder);
			}
		#endregion Protected

		#region Private

		private void CloseLogs()
			{
			// _listenerTrace may be null when tracing was off; RemoveTraceListener is handed
			// whatever was set.
			ListenerLogging.RemoveTraceListener(_listenerTrace);
			
			// Sinks are cleared before the file is closed so no sink writes to a closed LogFile.
			AppLog.Output.Sinks.Clear(true);

			if (_lfAppLog != null)
				{
				_lfAppLog.Close();
				_lfAppLog = null;
				}
			}

		private void ProcessErrorHandlers(Exception expError)
			{
			//Capture Error
			try
				{
				// Each step has its own try so a failure in saving the crash flag or in logging
				// does not stop the later error handlers from running.
				_bCrashing = true;
				// The crashed flag is stored in the application settings so it is available after
				// the process ends.
				_facilitiesService.AppSettings["Application/Crashed"] = true;
				}
			catch (Exception)
				{ }

			//Record Error
			try
				{
				LogMessageBuilder messageBuilder = new LogMessageBuilder(MessageType.Critical);
				messageBuilder.WriteLine("A critical application error occurred:");
				messageBuilder.WriteException(expError);
				AppLog.Output.Write(messageBuilder);
				}
			catch (Exception)
				{ }

			// Error recording provided,  format and record or type what happened
			try
				{
				if (_ehcErrorHandlers != null)
					_ehcErrorHandlers.Process(expError);
				}
			catch (Exception)
				{ }
			}

		private void StartFileCleanup()
			{
			FileCleanUpMessage dataMessage;

			//remove log file older than 30 days
			dataMessage = new FileCleanUpMessage
				{
				DirectoryPath = _lfAppLog.DirectoryPath,
				FileFilterMask = "*.log",
				DaysToKeep = 30,
				};
			// Log files: only "*.log" files older than 30 days are removed from the log directory.
			Messenger.Start<TaskFileCleanUp, FileCleanUpMessage, FileCleanUpReply>(dataMessage, EndFileCleanUp);

			//remove ERROR REPORT files older than 14 days
			dataMessage = new FileCleanUpMessage
				{
				DirectoryPath = _environmentService.MakeUserSubDirectory("Error Report"),
				DaysToKeep = 14,
				};
			// No mask is set, so every file in the "Error Report" directory older than 14 days is
			// removed.
			Messenger.Start<TaskFileCleanUp, FileCleanUpMessage, FileCleanUpReply>(dataMessage, EndFileCleanUp);
			}

		private void EndFileCleanUp(ITracker<FileCleanUpReply> trackerCleanUp)
			{
			LogMessageBuilder messageBuilder;
			messageBuilder = new LogMessageBuilder("File cleanup", MessageType.Information);
			// A single quote is written after the path with no opening quote before it.
			messageBuilder.Write(trackerCleanUp.Result.DirectoryPath);
			messageBuilder.WriteLine("'");
			// The count includes only files whose deletion succeeded.
			messageBuilder.Write(trackerCleanUp.Result.FilesRemoved);
			messageBuilder.WriteLine(" files removed");
			AppLog.Output.Write(messageBuilder);
			}

		#endregion Private

		#region Members

		LogFile _lfAppLog; //application log output
		ListenerLogging _listenerTrace;
		
		ErrorHandlerCollection _ehcErrorHandlers;

		Boolean _bCrashing;

		Boolean _displayStartTime; //Flag to display or not startmessage

		List<String> _messageList; // store messages for display after startup, use correct method to add or read

		IAppEnvironmentService _environmentService;
		IAppFacilitiesService _facilitiesService;

		///<summary>
		///Determine the minimum time a service can take to start
		///</summary>
		const Int32 MIN_SERVICE_START_TIME= 250;

		#endregion Members
		}
#pragma warning restore CSE0003 // Use expression-bodied members
	}
