/*
 * Holds one operation definition of type T for the operation panel and exposes it through
 * Operation. The definition is set once in the constructor and never replaced. No events are
 * hooked here, so disposal only hands over to the base.
 */
using DataTools.Engine.Operation.Definition;
using DataTools.Engine.Operation.Definition.Shared;
using DataTools.WPFGUI.Contract;
using DataTools.WPFGUI.WindowView.Main.Interface;
using WelmeLio.ApplicationCore.WPF.ViewModel;
using WelmeLio.Core.Architecture.ZoneManager;
using WelmeLio.Core.MVVM.ViewModel;
using WelmeLio.Core.Text.Serialisation;
using WelmeLio.Core.WPFGUI.AttachedProperties;
using WelmeLio.Core.WPFGUI.AttachedProperties.Interfaces;
using WelmeLio.Internal.Descriptor;
using System.Windows;
using IViewModelContainer = WelmeLio.Core.WPFGUI.AttachedProperties.Interfaces.IViewModelContainer;


namespace DataTools.WPFGUI.WindowView.Main.PanelOperation
{
  /// <summary>
  /// Model implementing all the mandatory features of an operation,
  /// which will be unique.
  /// </summary>
  public class OperationPanel_BaseModel<T> : BaseComponentViewModel, IPanelOperation where T : OperationDefinition_Base
  {

    /// <summary>
    /// Readonly, so it keeps whatever the constructor received for the model's whole life,
    /// including null if null was passed.
    /// </summary>
    readonly T _operationDefinition;

    public OperationPanel_BaseModel(ZoneBase zoneParent, T operationDefinition)
      : base(zoneParent)
    {
      _operationDefinition = operationDefinition;
      BaseCoreViewModel.InDesignMode();
    }

    #region · IViewModel ·
    protected override void DisposeObject()
    {
      // Nothing is subscribed here, so there is nothing to detach before the base cleanup.
      base.DisposeObject();
    }
    #endregion

    /// <summary>
    /// The operation structure.
    /// </summary>
    public T Operation
    {
      get
      {
        // Returns the same instance given to the constructor, so edits made through it change the
        // definition the caller holds.
        return _operationDefinition;
      }
    }
  }
}
