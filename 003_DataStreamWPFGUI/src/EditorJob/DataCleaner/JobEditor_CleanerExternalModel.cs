/*
 * Points a job at a cleaner stored in its own file and shows that cleaner. The model opens a
 * handle from the shared cache for its reference when it is built and after each file choice, then
 * passes it to a ViewerCleanerModel. Every handle change raises both CleanerHandle and
 * HaveCleaner, so bindings that depend on whether a cleaner is loaded update together. The open
 * command takes an existing path as its parameter or else asks the mediator for a file dialog; a
 * second command asks the mediator to show the folder of the reference's resolved path. Disposal
 * clears the handle.
 */
using DataApp.Shared.WPFGUI;
using DataApp.Shared.WPFGUI.EditorCleanerGroup;
using DataApp.Shared.WPFGUI.Model;
using DataStream.Engine.Job.CleanerManagement;
using DataStream.WPFGUI.EditorJob.Interface;
using WelmeLio.Core.Architecture;
using WelmeLio.Core.MVVM.Extensions;
using WelmeLio.Core.MVVM.Helper;
using WelmeLio.Core.WPFGUI.Messages;
using System;
using System.IO;
using System.Windows.Input;
using DCT = DataApp.Shared.WPFGUI.EditorCleanerGroup.ViewerCleanerModel.DisplayContent;
using WelmeLio.Core.Architecture.ZoneManager;

namespace DataStream.WPFGUI.EditorJob.DataCleaner
{
    public class JobEditor_CleanerExternalModel : JobEditorModel_CleanerBase<CleanerReferenceExternal>, IEditorPanelCleanerRef
    {
        private readonly ViewerCleanerModel _viewerCleanerModel;
        private RelayCommand _cmdCleanerOpen;
        private RelayCommand _cmdOpenDirectory;

        public JobEditor_CleanerExternalModel(IJobContainer jobContainer, CleanerReferenceExternal ruleEdit)
        : base(jobContainer, ruleEdit)
        {
            _viewerCleanerModel = new ViewerCleanerModel();
            CleanerHandle = SharedResources.OpenCleanerCache.Open(Rule);
        }

        protected override void DisposeObject()
        {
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

                if(!Equals(prevValue, newValue)) {
                    prevValue = _viewerCleanerModel.CleanerHandle;
                    _viewerCleanerModel.CleanerHandle = newValue;
                    newValue = _viewerCleanerModel.CleanerHandle;

                    RaisePropertyChanged(nameof(CleanerHandle));
                    // HaveCleaner is read from the viewer and raises no change of its own, so it
                    // is announced here together with the handle.
                    RaisePropertyChanged(nameof(HaveCleaner));
                }
            }
        }

        public ViewerCleanerModel CleanerViewer => _viewerCleanerModel;

        public bool HaveCleaner => _viewerCleanerModel.HaveCleaner;

        public void RefreshCleaner()
        {
            _viewerCleanerModel.RefreshCleaner();
        }

        public ICommand CommandCleanerOpen
        {
            get
            {
                return _cmdCleanerOpen ??
                    (_cmdCleanerOpen = new RelayCommand(ActionCleanerOpen, CanCleanerOpen));
            }
        }

        public RelayCommand CommandOpenDirectory
        {
            get
            {
                return _cmdOpenDirectory ??
                    (_cmdOpenDirectory = new RelayCommand(ActionOpenDirectory, ActionCanOpenDirectory));
            }
        }

        private void ActionCleanerOpen(object objParams)
        {
            // When the command parameter does not name an existing file, the user picks one
            // instead; File.Exists returns false for an empty string.
            if(!File.Exists(objParams.GetParameter<string>(string.Empty))) {
                var msgOpenFile = new MsgShowOpenFile() {
                    Title = "Open Data Cleaner",
                    Filter = "Data Cleaner (*.dataclean)|*.dataclean|All Files (*.*)|*.*",
                    InitialDirectory = AppFacilities.GetLastLocation("Application/LastFileOpened", Environment.SpecialFolder.Personal)
                };

                if(ZoneApplication.Current.Mediator.SendOne(this, msgOpenFile) && msgOpenFile.Proceed) {
                    AppFacilities.UpdateLastLocation("Application/LastFileOpened", msgOpenFile.FileName);
                    // FileName is set before Open, so the cache opens the newly chosen file; a
                    // cancelled dialog leaves both the name and the handle unchanged.
                    Rule.FileName = msgOpenFile.FileName;

                    CleanerHandle = SharedResources.OpenCleanerCache.Open(Rule);
                }
            } else {
                // The parameter is read again here, and the existing path is taken without a
                // dialog.
                Rule.FileName = objParams.GetParameter<string>(string.Empty);
                CleanerHandle = SharedResources.OpenCleanerCache.Open(Rule);
            }
        }

        private bool CanCleanerOpen(object objParams)
        {
            // The command is always enabled, because the action covers both a given path and no
            // path.
            return true;
        }

        private void ActionOpenDirectory(object objParams)
        {
            var msgOpenFolder = new MsgOpenFolder(Rule.ResolvedPath);
            ZoneApplication.Current.Mediator.SendOne(this, msgOpenFolder);
        }

        private bool ActionCanOpenDirectory(object objParam)
        {
            // The command is disabled without a reference or a resolved path, and stays disabled
            // unless that path is an existing directory; Directory.Exists is false for a path that
            // names a file.
            if(string.IsNullOrEmpty(Rule?.ResolvedPath)) {
                return false;
            }

            return Directory.Exists(Rule.ResolvedPath);
        }
    }
}
