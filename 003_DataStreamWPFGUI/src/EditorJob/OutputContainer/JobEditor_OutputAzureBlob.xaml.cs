/*
 * Editor control and view model for a blob-storage output rule. The control casts its DataContext
 * to the view model and exposes that model's Rule through IJobEditor. The view model's
 * test-connection command passes a clone of the rule to Messenger.Start, which runs
 * CheckConnection with a monitor. Completion goes through ThreadSafeHandler to ConnectionChecked,
 * which clears the stored tracker and sends the result message through the application mediator.
 */
using System;
using System.Windows;
using System.Windows.Controls;

using WelmeLio.Core.Architecture;
using WelmeLio.Core.Architecture.AsyncWorker;
using static WelmeLio.Core.Architecture.Background;
using WelmeLio.Core.Architecture.Interface;
using WelmeLio.Core.Architecture.ZoneManager;

using WelmeLio.Core.MVVM.Helper;

using WelmeLio.Core.WPFGUI.Areas.Confirmation.Messages;

using DataStream.Engine.Job.Rules.OutputContainer.Containers;

using DataStream.WPFGUI.EditorJob.Interface;

namespace DataStream.WPFGUI.EditorJob.OutputContainer
{
    /// <summary>
    /// Interaction logic for JobEditor_OutputAzureBlob.xaml
    /// </summary>
    public partial class JobEditor_OutputAzureBlob : UserControl, IJobEditor
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="JobEditor_OutputAzureBlob"/> class.
        /// </summary>
        public JobEditor_OutputAzureBlob()
        {
            InitializeComponent();

            // The handler removes itself on the first Unloaded event, so it runs at most once for
            // each subscription made here.
            Unloaded += Control_Unloaded;
        }

        /// <summary>
        /// Throws InvalidCastException if DataContext holds another type; a null DataContext yields
        /// null.
        /// </summary>
        public JobEditor_OutputAzureBlobModel ViewModel => (JobEditor_OutputAzureBlobModel)DataContext;
        /// <summary>
        /// Dereferences ViewModel, so this throws when DataContext is null.
        /// </summary>
        DataStream.Engine.Job.Rules.JobRule_Base IJobEditor.Rule => ViewModel.Rule;

        private void Control_Unloaded(object sender, RoutedEventArgs e) => Unloaded -= Control_Unloaded;
    }

    /// <summary>
    /// ViewModel for the Azure Blob output container editor.
    /// </summary>
    public class JobEditor_OutputAzureBlobModel : DataStream.WPFGUI.EditorJob.JobEditorModel_Base<RuleOutput_AzureBlob>
    {
        /// <summary>
        /// Created lazily on the first read of CommandTestConnection and reused after that.
        /// </summary>
        private RelayCommand _relayCmdTestConnection;
        /// <summary>
        /// Holds the tracker of a pending connection check; ConnectionChecked sets it back to null.
        /// </summary>
        private ITracker _trackerCheckConn;

        //-----------------------------------------------------
        public JobEditor_OutputAzureBlobModel(IJobContainer jobContainer, RuleOutput_AzureBlob ruleEdit) : base(jobContainer, ruleEdit) { }
        protected override void DisposeObject() { base.DisposeObject(); }
        //-----------------------------------------------------
        public RelayCommand CommandTestConnection => _relayCmdTestConnection ?? (_relayCmdTestConnection = new RelayCommand(ActionTestConnection, ActionCanTestConnection));
        //-----------------------------------------------------
        private void ActionTestConnection(object objParams)
        {
            // The started work receives a clone of the rule; the completion callback is wrapped in
            // ThreadSafeHandler before ConnectionChecked runs.
            _trackerCheckConn = Messenger.Start((RuleOutput_AzureBlob)Rule.Clone(), CheckConnection,
                (ITracker<MsgShowMessage> tracker) => ThreadSafeHandler(ConnectionChecked, tracker));
        }
        /// <summary>
        /// The command is enabled only once a rule is loaded.
        /// </summary>
        private bool ActionCanTestConnection(object objParam) => Rule != null;
        /// <summary>
        /// Rule property changes need no extra handling in this editor.
        /// </summary>
        protected override void OnRuleChanged(string propertyName) { }
        //-------------------------------------------------------------
        private void CheckConnection(Monitor<RuleOutput_AzureBlob, MsgShowMessage> monitor)
        {
            // The result is created before the try block, so a message titled "Connection Test"
            // comes back on both success and failure.
            monitor.Result = new MsgShowMessage() { Name = "Connection Test" };

            try
            {
                var container = new Azure.Storage.Blobs.BlobContainerClient(Rule.ConnectionString, Rule.ContainerName);
                // Exists queries the storage service; a bad connection string or an unreachable
                // account throws and is reported by the catch below.
                bool exists = container.Exists();

                // This separates a reachable account with a missing container from one whose
                // container is present.
                monitor.Result.Message = exists
                    ? $"Succeeded: container '{Rule.ContainerName}' exists."
                    : $"Succeeded: connected but container '{Rule.ContainerName}' does not exist.";
            }
            catch (Exception ex)
            {
                monitor.Result.Message = "Failed: " + ex.Message;
            }
        }
        private void ConnectionChecked(ITracker<MsgShowMessage> tracker)
        {
            try
            {
                // The tracker is cleared before sending, so a failed send still leaves no pending
                // check recorded.
                _trackerCheckConn = null;
                // Any exception from the mediator is swallowed by the empty catch, so a failed
                // send shows nothing.
                ZoneApplication.Current.Mediator.SendOne(this, tracker.Result);
            }
            catch { }
        }
    }
}
