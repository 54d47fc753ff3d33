/*
 * Edits an Azure Blob source rule and offers a command that tests its connection in the
 * background. The command clones the rule and hands it to Messenger.Start with CheckConnection as
 * the worker. CheckConnection reads the connection string and container name from Rule and builds
 * a MsgShowMessage result. The completion callback goes through ThreadSafeHandler into
 * ConnectionChecked, which clears the stored tracker and sends the message through the application
 * mediator.
 */
using DataStream.Engine.Job.Rules.SourceContainer.Containers;
using DataStream.WPFGUI.EditorJob.Interface;
using WelmeLio.Core.Architecture.AsyncWorker;
using WelmeLio.Core.Architecture.Interface;
using static WelmeLio.Core.Architecture.Background;
using WelmeLio.Core.Architecture.ZoneManager;
using WelmeLio.Core.MVVM.Helper;
using WelmeLio.Core.WPFGUI.Areas.Confirmation.Messages;
using System;
using WelmeLio.Core.Text.Serialisation;
using Azure.Storage.Blobs;

namespace DataStream.WPFGUI.EditorJob.SourceContainer
{
    public class JobEditor_SourceAzureBlobModel : JobEditorModel_Base<RuleSource_AzureBlob>
    {
        #region Fields

        #region Private

        private RelayCommand _relayCmdTestConnection;

        private ITracker _trackerCheckConn;

        #endregion

        #endregion

        public JobEditor_SourceAzureBlobModel(IJobContainer jobContainer, RuleSource_AzureBlob ruleEdit) : base(jobContainer, ruleEdit)
        {

        }

        protected override void DisposeObject()
        {
            base.DisposeObject();

        }

        #region Commands

        public RelayCommand CommandTestConnection
        {
            get
            {
                // The command is built on first access and then reused; it can run only while a
                // rule is loaded.
                return _relayCmdTestConnection ?? (_relayCmdTestConnection = new RelayCommand(
                    (objParams) => ActionTestConnection(objParams),
                    (objParam) => ActionCanTestConnection(objParam)));
            }
        }

        private void ActionTestConnection(object objParams)
        {
            // The tracker stays in _trackerCheckConn until ConnectionChecked clears it.
            _trackerCheckConn = Messenger.Start<RuleSource_AzureBlob, MsgShowMessage>(
                (RuleSource_AzureBlob)Rule.Clone(),
                CheckConnection,
                (tracker) => ThreadSafeHandler(ConnectionChecked, tracker));
        }

        private bool ActionCanTestConnection(object objParam)
        {
            return Rule != null;
        }

        #endregion

        #region EventHandlers

        protected override void OnRuleChanged(string propertyName)
        {
        }

        #endregion

        #region Asynchronous Methods

        private void CheckConnection(Monitor<RuleSource_AzureBlob, MsgShowMessage> monitor)
        {
            // The result is created before the try, so every path, including failure, returns a
            // message named "Connection Test".
            monitor.Result = new MsgShowMessage() { Name = "Connection Test" };
            try
            {
                var client = new BlobContainerClient(Rule.ConnectionString, Rule.ContainerName);
                // A missing container is still reported as "Succeeded"; only an exception produces
                // a "Failed:" message.
                if (client.Exists())
                {
                    monitor.Result.Message = $"Succeeded: container '{Rule.ContainerName}' exists.";
                }
                else
                {
                    monitor.Result.Message = $"Succeeded: connected but container '{Rule.ContainerName}' does not exist.";
                }
            }
            catch (Exception ex)
            {
                // Any exception, such as a malformed connection string or an unreachable account,
                // becomes message text instead of leaving the worker.
                monitor.Result.Message = $"Failed: {ex.Message}";
            }
        }

        private void ConnectionChecked(ITracker<MsgShowMessage> tracker)
        {
            try
            {
                _trackerCheckConn = null;
                // Any exception raised while sending is caught and ignored, so the result is then
                // not shown.
                ZoneApplication.Current.Mediator.SendOne(this, tracker.Result);
            }
            catch
            {
            }
        }

        #endregion
    }
}
