/*
 * View model for editing a SQL Server source rule: it enables the credential inputs only while
 * integrated security is off, and tests the connection on command. The test command builds a
 * DataSource from the rule's server and database names and adds the user name and decrypted
 * password when integrated security is off. It then starts a tracker through Messenger.Start that
 * runs CheckConnection. The tracker's completion goes through ThreadSafeHandler to
 * ConnectionChecked, which clears the tracker field and sends the result message through the
 * application mediator.
 */
using DataStream.WPFGUI.EditorJob.Interface;
using WelmeLio.Core.Architecture.AsyncWorker;
using static WelmeLio.Core.Architecture.Background;
using WelmeLio.Core.Architecture.Interface;
using WelmeLio.Core.Architecture.ZoneManager;
using WelmeLio.Core.Data.Dialect.Interface;
using WelmeLio.Core.Data.FactorySql;
using WelmeLio.Core.Data.Management;
using WelmeLio.Core.Encrypt;
using WelmeLio.Core.MVVM.Helper;
using WelmeLio.Core.WPFGUI.Areas.Confirmation.Messages;
using System;
using System.Windows;

namespace DataStream.WPFGUI.EditorJob.SourceContainer
{
	public class JobEditor_SourceSQLServerModel : JobEditorModel_Base<Engine.Job.Rules.SourceContainer.Containers.RuleSource_SQLServer>
	{
		#region Fields

		private RelayCommand _relayCmdTestConnection = default;

		/// <summary>
		/// Holds the tracker of the running connection test; ConnectionChecked sets it back to null
		/// when the result arrives.
		/// </summary>
		private ITracker _trackerCheckConn = default;

		#endregion // Fields

		#region Constructor

		public JobEditor_SourceSQLServerModel(IJobContainer jobContainer, Engine.Job.Rules.SourceContainer.Containers.RuleSource_SQLServer ruleEdit) : base(jobContainer, ruleEdit)
		{
		}

		protected override void DisposeObject()
		{
			base.DisposeObject();
		}

		#endregion // Constructor

		#region Properties

		public bool EnableCredentials
		{
			get { return !Rule.UseIntegratedSecurity; }
		}
		#endregion // Properties

		#region Command

		public RelayCommand CommandTestConnection
		{
			// The command is created on first access and then reused; it can run whenever a rule
			// is set.
			get { return _relayCmdTestConnection ?? (_relayCmdTestConnection = new RelayCommand(ActionTestConnection, ActionCanTestConnection)); }
		}

		/// <summary>
		/// Test the connection to the server.
		/// </summary>
		private void ActionTestConnection(object objParams)
		{
			DataSource dataSource = new DataSource(new SqlDataObjectFactory(), Rule.ServerName, Rule.DataBaseName);
			if (Rule.UseIntegratedSecurity == false)
			{
				dataSource.UserName = Rule.UserName;
				// The rule keeps the password encrypted, and it is decrypted here only to fill the
				// DataSource.
				dataSource.Password = PasswordHelper.DecryptString(Rule.UserPassword);
			}

			//  Create and start the tracker.
			_trackerCheckConn = Messenger.Start<DataSource, MsgShowMessage>(dataSource, CheckConnection, (tracker) =>
			{
				ThreadSafeHandler<MsgShowMessage>(ConnectionChecked, tracker);
			});
		}

		/// <summary>
		/// Is it ok to test the connection?
		/// </summary>
		private bool ActionCanTestConnection(object objParam)
		{
			return Rule != null;
		}
		#endregion // Command

		#region Events

		protected override void OnRuleChanged(string propertyName)
		{
			// EnableCredentials is derived from UseIntegratedSecurity, so the view must re-read it
			// whenever that flag changes.
			if (propertyName == nameof(Rule.UseIntegratedSecurity))
			{
				RaisePropertyChanged(nameof(EnableCredentials));
			}
		}
		#endregion // Events

		#region Support Methods

		/// <summary>
		/// Check the connection.
		/// </summary>
		private void CheckConnection(Monitor<DataSource, MsgShowMessage> monitor)
		{
			// The result is created before the attempt so it carries its name on both the success
			// and failure paths.
			monitor.Result = new MsgShowMessage() { Name = "Connection Test" };

			Exception ex;
			// A true return means the connection opened and closed. On false, ex supplies the
			// text, for example "Failed: " followed by the exception message.
			if (monitor.Parameter.OpenAndCloseConnection(out ex))
			{
				monitor.Result.Message = "Succeeded.";
				return;
			}
			monitor.Result.Message = "Failed: " + ex.Message;
		}

		/// <summary>
		/// show that the results are checked.
		/// </summary>
		private void ConnectionChecked(ITracker<MsgShowMessage> tracker)
		{
			try
			{
				// Any exception raised while clearing the tracker or sending the message is caught
				// and dropped, so no result is shown in that case.
				_trackerCheckConn = null;
				ZoneApplication.Current.Mediator.SendOne(this, tracker.Result);
			}
			catch { }

		}
		#endregion // Support Methods

	}
}
