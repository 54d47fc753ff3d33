/*
 * Edits a SQL Server output rule and tests its connection in the background. The test builds a
 * DataSource from the rule's server and database and adds the user name and decrypted password
 * unless integrated security is on. It starts a worker through Messenger: CheckConnection runs on
 * the worker and fills in a message, and ConnectionChecked, wrapped by ThreadSafeHandler, clears
 * the tracker and sends that message through the mediator. The tracker field doubles as the busy
 * flag: the command stays disabled while it is set, and disposal cancels a running test.
 */
using DataApp.Shared.WPFGUI;
using DataStream.Engine.Job.Rules.OutputContainer.Containers;
using DataStream.WPFGUI.EditorJob.Interface;
using WelmeLio.Core.Architecture;
using static WelmeLio.Core.Architecture.Background;
using WelmeLio.Core.Architecture.Interface;
using WelmeLio.Core.Architecture.ZoneManager;
using WelmeLio.Core.Data.Dialect.Interface;
using WelmeLio.Core.Data.FactorySql;
using WelmeLio.Core.Data.Management;
using WelmeLio.Core.Encrypt;
using WelmeLio.Core.MVVM.Helper;
using WelmeLio.Core.WPFGUI.Areas.Confirmation.Messages;
using System.Data;
using AsyncWorker = WelmeLio.Core.Architecture.AsyncWorker;

namespace DataStream.WPFGUI.EditorJob.OutputContainer
{
    public class JobEditor_OutputSQLServerModel : JobEditorModel_Base<RuleOutput_SQLServer>
    {
        private RelayCommand _relayCmdTestConnection;
        private ITracker _trackerCheckConn;

        public JobEditor_OutputSQLServerModel(IJobContainer jobContainer, RuleOutput_SQLServer ruleEdit)
        : base(jobContainer, ruleEdit) { }

        protected override void DisposeObject()
        {
            if(_trackerCheckConn != null) {
                // A running test is cancelled and the field cleared so the model drops its
                // tracker.
                _trackerCheckConn.Cancel();
                _trackerCheckConn = null;
            }

            base.DisposeObject();
        }

        /// <summary>
        /// The user name and password fields are editable only when integrated security is off.
        /// </summary>
        public bool EnableCredentials => !Rule.UseIntegratedSecurity;

        public RelayCommand CommandTestConnection
        {
            get
            {
                return _relayCmdTestConnection ??
                    (_relayCmdTestConnection = new RelayCommand(ActionTestConnection, ActionCanTestConnection));
            }
        }

        private void ActionTestConnection(object objParams)
        {
            var sourceData = new DataSource(new SqlDataObjectFactory(), Rule.ServerName, Rule.DataBaseName);

            if(!Rule.UseIntegratedSecurity) {
                sourceData.UserName = Rule.UserName;
                // The stored password is encrypted; it is decrypted only into this DataSource for
                // the test.
                sourceData.Password = PasswordHelper.DecryptString(Rule.UserPassword);
            }

            _trackerCheckConn = Messenger.Start<DataSource, MsgShowMessage>(sourceData, CheckConnection, tracker => ThreadSafeHandler<MsgShowMessage>(ConnectionChecked, tracker));
        }

        /// <summary>
        /// Only one test can run at a time, because the field stays set until ConnectionChecked
        /// clears it.
        /// </summary>
        private bool ActionCanTestConnection(object objParam)
            => _trackerCheckConn == null;

        protected override void OnRuleChanged(string propertyName)
        {
            // The literal must match the rule's property name; a change to integrated security
            // switches whether the credential fields are enabled.
            if(propertyName == "UseIntegratedSecurity") {
                RaisePropertyChanged(nameof(EnableCredentials));
            }
        }

        private void CheckConnection(AsyncWorker.Monitor<DataSource, MsgShowMessage> monitor)
        {
            monitor.Result = new MsgShowMessage { Name = "Connection Test" };

            // OpenAndCloseConnection reports success as a bool and hands back any exception
            // through its out parameter.
            if(monitor.Parameter.OpenAndCloseConnection(out var exception)) {
                monitor.Result.Message = "Succeeded.";
                return;
            }

            // On failure the exception's message follows "Failed: " in the message that is shown.
            monitor.Result.Message = "Failed: " + exception.Message;
        }

        private void ConnectionChecked(ITracker<MsgShowMessage> tracker)
        {
            try {
                // The tracker is cleared before sending, so the test can run again even if showing
                // the message throws; any such exception is swallowed.
                _trackerCheckConn = null;
                ZoneApplication.Current.Mediator.SendOne(this, tracker.Result);
            } catch { }
        }
    }
}
