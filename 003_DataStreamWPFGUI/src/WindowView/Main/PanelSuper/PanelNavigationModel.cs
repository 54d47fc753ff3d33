using System.IO;
using DataStream.WPFGUI.WindowView.Main.Interface;
using DataStream.WPFGUI.WindowView.Main.PanelSuper.Model;
using WelmeLio.ApplicationCore.WPF.ViewModel;
using WelmeLio.Core.Architecture.ZoneManager;

namespace DataStream.WPFGUI.WindowView.Main.PanelSuper
{
    /// <summary>
    /// The navigation panel: the folder opened as a location.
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
            private set => SetAndNotify(ref _storeRoot, value);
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
    }
}
