/*
 * Shows the license items kept in the application's Store subdirectory as a tree and runs the
 * operations on that store: loading it, storing a scan of the local machine into it, running
 * online license checks for the selected machine and applying stored tokens. Each start method
 * adds its tracker to _trackers, and its completion handler, reached through ThreadSafeHandler,
 * removes it. The panel is busy while the set is non-empty, and every start method does nothing
 * while busy. When the last online check completes, the store is reloaded with a forced
 * StartStoredLoad.
 */
using LicenceTool.Engine.Actions;
using LicenceTool.Engine.Macro;
using LicenceTool.Engine.Model;
using LicenseTool.ViewModel.Interface;
using LicenseTool.ViewModel.Mapper;
using LicenseTool.ViewModel.Model;
using WelmeLio.ApplicationCore.WPF.Interfaces;
using WelmeLio.ApplicationCore.WPF.ViewModel;
using WelmeLio.Core.Architecture.Interface;
using WelmeLio.Core.Architecture.ZoneManager;
using WelmeLio.Core.MVVM.ViewModelTree;
using WelmeLio.Core.WPFGUI.Areas.Confirmation.Messages;
using WelmeLio.Internal.Descriptor.API.Model.OnlineV1;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Input;

namespace LicenseTool.ViewModel.WindowModel.Main.Panel
{
    /// <summary>
    /// This is the stored panel.
    /// </summary>
    public class PanelStoredModel
        : BaseComponentViewModel,
            ILicensePanel, INotifyPropertyChanged
    {
        public PanelStoredModel(ZoneBase zoneArea)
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
        /// <summary>
        /// The leaf selected last in the tree, kept so StartTokenFetch can search upward from it
        /// for its machine; null until a node is selected.
        /// </summary>
        private BoundTreeLeaf<LicenceTool.Engine.Model.LicenseItemEntity> _treeLeafCurrent;
        private ILicenseItem _licenseItem;

        public LicenseItemTree LicenseTree => _licenseItemTree;

        public ILicenseItem CurrentItem
        {
            get => _licenseItem;
            // Changed only by tree selection; it keeps the last resolved item when a newly
            // selected node has no LicenseItemEntity model.
            private set => SetAndNotify(ref _licenseItem, value);
        }

        /// <summary>
        /// Holds one entry per running operation; several online checks can be in flight at once,
        /// so a count rather than a single field decides IsEnabled.
        /// </summary>
        private readonly HashSet<ITracker> _trackers = new();
        public bool IsEnabled => _trackers.Count == 0;

        /// <summary>
        /// Set only by SyncLocalStoreComplete; a stored load alone does not set it, so
        /// StartStoredLoad(false) loads again on each call until a local store has completed.
        /// </summary>
        private bool _initialised;

        public void StartStoredLoad(bool forceScan)
        {
            if (!HaveCurrentTasks() && (!_initialised || forceScan))
            {
                // Cleared before the load starts, so the tree stays empty until
                // SyncStoredLoadComplete rebuilds it from the machines in the result.
                _licenseItemTree.Children.Clear();

                _trackers.Add(AsyncExchange.StartStoredLoad(
                    AppEnvironment.MakeApplicationSubDirectory("Store"),
                    (tracker) =>
                    {
                        ThreadSafeHandler(SyncStoredLoadComplete, tracker);
                    })
                );

                RaisePropertyChanged(nameof(IsEnabled));
            }
        }

        public void StartLocalStore(bool forceScan)
        {
            // Unlike StartStoredLoad, this does not clear the tree; SyncLocalStoreComplete passes
            // the scanned machine to MachineRefMapper.UpdateTree along with the existing tree.
            if (!HaveCurrentTasks() && (!_initialised || forceScan))
            {
                _trackers.Add(AsyncExchange.StartLocalStore(
                    GetProgramFilesDirectory(),
                    GetProgramDataDirectory(),
                    GetUserDataDirectory(),
                    AppEnvironment.GetCompanyPathName(),
                    AppEnvironment.MakeApplicationSubDirectory("Store"),
                    (tracker) =>
                    {
                        ThreadSafeHandler(SyncLocalStoreComplete, tracker);
                    })
                );

                RaisePropertyChanged(nameof(IsEnabled));
            }
        }

        public void StartTokenFetch()
        {
            if (!HaveCurrentTasks())
            {
                if (_treeLeafCurrent != default)
                {
                    // Searches from the selected leaf for a parent whose model is a
                    // MachineRefEntity, so a selection below a machine still checks for that
                    // machine; if no such node is found, nothing starts.
                    var leafMachineRef = _treeLeafCurrent.FindParent(
                        (leaf) => leaf.Model is MachineRefEntity);

                    if (leafMachineRef?.Model is MachineRefEntity machineRef)
                    {
                        var onlineService = ZoneApplication.Current.Services.Locate<IAppOnlineInteractiveService>();

                        // The requests are built from the machine; an empty list starts nothing
                        // and leaves the panel enabled.
                        var requests = ScanOperation.MakeLicenseCheckCommands(machineRef);

                        // One online check is started per request. Each gets its own tracker, and
                        // the panel stays busy until every one has completed. A check that could
                        // not be started gives no tracker and is not waited for.
                        foreach (var request in requests)
                        { 
                            var trackerCheck = onlineService.StartLicenseCheck(
                                request,
                                (tracker) =>
                                {
                                    ThreadSafeHandler(SyncLicenseCheckComplete, tracker);
                                });

                            if (trackerCheck != null)
                                _trackers.Add(trackerCheck);
                        }

                        RaisePropertyChanged(nameof(IsEnabled));
                    }
                }
               
            }
        }

        public void StartTokenApply()
        {
            if (!HaveCurrentTasks())
            {
                // Applies stored tokens from the same Store subdirectory; its completion only
                // clears the busy state and does not reload the tree.
                _trackers.Add(AsyncExchange.StartStoredApply(
                    AppEnvironment.MakeApplicationSubDirectory("Store"),
                    (tracker) =>
                    {
                        ThreadSafeHandler(SyncStoredApplyComplete, tracker);
                    })
                );

                RaisePropertyChanged(nameof(IsEnabled));
            }
        }

        public bool HaveCurrentTasks()
        {
            return _trackers.Count != 0;
        }

        private void _licenseItemTree_CurrentNodeChanged(BoundTreeRoot<LicenseItemEntity> sender, WelmeLio.Core.MVVM.ViewModelTree.Events.BoundTreeNodeChangeEventArgs<LicenseItemEntity> args)
        {
            _treeLeafCurrent = args.Item;

            if (_treeLeafCurrent?.Model is LicenseItemEntity model)
            {
                CurrentItem = MachineRefViewMapper.ResolveModel(model);
            }
        }

        private void SyncStoredLoadComplete(ITracker<StoredLoadResult> tracker)
        {
            // Remove returns false for a tracker that is not in the set, so stale or repeated
            // callbacks change nothing.
            if (_trackers.Remove(tracker))
            {
                try
                {
                    // A null result, a null machine list or an empty one leaves the tree as
                    // StartStoredLoad cleared it, and no expansion happens.
                    if (tracker.Result?.LocalMachines != null 
                        && tracker.Result.LocalMachines.Any())
                    {
                        foreach(var machine in tracker.Result.LocalMachines)
                        {
                            MachineRefMapper.UpdateTree(machine, _licenseItemTree);
                        }

                        _licenseItemTree.ExpandFirstLayers(2);
                    }
                }
                catch (Exception error)
                {
                    ShowAsyncError(error);
                }

                RaisePropertyChanged(nameof(IsEnabled)); 
            }
            
        }

        private void SyncLocalStoreComplete(ITracker<LocalStoreResult> tracker)
        {
            if (_trackers.Remove(tracker))
            { 
                // Set before the result is read, so a failed store still counts as done for later
                // unforced calls.
                _initialised = true;

                try
                {
                    // Any exception from reading the result or updating the tree is caught below
                    // and shown as a message.
                    MachineRefMapper.UpdateTree(tracker.Result.LocalMachine, _licenseItemTree);
                    _licenseItemTree.ExpandFirstLayers(2);
                }
                catch (Exception error)
                {
                    ShowAsyncError(error);
                }

                RaisePropertyChanged(nameof(IsEnabled));
                CommandManager.InvalidateRequerySuggested();
            }
        }

        private void SyncLicenseCheckComplete(ITracker<LicenseCheckResponse> tracker)
        {
            if (_trackers.Remove(tracker))
            {
                try
                {
                    // Writes the returned execution token under its product code into the Store
                    // subdirectory; a failing check or write is reported, and the other checks
                    // carry on.
                    ScanOperation.StoreToken(
                        AppEnvironment.MakeApplicationSubDirectory("Store"),
                        tracker.Result.ProductCode, 
                        tracker.Result.ExecutionToken);
                }
                catch (Exception error)
                {
                    ShowAsyncError(error);
                }

                RaisePropertyChanged(nameof(IsEnabled));
                CommandManager.InvalidateRequerySuggested();
            }

            // This runs for every callback, including ignored ones: once no operation is left, a
            // forced StartStoredLoad clears the tree and reloads the store so the new tokens
            // appear. Example: with three checks started, the first two completions leave two and
            // then one tracker, and the third reaches zero and triggers the reload.
            if (_trackers.Count == 0)
            {
                StartStoredLoad(true);
            }
        }
            
        private void SyncStoredApplyComplete(ITracker<StoredApplyResult> tracker)
        {
            if (_trackers.Remove(tracker))
            { 
                RaisePropertyChanged(nameof(IsEnabled));
                CommandManager.InvalidateRequerySuggested();
            }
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
