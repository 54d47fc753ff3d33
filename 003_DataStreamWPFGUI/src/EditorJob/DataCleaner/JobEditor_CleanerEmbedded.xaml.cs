/*
 * Embeds a data cleaner directly in a job's cleaner reference, shows it, and lets the user replace
 * it from a cleaner file or write a copy of it to one. The user control only loads its markup and
 * exposes its DataContext as the model; all the work is in the model. The model opens a handle
 * from the shared cleaner cache for its reference when it is built and again whenever the
 * reference reports its Cleaner replaced. It passes that handle to a ViewerCleanerModel, which the
 * view reaches through CleanerViewer. Import and export ask the application mediator for file
 * dialogs and remember the chosen location; disposal clears the handle.
 */
using System;
using DataApp.Shared.Engine.DataClean;
using DataApp.Shared.WPFGUI;
using DataApp.Shared.WPFGUI.EditorCleanerGroup;
using DataApp.Shared.WPFGUI.Model;
using DataStream.Engine.Job.CleanerManagement;
using DataStream.Engine.Job.Rules.OutputContainer.Shared;
using DataStream.WPFGUI.EditorJob.Interface;
using Microsoft.Win32;
using WelmeLio.Core.Architecture;
using WelmeLio.Core.Architecture.ZoneManager;
using WelmeLio.Core.MVVM.Helper;
using WelmeLio.Core.Text.Serialisation.JSON;
using WelmeLio.Core.WPFGUI.Messages;
using System.CodeDom;
using System.Data;
using System.Runtime.InteropServices.ComTypes;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;

namespace DataStream.WPFGUI.EditorJob.DataCleaner
{
    public partial class JobEditor_CleanerEmbedded : UserControl
    {
        public JobEditor_CleanerEmbedded()
        {
            InitializeComponent();
            // The handler removes itself on the first unload, so it runs at most once for this
            // subscription.
            Unloaded += Control_Unloaded;
        }

        /// <summary>
        /// A null DataContext gives null, while a DataContext of another type throws
        /// InvalidCastException.
        /// </summary>
        public JobEditor_CleanerEmbeddedModel ViewModel => (JobEditor_CleanerEmbeddedModel)DataContext;

        private void Control_Unloaded(object sender, RoutedEventArgs e)
        {
            Unloaded -= Control_Unloaded;
        }
    }

    public class JobEditor_CleanerEmbeddedModel : JobEditorModel_CleanerBase<CleanerReferenceEmbedded>, IEditorPanelCleanerRef
    {
        /// <summary>
        /// The viewer holds the current handle; the model keeps no copy of its own, and
        /// CleanerHandle reads and writes through to it.
        /// </summary>
        private readonly ViewerCleanerModel _viewerCleanerModel;
        private RelayCommand _cmdCleanerImport;
        private RelayCommand _cmdCleanerExport;

        public JobEditor_CleanerEmbeddedModel(IJobContainer jobContainer, CleanerReferenceEmbedded ruleEdit)
        : base(jobContainer, ruleEdit)
        {
            _viewerCleanerModel = new ViewerCleanerModel();
            // Rule is the reference held by the base class; the handle goes through the setter, so
            // the viewer receives it at once.
            CleanerHandle = SharedResources.OpenCleanerCache.Open(Rule);
        }

        protected override void DisposeObject()
        {
            // Passing null through the setter clears the viewer's handle and raises a change only
            // if a handle was set.
            CleanerHandle = null;
            base.DisposeObject();
        }

        public OpenCleanerHandle CleanerHandle
        {
            get => _viewerCleanerModel.CleanerHandle;
            private set
            {
                var prevValue = _viewerCleanerModel.CleanerHandle;
                var newValue = value;

                // The static Equals is true for the same reference or for two nulls, so reopening
                // the same handle raises no notification.
                if(!Equals(prevValue, newValue)) {
                    prevValue = _viewerCleanerModel.CleanerHandle;
                    _viewerCleanerModel.CleanerHandle = newValue;
                    newValue = _viewerCleanerModel.CleanerHandle;

                    RaisePropertyChanged(nameof(CleanerHandle));
                }
            }
        }

