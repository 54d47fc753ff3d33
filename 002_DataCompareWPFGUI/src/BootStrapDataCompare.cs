/*
 * Sets up the DataCompare WPF application on top of the shared WPF bootstrap. It registers the
 * product service, then the engine and GUI services, then pairs each view model type with its view
 * class. Last, it opens the main window. Each override adds its own registrations first and only
 * then calls the base implementation, so these entries are in place before the standard ones are
 * added. StartApplication relies on the view registrations, because it asks the view manager for a
 * main window by its model type.
 */
using WelmeLio.ApplicationCore.Boot.Interfaces;
using WelmeLio.ApplicationCore.WPF;
using WelmeLio.Core.MVVM.EntityRelationship.Service;
using System;

namespace DataCompare.WPFGUI
{
    public class BootStrapDataCompare : BootStrapWPF
    {
        /// <summary>
        /// Only the product service is added here, ahead of the base startup registrations.
        /// </summary>
        public override void RegisterStartupServices()
        {
            // Register product service
            RegisterScopedService<IAppProductService, Services.AppProductDataCompareService>();
            // Register standard services
            base.RegisterStartupServices();
        }

        public override void RegisterServices()
        {
            // Engine Services
            RegisterScopedService<WelmeLio.Core.WEB.Interface.IInternetEnvironmentService, WelmeLio.Core.WEB.Service.InternetEnvironmentService>();
            // The licence service lives in the engine assembly, but the GUI container registers it
            // as scoped like every other service in this method.
            RegisterScopedService<DataCompare.Engine.Contract.IDataCompareLicenseService, DataCompare.Engine.Services.DataCompareLicenseService>();
            // GUI Services
            RegisterScopedService<WPFGUI.Contract.IDataCompareResourceService, WPFGUI.Services.DataCompareResourceService>();
            RegisterScopedService<WPFGUI.Contract.IDataCompareWindowManagerService, WPFGUI.Services.DataCompareWindowManagerService>();
            // WindowOptionsModel looks up IAppVisualService after saving options and calls
            // ApplyCurrentTheme, so this mapping decides how a changed colour theme or mode is
            // applied.
            RegisterScopedService<WelmeLio.ApplicationCore.WPF.Interfaces.IAppVisualService, WPFGUI.Services.DataCompareAppVisualService>();
            // Register standard services
            base.RegisterServices();
        }

