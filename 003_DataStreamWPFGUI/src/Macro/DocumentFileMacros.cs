/*
 * Static helpers over the view manager for the main document window. One tells whether any such
 * window exists; the other shows a banner message in the window of a given model.
 */
using WelmeLio.ApplicationCore.WPF.Banner.Helper;
using WelmeLio.Core.Architecture.AsyncWorker;
using WelmeLio.Core.WPFGUI.Services.Contract;
using System.Windows;
using DataStream.WPFGUI.WindowView.Main;
using WelmeLio.Core.MVVM.EntityRelationship.Service;

namespace DataStream.WPFGUI.Macro
{
    public static class DocumentFileMacros
    {
        public static bool Document_HasWindowOpen(IViewManagerService viewManager)
        {
            // The predicate accepts every model, so any open main window counts.
            return viewManager.FindView<WindowMainModel>(m => true) != null;
        }

        public static void Document_ShowMessage(IViewManagerService viewManager, WindowMainModel mainModel, string message)
        {
            var view = viewManager.FindModelsView<WindowMain>(mainModel);
            // If the model has no window, the message is dropped without error.
            if (view != null)
            {
                BannerHelper.UpdateBannerMessage(view, message);
            }
        }
    }
}
