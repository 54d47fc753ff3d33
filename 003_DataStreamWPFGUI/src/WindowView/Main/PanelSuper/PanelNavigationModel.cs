using System.IO;
using DataStream.WPFGUI.WindowView.Main.Interface;
using DataStream.WPFGUI.WindowView.Main.PanelSuper.Model;
using DataStream.WPFGUI.WindowView.Main.PanelSuper.Model.Events;
using WelmeLio.ApplicationCore.WPF.ViewModel;
using WelmeLio.Core.Architecture.ZoneManager;

namespace DataStream.WPFGUI.WindowView.Main.PanelSuper
{
    /// <summary>
    /// The navigation panel: the folder opened as a location, whose files open as documents.
    /// </summary>
    public class PanelNavigationModel : BaseComponentViewModel, ISuperPanel
    {
        private StoreTreeRoot _storeRoot;

        public PanelNavigationModel(ZoneBase modelZone) : base(modelZone)
        {
        }

        public StoreTreeRoot StoreRoot
        {
            get => _storeRoot;
            private set
            {
                if (_storeRoot != null)
                    _storeRoot.SelectedFileChanged -= StoreRoot_SelectedFileChanged;
                if (SetAndNotify(ref _storeRoot, value) && _storeRoot != null)
                    _storeRoot.SelectedFileChanged += StoreRoot_SelectedFileChanged;
            }
        }

        protected override void DisposeObject()
        {
            StoreRoot = null;
            base.DisposeObject();
        }

        /// <summary>
        /// False (nothing opened) when the folder does not exist.
        /// </summary>
        public bool Location_Open(string rootPath)
        {
            if (!Directory.Exists(rootPath))
                return false;

            StoreRoot = new StoreTreeRoot(rootPath);
            return true;
        }

        /// <summary>
        /// A file chosen in the panel opens as a document (a Job, a Cleaner or a data file).
        /// </summary>
        private void StoreRoot_SelectedFileChanged(StoreTreeRoot sender, FileChangeEventArgs args)
        {
            if (!string.IsNullOrEmpty(args.FilePath))
                Zone.Locate<IDocumentContainer>()?.Document_Open(args.FilePath);
        }
    }
}
