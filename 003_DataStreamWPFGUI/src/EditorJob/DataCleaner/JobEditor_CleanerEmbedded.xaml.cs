using DataApp.Shared.WPFGUI;
using DataApp.Shared.WPFGUI.EditorCleanerGroup;
using DataApp.Shared.WPFGUI.Model;
using DataStream.Engine.Job.CleanerManagement;
using DataStream.Engine.Job.Rules.OutputContainer.Shared;
using DataStream.WPFGUI.EditorJob.Interface;
using Microsoft.Win32;
using WelmeLio.Core.Architecture;
using WelmeLio.Core.MVVM.Helper;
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
            Unloaded += Control_Unloaded;
        }

        public JobEditor_CleanerEmbeddedModel ViewModel => (JobEditor_CleanerEmbeddedModel)DataContext;

        private void Control_Unloaded(object sender, RoutedEventArgs e)
        {
            Unloaded -= Control_Unloaded;
        }
    }

    /// <summary>
    /// Editor panel for a data cleaner stored inside the job, showing it through a shared viewer
    /// model.
    /// </summary>
    public class JobEditor_CleanerEmbeddedModel : JobEditorModel_CleanerBase<CleanerReferenceEmbedded>, IEditorPanelCleanerRef
    {
        private readonly ViewerCleanerModel _viewerCleanerModel;
        private RelayCommand _cmdCleanerImport;
        private RelayCommand _cmdCleanerExport;

        public JobEditor_CleanerEmbeddedModel(IJobContainer jobContainer, CleanerReferenceEmbedded ruleEdit)
        : base(jobContainer, ruleEdit)
        {
            _viewerCleanerModel = new ViewerCleanerModel();
            // Opens the cleaner through the shared cache so the viewer has content as soon as the
            // panel appears.
            CleanerHandle = SharedResources.OpenCleanerCache.Open(Rule);
        }

        /// <summary>
        /// Clearing the handle before base disposal detaches the viewer from the cached cleaner.
        /// </summary>
        protected override void DisposeObject()
        {
            CleanerHandle = null;
            base.DisposeObject();
        }

        /// <summary>
        /// The viewer model holds the handle; this property only forwards it and raises change
        /// notification when it differs.
        /// </summary>
        public OpenCleanerHandle CleanerHandle
        {
            get => _viewerCleanerModel.CleanerHandle;
            private set
            {
                var prevValue = _viewerCleanerModel.CleanerHandle;
                var newValue = value;

                // Reassigning the same handle raises no notification.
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

        private void ActionCleanerImport(object obj)
        {
        }

        /// <summary>
        /// Always false, so the import command stays disabled.
        /// </summary>
        private bool CanCleanerImport(object obj)
        {
            return false;
        }

        private void ActionCleanerExport(object obj)
        {
        }

        /// <summary>
        /// Always false, so the export command stays disabled.
        /// </summary>
        private bool CanCleanerExport(object obj)
        {
            return false;
        }

        protected override void OnReferenceChanged(string propertyName)
        {
        }
    }
}
