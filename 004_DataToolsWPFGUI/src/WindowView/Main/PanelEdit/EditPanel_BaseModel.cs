using System;
using System.IO;
using System.Linq;
using System.Windows.Threading;
using DataApp.Shared.Engine.FormatList;
using DataApp.Shared.Engine.FormatList.Helper;
using DataApp.Shared.WPFGUI.Shared;
using DataTools.Engine.Macro;
using DataTools.Engine.Operation.Definition;
using DataTools.Engine.Operation.Definition.Shared;
using DataTools.Engine.Operation.Events;
using DataTools.WPFGUI.Contract;
using DataTools.WPFGUI.ViewControl.ColumnSelectMulti;
using DataTools.WPFGUI.ViewControl.PreviewSource;
using DataTools.WPFGUI.ViewControl.TextFileInput;
using DataTools.WPFGUI.ViewControl.TextFileOutput;
using DataTools.WPFGUI.WindowView.Main.Interface;
using WelmeLio.ApplicationCore.WPF.ViewModel;
using WelmeLio.Core.Architecture.ZoneManager;
using WelmeLio.Core.MVVM.Extensions;
using WelmeLio.Core.MVVM.Helper;
using WelmeLio.Core.MVVM.ViewModel;
using WelmeLio.Core.WPFGUI.Messages;
using WelmeLio.Internal.Descriptor;


namespace DataTools.WPFGUI.WindowView.Main.PanelEdit
{
  /// <summary>
  /// Model implemented for all operations: the source file with its delimiters and preview, the
  /// output file with its delimiters, and the file browse.
  /// </summary>
  public class EditPanel_BaseModel<T> : BaseComponentViewModel, IPanelEdit, IPanelCenter where T : OperationDefinition_Base
  {
    IDocumentContainer _documentContainer;
    T _operationDefinition;
    IDataToolsResourceService _sharedResource;

    private readonly DispatcherTimer _timerUpdate = new DispatcherTimer();
    private DataPreviewDualModel _previewSource;
    private readonly TextFileSourceModel _fileSourceSourceModel;
    private readonly TextFileOutputModel _fileOutputModel;
    private RelayCommand _relayCmdBrowseFile;
    /// <summary>
    /// Set when the source file or its delimiters change and cleared only once a preview load
    /// has actually started, so a failed attempt is retried on the next timer tick.
    /// </summary>
    private readonly DebounceFlag _flagLoadSource = new DebounceFlag(100, true);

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

      // The source and output file models are bound to the operation's own delimiter
      // objects, so edits made through them land directly on the operation.
      _fileSourceSourceModel = new TextFileSourceModel(Operation.DelimitersSourceSource);
      _fileOutputModel = new TextFileOutputModel(Operation.DelimetersOutput);

      _previewSource = new DataPreviewDualModel();

      //Timer will poll for changes to source file conditions
      _timerUpdate.Tick += _timerUpdate_Tick;
      // Polls every 50 ms. The timer switches itself off once no source load is pending and
      // is switched back on when a change is marked.
      _timerUpdate.Interval = TimeSpan.FromMilliseconds(50);
      _timerUpdate.IsEnabled = true;
    }

