using DataApp.Shared.Engine.FormatList;
using DataApp.Shared.Engine.FormatList.Helper;
using DataTools.Engine.Operation.Definition.Shared;
using DataTools.Engine.Operation.Events;
using DataTools.WPFGUI.Contract;
using DataTools.WPFGUI.WindowView.Main.Interface;
using WelmeLio.ApplicationCore.WPF.ViewModel;
using WelmeLio.Core.Architecture.ZoneManager;
using WelmeLio.Core.MVVM.ViewModel;
using WelmeLio.Internal.Descriptor;


namespace DataTools.WPFGUI.WindowView.Main.PanelEdit
{
  /// <summary>
  /// Model implemented for all operations.
  /// </summary>
  public class EditPanel_BaseModel<T> : BaseComponentViewModel, IPanelEdit, IPanelCenter where T : OperationDefinition_Base
  {
    IDocumentContainer _documentContainer;
    T _operationDefinition;
    IDataToolsResourceService _sharedResource;

    /// <summary>
    /// Subscribes to OperationChange straight away, so a null definition throws here rather than on
    /// first use.
    /// </summary>
    public EditPanel_BaseModel(ZoneBase zoneParent, T operationDefinition)
      : base(zoneParent)
    {
      _operationDefinition = operationDefinition;
      _operationDefinition.OperationChange += _operationDefinition_OperationChange;
      BaseCoreViewModel.InDesignMode();
    }

    #region · IViewModel ·
    /// <summary>
    /// Unsubscribes before clearing so the definition no longer keeps this panel alive; the null
    /// check makes a second dispose harmless.
    /// </summary>
    protected override void DisposeObject()
    {
      if (_operationDefinition != null)
      {
        _operationDefinition.OperationChange -= _operationDefinition_OperationChange;
        // After dispose, Operation returns null and OperationCanExecute returns false.
        _operationDefinition = null;
      }
      base.DisposeObject();
    }
    #endregion

    /// <summary>
    /// Gets the document container holding the modele currently being modified.
    /// </summary>
    public IDocumentContainer Document
    {
      get
      {
        // Looked up lazily from the zone on first access and then cached; a null result is looked
        // up again on the next access.
        if (_documentContainer == null)
        {
          _documentContainer = base.Zone.Locate<IDocumentContainer>();
        }
        return _documentContainer;
      }
    }

    /// <summary>
    /// The operation definition driving the tab
    /// </summary>
    public T Operation
    {
      get
      {
        return _operationDefinition;
      }
    }

    public bool OperationCanExecute
    {
      get
      {
        // Guards the state after dispose, when the definition has been released.
        if (_operationDefinition == null)
          return false;
        return _operationDefinition.CanExecute();
      }
    }
    
    public IDataToolsResourceService SharedResources
    {
      get
      {
        // Resolved once from application-wide services rather than the panel's zone, and cached
        // afterwards.
        if (_sharedResource == null)
        {
          _sharedResource = ZoneApplication.Current.Services.Locate<IDataToolsResourceService>();
        }
        return _sharedResource;
      }
    }

    #region · Event Handlers ·
    /// <summary>
    /// Event triggered when the operation is being modified.
    /// Pass it
    /// </summary>
    private void _operationDefinition_OperationChange(OperationDefinition_Base sender, OperationChangeEventArgs args)
    {
      // Forwards to the virtual hook so subclasses react without subscribing themselves.
      OnOperationChange(args);
    }

    /// <summary>
    /// Empty by default; override to refresh state when the definition changes.
    /// </summary>
    protected virtual void OnOperationChange(OperationChangeEventArgs args)
    {
    }
    #endregion

    
    /// <summary>
    /// Find a format from its extension.
    /// </summary>
    protected DataProfile _ResolveProfile(string extension)
    {
      // Searches the shared data profiles list; the first access also resolves the resource
      // service.
      return DataProfileHelper.FindFromExtension(SharedResources.DataProfiles, extension);
    }
  }

}
