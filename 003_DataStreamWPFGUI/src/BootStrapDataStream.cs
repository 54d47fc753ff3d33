using System;
using DataStream.WPFGUI.Commands.Macro;
using WelmeLio.ApplicationCore.Boot.Interfaces;
using WelmeLio.ApplicationCore.WPF;
using WelmeLio.Core.Architecture.ZoneManager;
using WelmeLio.Core.MVVM.EntityRelationship.Service;

namespace DataStream.WPFGUI
{
    /// <summary>
    /// Product-specific startup: this product's services, views and main window on top of the
    /// shared WPF bootstrap.
    /// </summary>
    public class BootStrapDataStream : BootStrapWPF
    {
        public override void RegisterStartupServices()
        {
            RegisterScopedService<IAppProductService, Services.AppProductDataStreamService>();
            base.RegisterStartupServices();
        }

        public override void RegisterServices()
        {
            RegisterScopedService<WelmeLio.Core.WEB.Interface.IInternetEnvironmentService, WelmeLio.Core.WEB.Service.InternetEnvironmentService>();
            RegisterScopedService<Contract.IDataStreamResourceService, Services.DataStreamResourceService>();
            RegisterScopedService<Contract.IDataStreamWindowManagerService, Services.DataStreamWindowManagerService>();
            RegisterScopedService<WelmeLio.ApplicationCore.WPF.Interfaces.IAppVisualService, Services.DataStreamAppVisualService>();
            base.RegisterServices();
        }

        public override void RegisterViews(IViewManagerService viewManager)
        {
            viewManager.Register<WindowView.Main.WindowMainModel, WindowView.Main.WindowMain>();
            viewManager.Register<WindowView.DataBuilder.WindowDataBuilderModel, WindowView.DataBuilder.WindowDataBuilder>();
            viewManager.Register<DataApp.Shared.WPFGUI.ViewWindow.DataProfileEdit.WindowEditDataProfileModel, DataApp.Shared.WPFGUI.ViewWindow.DataProfileEdit.WindowEditDataProfile>();
            base.RegisterViews(viewManager);
        }

        /// <summary>
        /// Only one main window is kept: a later start shows the open one.
        /// </summary>
        public override void StartApplication(IViewManagerService viewManager, bool bFirstInstance, string[] astrArguments)
        {
            WindowView.Main.WindowMainModel objExisting = viewManager.FindView<WindowView.Main.WindowMainModel>(m => true);
            if (objExisting != null)
            {
                viewManager.ShowViewExisting<WindowView.Main.WindowMainModel>(objExisting);
                return;
            }
            if (bFirstInstance)
            {
                // The saved key gestures (or the defaults) go on the commands before the window
                // binds them.
                ZoneApplication.Current.Services.Locate<IAppEnvironmentService>().LoadGestures();
            }
            viewManager.ShowView<WindowView.Main.WindowMainModel>(null);
        }

        public override void CloseApplication(Exception expError, bool slaveExit)
        {
            base.CloseApplication(expError, slaveExit);
        }
    }
}