    #region · IViewModel ·
    /// <summary>
    /// Unsubscribes before clearing so the definition no longer keeps this panel alive; the null
    /// check makes a second dispose harmless.
    /// </summary>
    protected override void DisposeObject()
    {
      // The timer stops before the preview is disposed, so no tick reaches a disposed preview.
      _timerUpdate.IsEnabled = false;
      _timerUpdate.Tick -= _timerUpdate_Tick;
      _previewSource?.Dispose();
      _previewSource = null;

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

    public DataPreviewDualModel PreviewSource => _previewSource;

    public TextFileSourceModel FileSourceSource => _fileSourceSourceModel;

    public TextFileOutputModel FileOutput => _fileOutputModel;

    /// <summary>
    /// True when the source name is empty or names a file that does not exist.
    /// </summary>
    public bool ShowWarningSourceTable
    {
      get
      {
        //Qualify source table
        if (string.IsNullOrEmpty(Operation.FileNameSource)) { return true; }
        if (File.Exists(Operation.FileNameSource) == false) { return true; }

        return false;
      }
    }

    /// <summary>
    /// True when no output name is set or it equals the source name, ignoring case, so the
    /// output cannot overwrite the file being read.
    /// </summary>
    public bool ShowWarningOutputTable
    {
      get
      {
        if (string.IsNullOrEmpty(Operation.FileNameOutput)) { return true; }

        if (string.Equals(Operation.FileNameSource, Operation.FileNameOutput, StringComparison.CurrentCultureIgnoreCase) == true) { return true; }

        return false;
      }
    }

    public RelayCommand CommandBrowseFile => _relayCmdBrowseFile ?? (_relayCmdBrowseFile = new RelayCommand(ActionBrowseFile, ActionCanBrowseFile));

    /// <summary>
    /// A column picker over the columns of the source preview; its picks, in order, fill the
    /// operation's column list.
    /// </summary>
    protected ColumnSelectMultiControlModel CreateColumnSelect(string title, OperationElementCollection<ColumnRef> columns)
    {
      var columnSelect = new ColumnSelectMultiControlModel(declareOnly: false) { SelectedTitle = title };
      columnSelect.ViewColumnsSelected.CollectionChanged += (sender, e) => columns.Load(columnSelect.ViewColumnsSelected.Select(col => new ColumnRef(col.Column)));
      _previewSource.TableLoaded += (sender, e) => columnSelect.SourceColumns = _previewSource?.SourceTable?.Columns;
      return columnSelect;
    }

    private void ActionBrowseFile(object objParams)
    {
      // The command parameter picks the dialog: "left" opens the source file, "right" the compare
      // file of a deduplication and "out" saves the output file.
      var param = objParams.GetParameter(string.Empty);

      switch (param)
      {
        case "left":
          {
            var request = new MsgShowOpenFile()
            {
              Title = "Source Source File",
              Filter = "Tabular Text Files (*.csv, *.psv, *.tsv, *.tab, *.txt)|*.csv;*.psv;*.tsv;*.tab;*.txt|All Files (*.*)|*.*",
              FileName = Operation.FileNameSource,
            };

            // The path is only stored when the dialog was handled and the user
            // confirmed it. The new path then reaches OnOperationChange through the
            // operation.
            if (ZoneApplication.Current.Mediator.SendOne(this, request))
            {
              if (request.Proceed)
              {
                Operation.FileNameSource = request.FileName;
              }
            }

            break;
          }

        case "right":
          {
            if (!(Operation is OperationDefinition_DeduplicateRow operationCompare)) { break; }

            var request = new MsgShowOpenFile()
            {
              Title = "Compare File",
              Filter = "Tabular Text Files (*.csv, *.psv, *.tsv, *.tab, *.txt)|*.csv;*.psv;*.tsv;*.tab;*.txt|All Files (*.*)|*.*",
              FileName = operationCompare.FileNameCompare,
            };

            if (ZoneApplication.Current.Mediator.SendOne(this, request))
            {
              if (request.Proceed)
              {
                operationCompare.FileNameCompare = request.FileName;
              }
            }

            break;
          }

        case "out":
          {
            var request = new MsgShowSaveFile()
            {
              Title = "Output File",
              Filter = "Tabular Text Files (*.csv, *.psv, *.tsv, *.tab, *.txt)|*.csv;*.psv;*.tsv;*.tab;*.txt|All Files (*.*)|*.*",
              FileName = Operation.FileNameOutput,
            };

            if (ZoneApplication.Current.Mediator.SendOne(this, request))
            {
              if (request.Proceed)
              {
                Operation.FileNameOutput = request.FileName;
              }
            }

            break;
          }

        default: break;
      }
    }

    private bool ActionCanBrowseFile(object objParams)
    {
      var parameter = objParams.GetParameter(string.Empty);

      switch (parameter)
      {
        case "left":
        case "right":
        case "out":
          return true;

        default:
          return false;
      }

    }

    /// <summary>
    /// A load that cannot start yet, for example because the file is missing, keeps the change
    /// pending, so the timer keeps retrying until it starts.
    /// </summary>
    private void _timerUpdate_Tick(object sender, EventArgs e)
    {
      //loop on changed conditions until the sources are loaded.
      if (_flagLoadSource.PeekChange() == true)
      {
        //attempt to start the change test
        if (StartLoadColumnsSource() == true)
        {
          //if successful then complete
          _flagLoadSource.CompleteChange();
        }
      }

      //no change pending
      if (_flagLoadSource.ChangePending == false)
      {
        _timerUpdate.IsEnabled = false;
      }
    }

    /// <summary>
    /// Returns true only if a load actually began. The caller keeps the change pending
    /// otherwise.
    /// </summary>
    private bool StartLoadColumnsSource()
    {
      //Don't load anything if we don't have a file
      if (File.Exists(Operation.FileNameSource) == false) { return false; }

      var dirPath = Path.GetDirectoryName(Operation.FileNameSource);

      var filePath = Path.GetFileName(Operation.FileNameSource);

      //refresh the local source
      _previewSource.Source = null;
      try
      {
        _previewSource.Source = DelimeterHelper.CreateSourceDescriptor(FileSourceSource.Delimeters, dirPath, filePath, _ResolveProfile);
      }
      catch (Exception)
      {
        // Making the source reads its encoding name and, when detecting, its first lines: a bad
        // name or a file that can't be opened yet is a load that cannot start yet.
        return false;
      }

      return _previewSource.IsLoadingData;
    }

    /// <summary>
    /// When the source file or its delimiters change the source preview is read again.
    /// </summary>
    private void QualifySourceChange(OperationChangeEventArgs args)
    {
      var qualify = false;

      switch (args.PropertyName)
      {
        case nameof(OperationDefinition_Base.FileNameSource):
          qualify = true;
          break;

        case nameof(TextFileDelimeters.ProfilesEnabled):
        case nameof(TextFileDelimeters.AutoDetectEnabled):
        case nameof(TextFileDelimeters.AutoDetectUseProfileOpenClose):
        case nameof(TextFileDelimeters.AutoDetectUseProfileEscape):
        case nameof(TextFileDelimeters.LinesToSkip):
        case nameof(TextFileDelimeters.MaxCellSize):
        case nameof(TextFileDelimeters.FirstRowIsHeader):
        case nameof(TextFileDelimeters.EncodingSpecific):
        case nameof(TextFileDelimeters.Encoding):
        case nameof(TextFileDelimeters.FieldOpen):
        case nameof(TextFileDelimeters.FieldClose):
        case nameof(TextFileDelimeters.FieldSeparate):
          // Delimiter changes only count when they come from the source delimiters. The
          // same property names on the output delimiters must not reload the preview.
          if (args.Item != Operation.DelimitersSourceSource) { break; }

          qualify = true;
          break;

        default: break;
      }

      //when the source file or delimeters are changed upate the source preview
      if (qualify == true)
      {
        _flagLoadSource.MarkChange();
        _timerUpdate.IsEnabled = true;
      }

      RaisePropertyChanged(nameof(ShowWarningSourceTable));
      RaisePropertyChanged(nameof(ShowWarningOutputTable));
    }

    #region · Event Handlers ·
    /// <summary>
    /// Event triggered when the operation is being modified.
    /// Pass it
    /// </summary>
    private void _operationDefinition_OperationChange(OperationDefinition_Base sender, OperationChangeEventArgs args)
    {
      QualifySourceChange(args);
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
