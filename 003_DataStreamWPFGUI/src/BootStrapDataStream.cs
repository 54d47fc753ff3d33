/*
 * Configures the Data Stream product on top of the shared WPF bootstrap: it maps service
 * interfaces to this product's implementations, pairs each view model with its view, and opens or
 * re-shows the main window at start. Each override adds its own registrations first and then calls
 * the base method, so the shared registrations follow the product's. StartApplication keeps a
 * single main window: when one is already open, it is shown again and nothing else runs.
 */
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
        /// <summary>
        /// Startup services have their own override apart from RegisterServices. Here the product
        /// service goes in before the base call adds the shared startup services.
        /// </summary>
        public override void RegisterStartupServices()
        {
            // A lookup of IAppProductService gives this product's class.
            RegisterScopedService<IAppProductService, Services.AppProductDataStreamService>();
            base.RegisterStartupServices();
        }

        public override void RegisterServices()
        {
            // Each entry maps an interface to the class created for it. The internet-environment
            // service comes from the WelmeLio WEB library; the next three map to this product's
            // resource, window-manager and visual services.
            RegisterScopedService<WelmeLio.Core.WEB.Interface.IInternetEnvironmentService, WelmeLio.Core.WEB.Service.InternetEnvironmentService>();
            RegisterScopedService<Contract.IDataStreamResourceService, Services.DataStreamResourceService>();
            RegisterScopedService<Contract.IDataStreamWindowManagerService, Services.DataStreamWindowManagerService>();
            // The shared visual-service contract gets the product's own implementation here,
            // before the base registrations run.
            RegisterScopedService<WelmeLio.ApplicationCore.WPF.Interfaces.IAppVisualService, Services.DataStreamAppVisualService>();
            base.RegisterServices();
        }

        /// <summary>
        /// Called with the view manager that later resolves views. The product pairs go in first,
        /// then the shared ones through the base call.
        /// </summary>
        public override void RegisterViews(IViewManagerService viewManager)
        {
            // Each Register call pairs a model type with its view type, so the view manager can
            // build the view when it is given that model.
            viewManager.Register<WindowView.Main.WindowMainModel, WindowView.Main.WindowMain>();
            // The data builder window, the shared profile editor window from the DataApp library
            // and the options window complete the top-level set.
            viewManager.Register<WindowView.DataBuilder.WindowDataBuilderModel, WindowView.DataBuilder.WindowDataBuilder>();
            viewManager.Register<DataApp.Shared.WPFGUI.ViewWindow.DataProfileEdit.WindowEditDataProfileModel, DataApp.Shared.WPFGUI.ViewWindow.DataProfileEdit.WindowEditDataProfile>();
            viewManager.Register<WindowView.Options.WindowOptionsModel, WindowView.Options.WindowOptions>();

            // Pages, panels and the message bar shown inside the main window
            viewManager.Register<WindowView.Main.Page.Start.PageStartModel, WindowView.Main.Page.Start.PageStart>();
            viewManager.Register<WindowView.Main.Page.EditJob.PageEditorJobModel, WindowView.Main.Page.EditJob.PageEditorJob>();
            viewManager.Register<WindowView.Main.Page.EditCleaner.PageEditorCleanerModel, WindowView.Main.Page.EditCleaner.PageEditorCleaner>();
            viewManager.Register<WindowView.Main.Page.Document.PageDocumentModel, WindowView.Main.Page.Document.PageDocument>();
            viewManager.Register<WindowView.Main.PanelSuper.PanelNavigationModel, WindowView.Main.PanelSuper.PanelNavigation>();
            viewManager.Register<WindowView.Main.PanelSub.PanelJobThroughPutModel, WindowView.Main.PanelSub.PanelJobThroughPut>();
            viewManager.Register<WindowView.Main.Notification.MessageBar.MessageBarHostModel, WindowView.Main.Notification.MessageBar.MessageBarHost>();
            viewManager.Register<WindowView.Main.Notification.MessageBarItems.MessageBarItem_NewVersionModel, WindowView.Main.Notification.MessageBarItems.MessageBarItem_NewVersion>();
            // This job context side panel belongs to the data builder window, not to the main
            // window.
            viewManager.Register<WindowView.DataBuilder.PanelsSide.PanelJobContextModel, WindowView.DataBuilder.PanelsSide.PanelJobContext>();

            // The Job editor and the editor of each kind of rule (JobViewMapper's models)
            viewManager.Register<EditorJobGroup.EditorJobModel, EditorJobGroup.EditorJob>();
            // Grouped by namespace: source containers, source profiles, data cleaners, output
            // containers, output formats, output shapers and the output logger.
            viewManager.Register<EditorJob.Shared.JobEditor_HomeModel, EditorJob.Shared.JobEditor_Home>();
            viewManager.Register<EditorJob.SourceContainer.JobEditor_SourceDirectoryModel, EditorJob.SourceContainer.JobEditor_SourceDirectory>();
            viewManager.Register<EditorJob.SourceContainer.JobEditor_SourceAzureBlobModel, EditorJob.SourceContainer.JobEditor_SourceAzureBlob>();
            viewManager.Register<EditorJob.SourceContainer.JobEditor_SourceSQLServerModel, EditorJob.SourceContainer.JobEditor_SourceSQLServer>();
            viewManager.Register<EditorJob.SourceContainer.JobEditor_SourceHTTPRequestModel, EditorJob.SourceContainer.JobEditor_SourceHTTPRequest>();
            viewManager.Register<EditorJob.SourceProfile.JobEditor_ProfileCSVModel, EditorJob.SourceProfile.JobEditor_ProfileCSV>();
            viewManager.Register<EditorJob.SourceProfile.JobEditor_ProfileTokenModel, EditorJob.SourceProfile.JobEditor_ProfileToken>();
            viewManager.Register<EditorJob.SourceProfile.JobEditor_ProfileXMLModel, EditorJob.SourceProfile.JobEditor_ProfileXML>();
            viewManager.Register<EditorJob.SourceProfile.JobEditor_ProfileJSONModel, EditorJob.SourceProfile.JobEditor_ProfileJSON>();
            viewManager.Register<EditorJob.SourceProfile.JobEditor_ProfileSQLTableModel, EditorJob.SourceProfile.JobEditor_ProfileSQLTable>();
            viewManager.Register<EditorJob.SourceProfile.JobEditor_ProfileHTMLTableModel, EditorJob.SourceProfile.JobEditor_ProfileHTMLTable>();
            viewManager.Register<EditorJob.DataCleaner.JobEditor_CleanerExternalModel, EditorJob.DataCleaner.JobEditor_CleanerFile>();
            viewManager.Register<EditorJob.DataCleaner.JobEditor_CleanerEmbeddedModel, EditorJob.DataCleaner.JobEditor_CleanerEmbedded>();
            viewManager.Register<EditorJob.OutputContainer.JobEditor_OutputDirectoryModel, EditorJob.OutputContainer.JobEditor_OutputDirectory>();
            viewManager.Register<EditorJob.OutputContainer.JobEditor_OutputAzureBlobModel, EditorJob.OutputContainer.JobEditor_OutputAzureBlob>();
            viewManager.Register<EditorJob.OutputContainer.JobEditor_OutputSQLServerModel, EditorJob.OutputContainer.JobEditor_OutputSQLServer>();
            viewManager.Register<EditorJob.OutputFormat.JobEditor_FormatCSVModel, EditorJob.OutputFormat.JobEditor_FormatCSV>();
            viewManager.Register<EditorJob.OutputFormat.JobEditor_FormatTokenModel, EditorJob.OutputFormat.JobEditor_FormatToken>();
            viewManager.Register<EditorJob.OutputFormat.JobEditor_FormatHTMLModel, EditorJob.OutputFormat.JobEditor_FormatHTML>();
            viewManager.Register<EditorJob.OutputFormat.JobEditor_FormatXMLModel, EditorJob.OutputFormat.JobEditor_FormatXML>();
            viewManager.Register<EditorJob.OutputFormat.JobEditor_FormatJSONModel, EditorJob.OutputFormat.JobEditor_FormatJSON>();
            viewManager.Register<EditorJob.OutputFormat.JobEditor_FormatTextTemplateModel, EditorJob.OutputFormat.JobEditor_FormatTextTemplate>();
            viewManager.Register<EditorJob.OutputFormat.JobEditor_FormatSQLTableModel, EditorJob.OutputFormat.JobEditor_FormatSQLTable>();
            viewManager.Register<EditorJob.OutputFormat.JobEditor_FormatSQLiteDbModel, EditorJob.OutputFormat.JobEditor_FormatSQLiteDb>();
            viewManager.Register<EditorJob.OutputShaper.JobEditor_Shaper_RowCountModel, EditorJob.OutputShaper.JobEditor_Shaper_RowCount>();
            viewManager.Register<EditorJob.OutputShaper.JobEditor_Shaper_RowRatioModel, EditorJob.OutputShaper.JobEditor_Shaper_RowRatio>();
            viewManager.Register<EditorJob.OutputShaper.JobEditor_Shaper_RowFilterModel, EditorJob.OutputShaper.JobEditor_Shaper_RowFilter>();
            viewManager.Register<EditorJob.OutputShaper.JobEditor_Shaper_ColumnValueModel, EditorJob.OutputShaper.JobEditor_Shaper_ColumnValue>();
            // The file logger is the only output logger paired here.
            viewManager.Register<EditorJob.OutputLogger.JobEditor_LoggerFileModel, EditorJob.OutputLogger.JobEditor_LoggerFile>();

            // 050's cleaner editor, its rule editor and the cleaner viewer
            viewManager.Register<DataApp.Shared.WPFGUI.EditorCleanerGroup.EditorCleanerModel, DataApp.Shared.WPFGUI.EditorCleanerGroup.EditorCleaner>();
            viewManager.Register<DataApp.Shared.WPFGUI.EditorCleanerGroup.ViewerCleanerModel, DataApp.Shared.WPFGUI.EditorCleanerGroup.ViewerCleaner>();
            viewManager.Register<DataApp.Shared.WPFGUI.EditorCleaner.Model.EditorRuleModel, DataApp.Shared.WPFGUI.EditorCleaner.View.EditorRule>();
            base.RegisterViews(viewManager);
        }

        /// <summary>
        /// Only one main window is kept: a later start shows the open one.
        /// </summary>
        public override void StartApplication(IViewManagerService viewManager, bool bFirstInstance, string[] astrArguments)
        {
            // The predicate accepts every model, so any open main window model is found; null
            // means none is open.
            WindowView.Main.WindowMainModel objExisting = viewManager.FindView<WindowView.Main.WindowMainModel>(m => true);
            if (objExisting != null)
            {
                // Example: a second start while the window is open reaches here, re-shows that
                // window and returns, so gestures are not reloaded and no new window is made.
                viewManager.ShowViewExisting<WindowView.Main.WindowMainModel>(objExisting);
                return;
            }
            // Gestures are loaded only on the first instance. A later start that finds no window
            // open skips the load and opens a new window directly.
            if (bFirstInstance)
            {
                // The saved key gestures (or the defaults) go on the commands before the window
                // binds them.
                ZoneApplication.Current.Services.Locate<IAppEnvironmentService>().LoadGestures();
            }
            // Reached only when no main window model was found.
            viewManager.ShowView<WindowView.Main.WindowMainModel>(null);
        }

        /// <summary>
        /// Adds nothing to the shared shutdown: the error and the slaveExit flag go to the base
        /// unchanged.
        /// </summary>
        public override void CloseApplication(Exception expError, bool slaveExit)
        {
            base.CloseApplication(expError, slaveExit);
        }
    }
}
