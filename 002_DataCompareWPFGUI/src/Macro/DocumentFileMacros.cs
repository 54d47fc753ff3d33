/*
 * Small helpers that act on the main window through the view manager: one checks whether a main
 * window model exists, and one shows a message in that model's banner window.
 */
using WelmeLio.Core.MVVM.EntityRelationship.Service;
using DataCompare.WPFGUI.WindowView.Main.Page.Compare;
using DataCompare.WPFGUI.WindowView.Main;
using DataCompare.WPFGUI.WindowView.Main.Interface;
using WelmeLio.ApplicationCore.WPF.Banner.Interfaces;
using WelmeLio.ApplicationCore.WPF.Banner.Helper;
using DataCompare.WPFGUI.WindowView.Main.Page.Shared.PanelActivity.ActivityDirect;
using DataCompare.WPFGUI.WindowView.Main.Constant;

namespace DataCompare.WPFGUI.Macro
{
    public static class DocumentFileMacros
    {
        public static bool Document_HasWindowOpen(IViewManagerService viewManager)
        {
            WindowMainModel mainModel;

            // The predicate accepts every view, so any WindowMainModel the view manager finds
            // counts as an open window.
            mainModel = viewManager.FindView<WindowMainModel>(m => true);

            return mainModel != null;
        }

        public static void Document_ShowMessage(IViewManagerService viewManager, WindowMainModel mainModel, string message)
        {
            IBannerWindow modelBanner;

            // The banner update runs only when a banner view is found for the given model;
            // otherwise the message is dropped silently.
            modelBanner = viewManager.FindModelsView<IBannerWindow>(mainModel);
            if (modelBanner != null)
                BannerHelper.UpdateBannerMessage(modelBanner as System.Windows.Window, message);
        }
    }
}
