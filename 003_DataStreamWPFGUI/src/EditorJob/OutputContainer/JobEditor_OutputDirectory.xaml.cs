/*
 * Editor control and view model for an output rule that writes to a local directory. The browse
 * command sends a folder-picker message through the mediator. The picker starts at a location
 * chosen from the rule's path, a stored "last opened" setting, or the Personal folder. An accepted
 * choice updates both that setting and the rule's DirectoryPath. The open command sends the rule's
 * ResolvedPath for display and is enabled only while that directory exists.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;

using WelmeLio.Core.Architecture.ZoneManager;

using WelmeLio.Core.MVVM.Helper;

using WelmeLio.Core.WPFGUI.Messages;

using DataStream.Engine.Job.Rules;
using DataStream.Engine.Job.Rules.OutputContainer.Containers;

using DataStream.WPFGUI.EditorJob.Interface;

namespace DataStream.WPFGUI.EditorJob.OutputContainer
{

    /// <summary>
    /// Interaction logic for JobEditor_OutputDirectory.xaml
    /// </summary>
    public partial class JobEditor_OutputDirectory : UserControl, IJobEditor
    {

        /// <summary>
        /// Initializes a new instance of the <see cref="JobEditor_OutputDirectory"/> class.
        /// </summary>
        public JobEditor_OutputDirectory()
        {
            InitializeComponent();

            Unloaded += Control_Unloaded;
        }

        public JobEditor_OutputDirectoryModel ViewModel => (JobEditor_OutputDirectoryModel)DataContext;
        JobRule_Base IJobEditor.Rule => ViewModel.Rule;

        private void Control_Unloaded(object sender, RoutedEventArgs e) => Unloaded -= Control_Unloaded;
    }

    public class JobEditor_OutputDirectoryModel : DataStream.WPFGUI.EditorJob.JobEditorModel_Base<RuleOutput_Directory>
    {
        /// <summary>
        /// Both commands are built on their first property read and cached.
        /// </summary>
        private RelayCommand relayCmdBrowseDirectory;
        private RelayCommand relayCmdOpenDirectory;

        //-----------------------------------------------------
        public JobEditor_OutputDirectoryModel(IJobContainer jobContainer, 
                                   RuleOutput_Directory ruleEdit) : base(jobContainer, ruleEdit) {}
        //-----------------------------------------------------
        protected override void DisposeObject() { base.DisposeObject(); }
        //--------------------------------------------------------------------------
        public RelayCommand CommandBrowseDirectory => relayCmdBrowseDirectory ?? (relayCmdBrowseDirectory =
           new RelayCommand(ActionBrowseDirectory, ActionCanBrowseDirectory));
        public RelayCommand CommandOpenDirectory => relayCmdOpenDirectory ?? (relayCmdOpenDirectory =
           new RelayCommand(ActionOpenDirectory, ActionCanOpenDirectory));
        //--------------------------------------------------------------------------
        private void ActionBrowseDirectory(object objParams)
        {
            // CheckLocation receives the rule's current path, the settings key and the Personal
            // folder as a fallback.
            MsgShowOpenFolder msg = new MsgShowOpenFolder()
            {
                Description = "Select a Folder in which to place Cleaned Files",
                SelectedPath = AppFacilities.CheckLocation(Rule.DirectoryPath, "Application/LastFileOpened", Environment.SpecialFolder.Personal),
                ShowNewFolderButton = true,
            };

            // The rule stays unchanged when SendOne returns false.
            if (ZoneApplication.Current.Mediator.SendOne(this, msg))
            {
                // Comparing with true means only an explicit confirmation proceeds.
                if (msg.Proceed == true)
                {
                    // The chosen folder is saved under the same key CheckLocation reads, so the
                    // next browse can start from it.
                    AppFacilities.UpdateLastLocation("Application/LastFileOpened", msg.SelectedPath);
                    Rule.DirectoryPath = msg.SelectedPath;
                }
            }
        }
        private bool ActionCanBrowseDirectory(object objParam) => Rule != null;
        //--------------------------------------------------------------------------
        private void ActionOpenDirectory(object objParams)
        {
            // The folder is opened from ResolvedPath, not the raw DirectoryPath the user edits.
            var msg = new MsgOpenFolder(Rule.ResolvedPath);
            ZoneApplication.Current.Mediator.SendOne(this, msg);
        }
        /// <summary>
        /// The null-conditional check keeps this false when no rule is loaded, and Directory.Exists
        /// keeps it false for paths missing on disk.
        /// </summary>
        private bool ActionCanOpenDirectory(object objParam) => !string.IsNullOrEmpty(Rule?.ResolvedPath) && Directory.Exists(Rule.ResolvedPath);
        //--------------------------------------------------------------------------
    }
}
