/*
 * Sets up this program's startup through overrides that the shared WPF boot strap calls. Each
 * override adds this product's own entries and then calls the base, so these registrations run
 * before the shared ones. The first two overrides add services, the third binds every view model
 * type to its view, and StartApplication picks the window to show. A later start finds any open
 * main window model and shows that one again, and a new main window is opened only when none is
 * found.
 */
using System;
using DataTools.WPFGUI.Contract;
using DataTools.WPFGUI.Services;
using DataTools.WPFGUI.WindowView.Main;
using DataTools.WPFGUI.WindowView.Main.PanelEdit;
using DataTools.WPFGUI.WindowView.Main.PanelEdit.SubPanels.SplitRow;
using DataTools.WPFGUI.WindowView.Main.PanelOperation;
using DataTools.WPFGUI.WindowView.Options;
using WelmeLio.ApplicationCore.Boot.Interfaces;
using WelmeLio.ApplicationCore.WPF;
using WelmeLio.Core.MVVM.EntityRelationship.Service;

namespace DataTools.WPFGUI
{
  /// <summary>
  /// Data Tools startup: its product and resource services, and its main window.
  /// </summary>
  public class BootStrapDataTools : BootStrapWPF
  {
    public override void RegisterStartupServices()
    {
      // The product service goes in the startup group, while the resource service below goes in
      // the general group.
      RegisterScopedService<IAppProductService, AppProductDataToolsService>();
      base.RegisterStartupServices();
    }

    public override void RegisterServices()
    {
      // The implementing class also takes part in the application scope, which fills its defaults
      // at start and disposes its processors at close.
      RegisterScopedService<IDataToolsResourceService, DataToolsResourceService>();
      base.RegisterServices();
    }

    public override void RegisterViews(IViewManagerService viewManager)
    {
      // Each pair maps a view model type to the view built for it. The pairs cover the main and
      // options windows, the operation panels, the edit panels and the split-row sub-panels.
      viewManager.Register<WindowMainModel, WindowMain>();
      viewManager.Register<WindowOptionsModel, WindowOptions>();
      viewManager.Register<OperationPanel_InstructionModel, OperationPanel_Instruction>();
      viewManager.Register<OperationPanel_SplitRowModel, OperationPanel_SplitRow>();
      viewManager.Register<OperationPanel_MergeRowModel, OperationPanel_MergeRow>();
      viewManager.Register<OperationPanel_MergeColumnModel, OperationPanel_MergeColumn>();
      viewManager.Register<OperationPanel_DeduplicateRowModel, OperationPanel_DeduplicateRow>();
      viewManager.Register<EditPanel_HomeModel, EditPanel_Home>();
      viewManager.Register<EditPanel_SplitRowModel, EditPanel_SplitRow>();
      viewManager.Register<EditPanel_MergeRowModel, EditPanel_MergeRow>();
      viewManager.Register<EditPanel_MergeColumnModel, EditPanel_MergeColumn>();
      viewManager.Register<EditPanel_DeduplicateRowModel, EditPanel_DeduplicateRow>();
      viewManager.Register<SubSplitRow_CountModel, SubSplitRow_Count>();
      viewManager.Register<SubSplitRow_RatioModel, SubSplitRow_Ratio>();
      viewManager.Register<SubSplitRow_ValueModel, SubSplitRow_Value>();
      // The profile editor window comes from the shared library, so it is named in full. The main
      // window's profile edit command opens it.
      viewManager.Register<DataApp.Shared.WPFGUI.ViewWindow.DataProfileEdit.WindowEditDataProfileModel, DataApp.Shared.WPFGUI.ViewWindow.DataProfileEdit.WindowEditDataProfile>();
      base.RegisterViews(viewManager);
    }

    /// <summary>
    /// A later start shows the open main window rather than a second one.
    /// </summary>
    public override void StartApplication(IViewManagerService viewManager, bool bFirstInstance, string[] astrArguments)
    {
      // The predicate accepts every model, so the first main window model found is the one taken.
      WindowMainModel windowMainModel = viewManager.FindView<WindowMainModel>(m => true);
      if (windowMainModel != null)
      {
        viewManager.ShowViewExisting<WindowMainModel>(windowMainModel);
        return;
      }

      // This is reached only when no main window model exists yet.
      viewManager.ShowView<WindowMainModel>(null);
    }
  }
}