        /// <summary>
        /// Each Register call ties a view model type to the view class the manager builds for it.
        /// ShowView&lt;WindowMainModel&gt; in StartApplication can create a window only because the
        /// first pair below exists.
        /// </summary>
        public override void RegisterViews(IViewManagerService viewManager)
        {
            // Data Compare
            viewManager.Register<DataCompare.WPFGUI.WindowView.Main.WindowMainModel, DataCompare.WPFGUI.WindowView.Main.WindowMain>();
            // WindowOptions casts its DataContext to WindowOptionsModel, so this pairing must stay
            // in step with that cast.
            viewManager.Register<DataCompare.WPFGUI.WindowView.Options.WindowOptionsModel, DataCompare.WPFGUI.WindowView.Options.WindowOptions>();
            // Data Compare pages and panels, shown inside the main window
            viewManager.Register<DataCompare.WPFGUI.WindowView.Main.Page.Start.PageStartModel, DataCompare.WPFGUI.WindowView.Main.Page.Start.PageStart>();
            viewManager.Register<DataCompare.WPFGUI.WindowView.Main.Page.Compare.PageCompareModel, DataCompare.WPFGUI.WindowView.Main.Page.Compare.PageCompare>();
            viewManager.Register<DataCompare.WPFGUI.WindowView.Main.Page.Shared.Panel.PanelStartModel, DataCompare.WPFGUI.WindowView.Main.Page.Shared.Panel.PanelStart>();
            viewManager.Register<DataCompare.WPFGUI.WindowView.Main.Page.Shared.Panel.PanelDocumentModel, DataCompare.WPFGUI.WindowView.Main.Page.Shared.Panel.PanelDocument>();
            viewManager.Register<DataCompare.WPFGUI.WindowView.Main.Page.Shared.PanelActivity.ActivityFixed.PanelActivityMapModel, DataCompare.WPFGUI.WindowView.Main.Page.Shared.PanelActivity.ActivityFixed.PanelActivityMap>();
            viewManager.Register<DataCompare.WPFGUI.WindowView.Main.Page.Shared.PanelActivity.ActivityFixed.PanelActivityNavigateModel, DataCompare.WPFGUI.WindowView.Main.Page.Shared.PanelActivity.ActivityFixed.PanelActivityNavigate>();
            viewManager.Register<DataCompare.WPFGUI.WindowView.Main.Page.Shared.PanelActivity.ActivityDirect.PanelActivitySearchModel, DataCompare.WPFGUI.WindowView.Main.Page.Shared.PanelActivity.ActivityDirect.PanelActivitySearch>();
            viewManager.Register<DataCompare.WPFGUI.WindowView.Main.Page.Shared.PanelActivity.ActivityDirect.PanelActivitySortModel, DataCompare.WPFGUI.WindowView.Main.Page.Shared.PanelActivity.ActivityDirect.PanelActivitySort>();
            viewManager.Register<DataCompare.WPFGUI.WindowView.Main.PanelSuper.PanelNavigationModel, DataCompare.WPFGUI.WindowView.Main.PanelSuper.PanelNavigation>();
            viewManager.Register<DataCompare.WPFGUI.WindowView.Main.PanelSub.PanelDocumentPropertiesModel, DataCompare.WPFGUI.WindowView.Main.PanelSub.PanelDocumentProperties>();
            // The rule editor comes from the shared DataApp library but is registered alongside
            // the main window's own pages and panels.
            viewManager.Register<DataApp.Shared.WPFGUI.EditorCleaner.Model.EditorRuleModel, DataApp.Shared.WPFGUI.EditorCleaner.View.EditorRule>();
            // Common
            viewManager.Register<DataApp.Shared.WPFGUI.ViewWindow.ImportCSV.WindowImportCSVModel, DataApp.Shared.WPFGUI.ViewWindow.ImportCSV.WindowImportCSV>();
            viewManager.Register<DataApp.Shared.WPFGUI.ViewWindow.ImportText.WindowImportTextModel, DataApp.Shared.WPFGUI.ViewWindow.ImportText.WindowImportText>();
            viewManager.Register<DataApp.Shared.WPFGUI.ViewWindow.ExportText.WindowExportTextModel, DataApp.Shared.WPFGUI.ViewWindow.ExportText.WindowExportText>();
            viewManager.Register<DataApp.Shared.WPFGUI.ViewWindow.TableEditor.WindowTableEditorModel, DataApp.Shared.WPFGUI.ViewWindow.TableEditor.WindowTableEditor>();
            viewManager.Register<DataApp.Shared.WPFGUI.ViewWindow.TableViewer.WindowTableViewerModel, DataApp.Shared.WPFGUI.ViewWindow.TableViewer.WindowTableViewer>();
            viewManager.Register<DataApp.Shared.WPFGUI.ViewWindow.DataProfileEdit.WindowEditDataProfileModel, DataApp.Shared.WPFGUI.ViewWindow.DataProfileEdit.WindowEditDataProfile>();
            // Register standard views
            base.RegisterViews(viewManager);
        }

        /// <summary>
        /// Opens at most one new main window per call. The FindView predicate accepts every main
        /// window model, so any open main window is re-shown and the method returns without
        /// creating another. Only when none is found does ShowView create one, passing null as its
        /// parameter.
        /// </summary>
        public override void StartApplication(IViewManagerService viewManager, bool bFirstInstance, string[] astrArguments)
        {
            // If there is already a window open at the very top then show it instead of creating another
            DataCompare.WPFGUI.WindowView.Main.WindowMainModel objExisting = null;
            objExisting = viewManager.FindView<DataCompare.WPFGUI.WindowView.Main.WindowMainModel>(m => true);
            if (objExisting != null) {
                viewManager.ShowViewExisting<DataCompare.WPFGUI.WindowView.Main.WindowMainModel>(objExisting);
                return;
            }
            objExisting = viewManager.ShowView<DataCompare.WPFGUI.WindowView.Main.WindowMainModel>(null);
            return;
        }

        /// <summary>
        /// Adds nothing of its own: the error and the slave-exit flag go straight to the base
        /// shutdown.
        /// </summary>
        public override void CloseApplication(Exception expError, bool slaveExit)
        {
            base.CloseApplication(expError, slaveExit);
        }
    }
}