        public ViewerCleanerModel CleanerViewer => _viewerCleanerModel;

        public void RefreshCleaner()
        {
            _viewerCleanerModel.RefreshCleaner();
        }

        public ICommand CommandCleanerImport
        {
            get
            {
                // The command is built on the first read and the same instance is returned
                // afterwards, so bindings keep one object.
                return _cmdCleanerImport ??
                    (_cmdCleanerImport = new RelayCommand(ActionCleanerImport, CanCleanerImport));
            }
        }

        public ICommand CommandCleanerExport
        {
            get
            {
                return _cmdCleanerExport ??
                    (_cmdCleanerExport = new RelayCommand(ActionCleanerExport, CanCleanerExport));
            }
        }

        /// <summary>
        /// Replaces the embedded cleaner with a copy of a cleaner file; the copy stays embedded (it
        /// keeps no file name).
        /// </summary>
        private void ActionCleanerImport(object obj)
        {
            MsgShowOpenFile msgOpenFile = new MsgShowOpenFile()
            {
                Title = "Import Data Cleaner",
                Filter = "Data Cleaner (*.dataclean)|*.dataclean|All Files (*.*)|*.*",
                InitialDirectory = AppFacilities.GetLastLocation("Application/LastFileOpened", Environment.SpecialFolder.Personal)
            };
            // The file is read only when a handler took the message (SendOne returned true) and
            // the user confirmed the dialog; a cancel changes nothing.
            if (ZoneApplication.Current.Mediator.SendOne(this, msgOpenFile) && msgOpenFile.Proceed)
            {
                AppFacilities.UpdateLastLocation("Application/LastFileOpened", msgOpenFile.FileName);

                DataCleanRules cleaner = DataCleanRules.FromFile(msgOpenFile.FileName);
                cleaner.FileName = null;
                // The handle is not reopened here; OnReferenceChanged reopens it when the
                // reference reports Cleaner as changed.
                Rule.Cleaner = cleaner;
            }
        }

        private bool CanCleanerImport(object obj)
        {
            // With no reference there is nothing to import into, so the command is disabled.
            return Rule != null;
        }

        /// <summary>
        /// Writes a copy of the embedded cleaner to a cleaner file; the embedded one is unchanged.
        /// </summary>
        private void ActionCleanerExport(object obj)
        {
            MsgShowSaveFile msgSaveFile = new MsgShowSaveFile()
            {
                Title = "Export Data Cleaner",
                Filter = "Data Cleaner (*.dataclean)|*.dataclean|All Files (*.*)|*.*",
                InitialDirectory = AppFacilities.GetLastLocation("Application/LastFileOpened", Environment.SpecialFolder.Personal)
            };
            if (ZoneApplication.Current.Mediator.SendOne(this, msgSaveFile) && msgSaveFile.Proceed)
            {
                AppFacilities.UpdateLastLocation("Application/LastFileOpened", msgSaveFile.FileName);

                // The JSON round trip builds a separate DataCleanRules object, so whatever SaveAs
                // does to the instance it is called on happens to that copy and not to
                // Rule.Cleaner.
                JSON.Decode<DataCleanRules>(JSON.Encode(Rule.Cleaner)).SaveAs(msgSaveFile.FileName);
            }
        }

        private bool CanCleanerExport(object obj)
        {
            // Export is disabled when there is no reference or the reference holds no cleaner.
            return Rule?.Cleaner != null;
        }

        /// <summary>
        /// A cleaner replaced in the reference (imported, or the import undone) is shown.
        /// </summary>
        protected override void OnReferenceChanged(string propertyName)
        {
            // Changes to any other property of the reference leave the handle as it is.
            if (propertyName == nameof(CleanerReferenceEmbedded.Cleaner))
            {
                CleanerHandle = SharedResources.OpenCleanerCache.Open(Rule);
            }
        }
    }
}
