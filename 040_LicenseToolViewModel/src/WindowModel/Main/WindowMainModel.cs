/*
 * Main window view model that switches between three panels and exposes the commands that act on
 * them. The instruction, local and stored panels are created once in the constructor and reused.
 * PanelCurrent holds the panel that is shown, and changing it raises change notices for the
 * Showing flags and LocationName. Every command property creates its RelayCommand on first read
 * and caches it. The scan, load, store, fetch and apply commands also have CanExecute tests on
 * which panel is current and whether a panel is busy. Showing the local or stored panel starts an
 * unforced load, while the explicit commands force a fresh run.
 */
using LicenseTool.ViewModel.Interface;
using LicenseTool.ViewModel.Mapper;
using LicenseTool.ViewModel.WindowModel.Main.Panel;
using WelmeLio.ApplicationCore.WPF.Areas.About.Messages;
using WelmeLio.ApplicationCore.WPF.Areas.ManageLicense.Messages;
using WelmeLio.ApplicationCore.WPF.ViewModel;
using WelmeLio.Core.MVVM.Helper;
using System.Windows.Input;

namespace LicenseTool.ViewModel.WindowModel.Main
{
    /// <summary> Main window model for the License Tool application.</summary>
    public class WindowMainModel
        : BaseWindowViewModel
    {
        public WindowMainModel()
            : base(WelmeLio.Core.Architecture.ZoneManager.ZoneApplication.Current)
        {
            _panelInstruction = new PanelInstructionModel(Zone);
            _panelLocal = new PanelLocalModel(Zone);
            _panelStored = new PanelStoredModel(Zone);

            // The window starts on the instruction panel, so no scan or load runs until another
            // panel is shown.
            PanelCurrent = _panelInstruction;
        }

        string _strInstanceTitle = "Mara's License Tool";

        public string InstanceTitle
        {
            get => _strInstanceTitle;
            set => SetAndNotify(ref _strInstanceTitle, value);
        }

        /// <summary>
        /// Computed from PanelCurrent; because this property has no setter, the PanelCurrent setter
        /// raises its change notice.
        /// </summary>
        public string LocationName => PanelViewMapper.ResolveTitle(PanelCurrent);

        #region Command Members

        /// <summary>
        /// Backing fields for the lazily created commands; each stays null until its property is
        /// first read.
        /// </summary>
        RelayCommand _cmdShowInstruction;
        RelayCommand _cmdShowLocal;
        RelayCommand _cmdShowFiled;
        RelayCommand _cmdLocalScan;
        RelayCommand _cmdStoredLoad;
        RelayCommand _cmdLocalStore;
        RelayCommand _cmdTokenFetch;
        RelayCommand _cmdTokenApply;

        public RelayCommand CommandShowInstruction
        {
            get
            {
                // Created on first read and cached, so the view always binds the same command
                // instance.
                return _cmdShowInstruction ?? (
                    _cmdShowInstruction = new RelayCommand(ActionShowInstruction));
            }
        }

        public RelayCommand CommandShowLocal
        {
            get
            {
                return _cmdShowLocal ?? (
                    _cmdShowLocal = new RelayCommand(ActionShowLocal));
            }
        }

        public RelayCommand CommandShowFiled
        {
            get
            {
                return _cmdShowFiled ?? (
                    _cmdShowFiled = new RelayCommand(ActionShowFiled));
            }
        }

        public RelayCommand CommandLocalScan
        {
            get
            {
                return _cmdLocalScan ?? (
                    _cmdLocalScan = new RelayCommand(ActionLocalScan, CanLocalScan));
            }
        }

        public RelayCommand CommandStoredLoad
        {
            get
            {
                return _cmdStoredLoad ?? (
                    _cmdStoredLoad = new RelayCommand(ActionStoredLoad, CanStoredLoad));
            }
        }

        public RelayCommand CommandLocalStore
        {
            get
            {
                return _cmdLocalStore ?? (
                    _cmdLocalStore = new RelayCommand(ActionLocalStore, CanLocalStore));
            }
        }

        public RelayCommand CommandTokenFetch
        {
            get
            {
                return _cmdTokenFetch ?? (
                    _cmdTokenFetch = new RelayCommand(ActionTokenFetch, CanTokenFetch));
            }
        }

        public RelayCommand CommandTokenApply
        {
            get
            {
                return _cmdTokenApply ?? (
                    _cmdTokenApply = new RelayCommand(ActionTokenApply, CanTokenApply));
            }
        }

        RelayCommand _cmdShowAbout;

        public ICommand CommandActionAbout
        {
            // About and license management are not handled here; they are sent through the zone
            // with SendOneBubble as messages.
            get { return _cmdShowAbout ?? (_cmdShowAbout = new RelayCommand(ActionAbout)); }
        }

        RelayCommand _cmdShowLicenseManage;

        public ICommand CommandActionManageLicenses
        {
            get { return _cmdShowLicenseManage ?? (_cmdShowLicenseManage = new RelayCommand(ActionManageLicenses)); }
        }

        private void ActionShowInstruction(object obj)
        {
            PanelCurrent = _panelInstruction;
        }

        private void ActionShowLocal(object obj)
        {
            // Unforced: the first showing scans, and later showings keep the existing tree.
            _panelLocal.StartLocalScan(false);
            PanelCurrent = _panelLocal;
        }

        private void ActionShowFiled(object obj)
        {
            // Unforced, so the store loads again on each showing until a local store has
            // completed, because the stored panel sets its _initialised flag only then.
            _panelStored.StartStoredLoad(false);
            PanelCurrent = _panelStored;
        }

        private void ActionLocalScan(object objParam)
        {
            _panelLocal.StartLocalScan(true);
        }
        private bool CanLocalScan(object objParam)
        {
            // Enabled only while the local panel is shown and has no scan running.
            if (!(PanelCurrent is PanelLocalModel panelLocal))
                return false;

            return !_panelLocal.HasCurrentTask();
        }


        private void ActionLocalStore(object objParam)
        {
            // Stores a fresh scan of this machine into the Store subdirectory, then switches to
            // the stored panel to show the result.
            _panelStored.StartLocalStore(true);
            PanelCurrent = PanelStored;
        }
        private bool CanLocalStore(object objParam)
        {
            // Offered from the local panel; this test checks the local panel's scan, while
            // StartLocalStore itself checks the stored panel's operations.
            if (!(PanelCurrent is PanelLocalModel panelLocal))
                return false;

            return !_panelLocal.HasCurrentTask();
        }

        private void ActionStoredLoad(object objParam)
        {
            _panelStored.StartStoredLoad(true);
        }
        private bool CanStoredLoad(object objParam)
        {
            if (!(PanelCurrent is PanelStoredModel panelStored))
                return false;

            return !_panelLocal.HasCurrentTask();
        }

        private void ActionTokenFetch(object objParam)
        {
            _panelStored.StartTokenFetch();
        }
        private bool CanTokenFetch(object objParam)
        {
            if (!(PanelCurrent is PanelStoredModel panelStored))
                return false;
            // A selected item is required; StartTokenFetch also needs a machine node above the
            // selected leaf, otherwise it does nothing.
            if (_panelStored.CurrentItem == default)
                return false;

            return !_panelStored.HaveCurrentTasks();
        }

        private void ActionTokenApply(object objParam)
        {
            _panelStored.StartTokenApply();
        }
        private bool CanTokenApply(object objParam)
        {
            // Needs a selected item, although StartTokenApply itself works on the whole Store
            // subdirectory.
            if (!(PanelCurrent is PanelStoredModel panelStored))
                return false;
            if (_panelStored.CurrentItem == default)
                return false;

            return !_panelStored.HaveCurrentTasks();
        }

        private void ActionAbout(object obj)
        {
            Zone.SendOneBubble(this, new MsgShowAbout());
        }

        private void ActionManageLicenses(object obj)
        {
            Zone.SendOneBubble(this, new MsgShowManageLicenses());
        }

        #endregion

        #region Component Members

        private ILicensePanel _panelCurrent;
        private readonly PanelInstructionModel _panelInstruction;
        private readonly PanelLocalModel _panelLocal;
        private readonly PanelStoredModel _panelStored;

        public ILicensePanel PanelCurrent
        {
            get => _panelCurrent;
            set
            {
                // Notices are raised only on an actual change, so selecting the current panel
                // again raises nothing.
                if (SetAndNotify(ref _panelCurrent, value))
                {
                    RaisePropertyChanged(nameof(ShowingInstruction));
                    RaisePropertyChanged(nameof(ShowingLocal));
                    RaisePropertyChanged(nameof(ShowingStored));
                    
                    RaisePropertyChanged(nameof(LocationName));
                }
            }
        }

        public bool ShowingInstruction
        {
            get => _panelCurrent is PanelInstructionModel;
            // Setting a flag to true shows that panel; setting it to false leaves no panel shown,
            // and LocationName is then resolved for null.
            set => PanelCurrent = value
                ? _panelInstruction
                : null;
        }

        public bool ShowingLocal
        {
            get => _panelCurrent is PanelLocalModel;
            set => PanelCurrent = value
                ? _panelLocal
                : null;
        }

        public bool ShowingStored
        {
            get => _panelCurrent is PanelStoredModel;
            set => PanelCurrent = value
                ? _panelStored
                : null;
        }

        /// <summary>
        /// Internal accessors for the panels; ActionLocalStore uses PanelStored to switch panels.
        /// </summary>
        internal PanelLocalModel PanelLocal => _panelLocal;
        internal PanelStoredModel PanelStored => _panelStored;

        #endregion

        public bool ConfirmClose()
        {
            // Always allows the window to close, even while panel operations are running.
            return true;
        }
    }
}
