/*
 * Scans the local machine for license items and shows the result as a tree. StartLocalScan clears
 * the tree and starts one asynchronous scan through AsyncExchange over the program files, common
 * application data and roaming user data folders. Its completion callback goes through
 * ThreadSafeHandler to SyncLocalScanComplete, which fills the tree and re-enables the panel.
 * Selecting a tree node maps that node's entity to CurrentItem. Only one scan can run at a time,
 * held in _trackerCommand, and IsEnabled and HasCurrentTask both derive from that field.
 */
using LicenceTool.Engine.Actions;
using LicenceTool.Engine.Model;
using LicenseTool.ViewModel.Interface;
using LicenseTool.ViewModel.Mapper;
using LicenseTool.ViewModel.Model;
using WelmeLio.ApplicationCore.WPF.ViewModel;
using WelmeLio.Core.Architecture.Interface;
using WelmeLio.Core.Architecture.ZoneManager;
using WelmeLio.Core.MVVM.ViewModelTree;
using WelmeLio.Core.WPFGUI.Areas.Confirmation.Messages;
using System;
using System.ComponentModel;
using System.Windows.Input;

namespace LicenseTool.ViewModel.WindowModel.Main.Panel
{
    /// <summary>
    /// This is the local panel.
    /// </summary>
    public class PanelLocalModel
        : BaseComponentViewModel,
            ILicensePanel, INotifyPropertyChanged
    {
        public PanelLocalModel(ZoneBase zoneArea)
            : base(zoneArea)
        {
            _licenseItemTree = new LicenseItemTree();
            _licenseItemTree.CurrentNodeChanged += _licenseItemTree_CurrentNodeChanged;
        }

        protected override void DisposeObject()
        {
            _licenseItemTree.CurrentNodeChanged -= _licenseItemTree_CurrentNodeChanged;

            base.DisposeObject();
        }

        private readonly LicenseItemTree _licenseItemTree;
        private ILicenseItem _licenseItem;

        public LicenseItemTree LicenseTree => _licenseItemTree;

        public ILicenseItem CurrentItem
        {
            get => _licenseItem;
            set => SetAndNotify(ref _licenseItem, value);
        }

        private ITracker _trackerCommand;
        /// <summary>
        /// False while a scan is running; WindowMainModel's CanLocalScan makes the same test
        /// through HasCurrentTask.
        /// </summary>
        public bool IsEnabled => _trackerCommand == default; 

        /// <summary>
        /// Set by the first completed scan, whether it succeeded or not, so later calls without
        /// forceScan do not scan again.
        /// </summary>
        private bool _initialised;

        public void StartLocalScan(bool forceScan)
        {
            // A call made while a scan is running is ignored, even with forceScan. Example: the
            // first showing calls StartLocalScan(false) and scans; a later showing skips this
            // block until a forced scan is requested.
            if ((_trackerCommand == default) && (!_initialised || forceScan))
            {
                _licenseItemTree.Children.Clear();

                _trackerCommand = AsyncExchange.StartLocalScan(
                    GetProgramFilesDirectory(),
                    GetProgramDataDirectory(),
                    GetUserDataDirectory(),
                    AppEnvironment.GetCompanyPathName(),
                    (tracker) =>
                    {
                        ThreadSafeHandler(SyncLocalScanComplete, tracker);
                    }
                );

                RaisePropertyChanged(nameof(IsEnabled));
            }
        }

        public bool HasCurrentTask()
        {
            return _trackerCommand != default;
        }

        private void _licenseItemTree_CurrentNodeChanged(BoundTreeRoot<LicenseItemEntity> sender, WelmeLio.Core.MVVM.ViewModelTree.Events.BoundTreeNodeChangeEventArgs<LicenseItemEntity> args)
        {
            if (args.Item?.Model is LicenseItemEntity model)
            {
                CurrentItem = MachineRefViewMapper.ResolveModel(model);
            }
        }

        private void SyncLocalScanComplete(ITracker<LocalScanResult> tracker)
        {
            // A tracker that is not the current one is ignored, so a late callback cannot clear
            // the busy state or rewrite the tree.
            if (tracker != _trackerCommand)
                return;

            // The busy state is cleared before Result is read, so a failing scan still re-enables
            // the panel.
            _trackerCommand = default;
            _initialised = true;

            try
            {
                LocalScanResult output = tracker.Result;

                if (output.LocalMachine != default)
                {
                    MachineRefMapper.UpdateTree(output.LocalMachine, _licenseItemTree);
                    _licenseItemTree.ExpandFirstLayers(2);
                }
            }
            catch (Exception error)
            {
                ShowAsyncError(error);
            }

            RaisePropertyChanged(nameof(IsEnabled));
            // Makes WPF re-query CanExecute, so command buttons pick up the cleared busy state.
            CommandManager.InvalidateRequerySuggested();
        }

        string GetProgramFilesDirectory()
        {
            return Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles);
        }

        string GetProgramDataDirectory()
        {
            return Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
        }

        string GetUserDataDirectory()
        {
            return Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
        }

        private void ShowAsyncError(Exception error)
        {
            MsgShowMessage message = new()
            {
                Name = "Action Error",
                Message = $"Apologies but an error occurred: {error.Message}"
            };

            ZoneApplication.Current.Mediator.SendOne(this, message);
        }
    }
}
