/*
 * Main-window view model that owns the open pages (job editors, cleaner editors, data documents
 * and a start page) and routes every open, create, save and close request to them. Commands and
 * mediator messages resolve a file or folder, often through a dialog, then either select a page
 * already showing that item or add a new one and select it through PageIndex. Changes to the page
 * collection or to documents only raise flags; a 50 ms dispatcher timer later does the expensive
 * refresh of titles, cleaner dirty state, the start page and command state. The timer also purges
 * notifications and polls background task progress, and turns itself off when nothing is left to
 * show. Side and super panels are created from their type properties and stored in the zone
 * registry, so OnZoneChanged must run before any panel or start page can be built.
 */
using DataApp.Shared.Engine.AsyncOperations.JobExecution;
using DataApp.Shared.Engine.AsyncOperations.JobExecution.Events;
using DataApp.Shared.Engine.DataClean;
using DataApp.Shared.Engine.DataClean.Helper;
using DataApp.Shared.Engine.Exchange.Model;
using DataApp.Shared.Engine.FormatList;
using DataApp.Shared.Engine.FormatList.Helper;
using DataApp.Shared.WPFGUI;
using DataApp.Shared.WPFGUI.EditorCleanerGroup;
using DataApp.Shared.WPFGUI.Macro;
using DataApp.Shared.WPFGUI.Model;
using DataApp.Shared.WPFGUI.Model.Helper;
using DataApp.Shared.WPFGUI.ViewWindow.DataProfileEdit;
using DataApp.Shared.WPFGUI.ViewWindow.DataProfileEdit.Params;
using DataStream.Engine.Actions.Process;
using DataStream.Engine.Constant;
using DataStream.Engine.Job;
using DataStream.Engine.Job.CleanerManagement;
using DataStream.Engine.Job.Helper;
using DataStream.Engine.Job.Macro;
using DataStream.WPFGUI.Contract;
using DataStream.WPFGUI.Macro;
using DataStream.WPFGUI.Messages;
using DataStream.WPFGUI.WindowView.DataBuilder;
using DataStream.WPFGUI.WindowView.DataBuilder.Parameters;
using DataStream.WPFGUI.WindowView.Main.Constants;
using DataStream.WPFGUI.WindowView.Main.Control;
using DataStream.WPFGUI.WindowView.Main.Helper;
using DataStream.WPFGUI.WindowView.Main.Interface;
using DataStream.WPFGUI.WindowView.Main.Model;
using DataStream.WPFGUI.WindowView.Main.Notification.Constants;
using DataStream.WPFGUI.WindowView.Main.Notification.Model;
using DataStream.WPFGUI.WindowView.Main.Notification.MessageBar;
using DataStream.WPFGUI.WindowView.Main.Page.Document;
using DataStream.WPFGUI.WindowView.Main.Page.EditCleaner;
using DataStream.WPFGUI.WindowView.Main.Page.EditJob;
using DataStream.WPFGUI.WindowView.Main.Page.Start;
using DataStream.WPFGUI.WindowView.Main.PanelSub;
using DataStream.WPFGUI.WindowView.Main.PanelSuper;
using DataStream.WPFGUI.WindowView.Options;
using DataStream.WPFGUI.WindowView.Options.Params;
using WelmeLio.ApplicationCore.Boot.Messages;
using WelmeLio.ApplicationCore.Boot.Product.Licensing.Constants;
using WelmeLio.ApplicationCore.Boot.Services;
using WelmeLio.ApplicationCore.WPF;
using WelmeLio.ApplicationCore.WPF.Areas.About.Messages;
using WelmeLio.ApplicationCore.WPF.Areas.CheckLicense.Messages;
using WelmeLio.ApplicationCore.WPF.Areas.CheckNetwork.Messages;
using WelmeLio.ApplicationCore.WPF.Areas.CheckVersion.Messages;
using WelmeLio.ApplicationCore.WPF.Areas.ManageLicense.Messages;
using WelmeLio.ApplicationCore.WPF.Helper;
using WelmeLio.ApplicationCore.WPF.Interfaces;
using WelmeLio.ApplicationCore.WPF.ViewModel;
using WelmeLio.Core.Architecture;
using WelmeLio.Core.Architecture.Events;
using WelmeLio.Core.Architecture.Logging;
using WelmeLio.Core.Architecture.Logging.Extentions;
using WelmeLio.Core.Architecture.ZoneManager;
using WelmeLio.Core.MVVM.Extensions;
using WelmeLio.Core.MVVM.Helper;
using WelmeLio.Core.MVVM.Interface.DragDrop;
using WelmeLio.Core.WPFGUI.Areas.Confirmation.Messages;
using WelmeLio.Core.WPFGUI.FileCollection;
using WelmeLio.Core.WPFGUI.Messages;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;



#nullable enable

namespace DataStream.WPFGUI.WindowView.Main;

/// <summary>
/// Exposes commands and state for the main window. It also acts as the page container the editor
/// pages call back into, and as the drop target for dragged files; the IDropable members are
/// implemented explicitly, so they are reachable only through that interface.
/// </summary>
public class WindowMainModel : 
    BaseWindowViewModel, 
    IDocumentContainer, 
    IDropable
{
    /// <summary>
    /// Window title text. It is rebuilt by Application_UpdateTitle from the count of open documents
    /// and their changed state.
    /// </summary>
    private string _strInstanceTitle = "Garridor Data Stream";
    private RelayCommand? _cmdMessageBarClose;
    private RelayCommand? _cmdMessageShowNavigationPanel;
    private RelayCommand? _cmdLocationOpen;
    private RelayCommand? _cmdDocumentOpen;
    private RelayCommand? _cmdDocumentClose;
    private RelayCommand? _cmdDocumentSave;
    private RelayCommand? _cmdDocumentSaveAs;
    private RelayCommand? _cmdDocumentSaveAll;
    private RelayCommand? _cmdJobNew;
    private RelayCommand? _cmdJobOpen;
    private RelayCommand? _cmdJobFromFile;
    private RelayCommand? _cmdJobFromDirectory;
    private RelayCommand? _cmdJobBatchFile;
    private RelayCommand? _cmdCleanerNew;
    private RelayCommand? _cmdCleanerOpen;
    /// <summary>
    /// double.MinValue marks "no layout size received yet". Until GridWidth is first set, both
    /// maximum panel widths also stay at that value.
    /// </summary>
    private double _gridWidth = double.MinValue;
    private double _gridHeight = double.MinValue;
    /// <summary>
    /// Upper bound for the super panel width, set to a quarter of the grid width. The 220 minimum
    /// in SuperPanelWidth still wins when this bound is smaller.
    /// </summary>
    private double _maxSuperPanelWidth = double.MinValue;
    private double _maxSidePanelWidth = double.MinValue;
    private RelayCommand? _cmdShowGuide;
    private RelayCommand? _cmdShowPreview;
    private RelayCommand? _cmdShowSidePanel;
    private RelayCommand? _cmdShowDataDesigner;
    private RelayCommand? _cmdShowDataProfilesEdit;
    private RelayCommand? _cmdShowOptions;
    private RelayCommand? _cmdShowAbout;
    private RelayCommand? _cmdCheckLicense;
    private RelayCommand? _cmdCheckNetwork;
    private RelayCommand? _cmdCheckVersion;
    private RelayCommand? _cmdShowLicenseManage;
    /// <summary>
    /// Optional update service. It stays null when none is registered, and every use outside
    /// ActionCheckVersion checks for that.
    /// </summary>
    private IAppUpdateService? _appUpdateService;
    private IDataStreamResourceService? _sharedResource;
    /// <summary>
    /// Popup model that queues and tracks job descriptors on the job processor. It is created once
    /// in the constructor.
    /// </summary>
    private readonly Popup_CurrentProcessModel _taskProcessMonitor;
    /// <summary>
    /// Runs on the UI dispatcher, so every tick handler can touch bound collections directly. It is
    /// re-enabled whenever deferred work or notifications appear.
    /// </summary>
    private readonly DispatcherTimer _timerUpdate = new();
    /// <summary>
    /// The three MRU collections are loaded together on first use by MRUEntries_Load, so a null
    /// location list means all three are still unloaded.
    /// </summary>
    private MRUFileCollection? _mruDocumentLocations;
    private MRUFileCollection? _mruCleanerFiles;
    private MRUFileCollection? _mruJobFiles;
    private MessageBarHostModel? _messageBarHostModel;
    /// <summary>
    /// Selected page index, kept in the range -1 to Count-1 by the PageIndex setter; -1 means no
    /// page is selected.
    /// </summary>
    private int _pageIndex;
    private readonly CenterPageCollection _documentPages;
    private SuperPanelType _superPanelType;
    private DataStream.WPFGUI.WindowView.Main.Interface.ISuperPanel? _currentSuperPanel;
    private ISidePanel? _currentSidePanel;
    /// <summary>
    /// Number of output files requested in the last processing call that exceeded the non-full
    /// licence limit. Document_UpdateMessage uses it to build the limit message.
    /// </summary>
    private int _outputCount;
    private readonly NotificationCollection _notificationCollection = new();
    /// <summary>
    /// Non-null only while the data builder preview window is open. ShowPreview reports exactly
    /// this state, and ActionPreviewComplete clears it when the window closes.
    /// </summary>
    private DataBuilderParameters? _previewParameters;
    /// <summary>
    /// Starts true so the first timer tick fills in the document message, the title and command
    /// state.
    /// </summary>
    private bool _bUpdateMode = true;
    /// <summary>
    /// Set by DocumentPages_CheckState to defer a full pass over the pages to the next timer tick,
    /// so several changes in a row cost a single refresh.
    /// </summary>
    private bool _checkPageState;
    private RelayCommand? _cmdCancelOperation;
    private RelayCommand? _cmdCloseNotification;
    /// <summary>
    /// Each command is created on first read and cached in its field, so bindings always receive
    /// the same instance.
    /// </summary>
    public ICommand CommandDocumentOpen => _cmdDocumentOpen ??= new RelayCommand(ActionDocumentOpen, CanDocumentOpen);
    public ICommand CommandDocumentClose => _cmdDocumentClose ??= new RelayCommand(ActionDocumentClose, CanDocumentClose);
    public ICommand CommandDocumentSave => _cmdDocumentSave ??= new RelayCommand(ActionDocumentSave, CanDocumentSave);
    public ICommand CommandDocumentSaveAs => _cmdDocumentSaveAs ??= new RelayCommand(ActionDocumentSaveAs, CanDocumentSaveAs);
    public ICommand CommandDocumentSaveAll => _cmdDocumentSaveAll ??= new RelayCommand(ActionDocumentSaveAll, CanDocumentSaveAll);
    public ICommand CommandMessageBarClose => _cmdMessageBarClose ??= new RelayCommand(ActionMessageBarClose, CanMessageBarClose);
    public ICommand CommandShowNavigationPanel => _cmdMessageShowNavigationPanel ??= new RelayCommand(ActionMessageShowNavigationPanel, CanMessageShowNavigationPanel);
    public ICommand CommandLocationOpen => _cmdLocationOpen ??= new RelayCommand(ActionLocationOpen, CanLocationOpen);
    public ICommand CommandJobNew => _cmdJobNew ??= new RelayCommand(ActionJobNew, CanJobNew);
    public ICommand CommandJobOpen => _cmdJobOpen ??= new RelayCommand(ActionJobOpen, CanJobOpen);
    public RelayCommand CommandJobFromFile => _cmdJobFromFile ??= new RelayCommand(ActionJobFromFile, ActionCanJobFromFile);
    public RelayCommand CommandJobFromDirectory => _cmdJobFromDirectory ??= new RelayCommand(ActionJobFromDirectory, ActionCanJobFromDirectory);
    public RelayCommand CommandJobBatchFile => _cmdJobBatchFile ??= new RelayCommand(ActionJobBatchFile, ActionCanJobBatchFile);
    public ICommand CommandCleanerNew => _cmdCleanerNew ??= new RelayCommand(ActionCleanerNew, CanCleanerNew);
    public ICommand CommandCleanerOpen => _cmdCleanerOpen ??= new RelayCommand(ActionCleanerOpen, CanCleanerOpen);
    public ICommand CommandShowGuide => _cmdShowGuide ??= new RelayCommand(ActionShowGuide, CanShowGuide);
    public ICommand CommandShowPreview => _cmdShowPreview ??= new RelayCommand(ActionShowPreview, CanShowPreview);
    public ICommand CommandShowSidePanel => _cmdShowSidePanel ??= new RelayCommand(ActionShowSidePanel, CanShowSidePanel);
    public ICommand CommandShowDataDesigner => _cmdShowDataDesigner ??= new RelayCommand(ActionShowDataDesigner, CanShowDataDesigner);
    /// <summary>
    /// These commands have no CanExecute predicate, so they are always enabled.
    /// </summary>
    public ICommand CommandActionDataProfilesEdit => _cmdShowDataProfilesEdit ??= new RelayCommand(ActionDataProfilesEdit);
    public ICommand CommandActionOptions => _cmdShowOptions ??= new RelayCommand(ActionOptions);
    public ICommand CommandActionAbout => _cmdShowAbout ??= new RelayCommand(ActionAbout);
    public ICommand CommandCheckLicense => _cmdCheckLicense ??= new RelayCommand(ActionCheckLicense, CanCheckLicense);
    public ICommand CommandCheckNetwork => _cmdCheckNetwork ??= new RelayCommand(ActionCheckNetwork);
    public ICommand CommandCheckVersion => _cmdCheckVersion ??= new RelayCommand(ActionCheckVersion);
    public ICommand CommandActionManageLicenses => _cmdShowLicenseManage ??= new RelayCommand(ActionManageLicenses);

    private void ActionMessageBarClose(object objParam)
    {
        // The null-forgiving operator relies on CanMessageBarClose, which only enables this
        // command while a message bar host exists and holds a message.
        _messageBarHostModel!.CloseMessageBar();
    }

    private bool CanMessageBarClose(object objParam)
    {
        return _messageBarHostModel is not null && _messageBarHostModel.HaveMessage;
    }

    private void ActionMessageShowNavigationPanel(object objParam)
    {
        SuperPanelType = SuperPanelType.Navigation;
    }

    private bool CanMessageShowNavigationPanel(object objParam)
    {
        return true;
    }

    private void ActionLocationOpen(object? objParams)
    {
        // A parameter that is not an existing directory, including the empty default, falls back
        // to a folder dialog that starts at the last folder opened.
        string rootPath = objParams.GetParameter<string>(string.Empty);
        if (!Directory.Exists(rootPath))
        {
            MsgShowOpenFolder message = new()
            {
                Description = "Open Tabular Text Folder",
                SelectedPath = AppFacilities.GetLastLocation("Application/LastFolderOpened", Environment.SpecialFolder.Personal)
            };
            // SendOne returns whether a handler took the message, and Proceed whether the user
            // confirmed. If either is false, rootPath keeps its invalid value and nothing is
            // opened below.
            if (ZoneApplication.Current!.Mediator.SendOne(this, message) && message.Proceed)
            {
                rootPath = message.SelectedPath;
            }
        }

        // Checked again because the dialog may have been cancelled. The last folder is only
        // recorded for a path that really exists.
        if (Directory.Exists(rootPath))
        {
            AppFacilities.UpdateLastLocation("Application/LastFolderOpened", rootPath);

            Location_Open(rootPath);
        }
    }

    private bool CanLocationOpen(object? objParams)
    {
        return true;
    }

    private void ActionJobNew(object? objParams)
    {
        // Adds an editor for fresh job rules and selects it, using the index that Add returns.
        PageIndex = _documentPages.Add(PageEditorJobModel.Job_New(AreaZone, DataStream.Engine.Job.JobRules.CreateNew()));
    }

    private bool CanJobNew(object? objParams)
    {
        return true;
    }

    private void ActionJobOpen(object? objParams)
    {
        string fileName = objParams.GetParameter<string>(string.Empty);
        // A missing or empty file name shows a job file dialog. Job_Open is still called after a
        // cancelled dialog, and it ignores a path that does not exist.
        if (!File.Exists(fileName))
        {
            MsgShowOpenFile message = new()
            {
                Title = "Open Cleaning Job File",
                Filter = "Cleaning Job (*.datajob)|*.datajob|All Files (*.*)|*.*",
                InitialDirectory = AppFacilities.GetLastLocation("Application/LastFileOpened", Environment.SpecialFolder.Personal)
            };
            if (ZoneApplication.Current!.Mediator.SendOne(this, message) && message.Proceed)
            {
                AppFacilities.UpdateLastLocation("Application/LastFileOpened", message.FileName);

                fileName = message.FileName;
            }
        }
        Job_Open(fileName);
    }

    private bool CanJobOpen(object? objParams)
    {
        // An empty parameter enables the command because the action will ask for a file. A
        // non-empty path is enabled only if that file exists.
        string fileName = objParams.GetParameter<string>(string.Empty);
        if (string.IsNullOrEmpty(fileName))
        {
            return true;
        }
        if (File.Exists(fileName))
        {
            return true;
        }
        return false;
    }

    private void ActionJobFromFile(object? objParam)
    {
        string fileName = objParam.GetParameter<string>(string.Empty);
        // Same pattern as opening a job, but the chosen tabular text file becomes the data source
        // of a new job instead of being opened as a job file.
        if (!File.Exists(fileName))
        {
            MsgShowOpenFile message = new()
            {
                Title = "Create Job From File",
                Filter = "Tabular Text Files (*.csv, *.psv, *.tsv, *.tab, *.txt)|*.csv;*.psv;*.tsv;*.tab;*.txt|All Files (*.*)|*.*",
                InitialDirectory = AppFacilities.GetLastLocation("Application/LastFileOpened", Environment.SpecialFolder.Personal)
            };
            if (ZoneApplication.Current!.Mediator.SendOne(this, message) && message.Proceed)
            {
                AppFacilities.UpdateLastLocation("Application/LastFileOpened", message.FileName);

                fileName = message.FileName;
            }
        }
        // Job_FromFile is called only for a file that exists, so a cancelled dialog leaves no page
        // behind.
        if (File.Exists(fileName))
        {
            Job_FromFile(fileName);
        }
    }

    /// <summary>
    /// An empty parameter is allowed because the action will prompt; any other value must name an
    /// existing file.
    /// </summary>
    private bool ActionCanJobFromFile(object? objParam)
    {
        string fileName = objParam.GetParameter<string>(string.Empty);
        if (string.IsNullOrEmpty(fileName))
        {
            return true;
        }
        return File.Exists(fileName);
    }

    private void ActionJobFromDirectory(object? objParam)
    {
        string folderName = objParam.GetParameter<string>(string.Empty);
        // Falls back to a folder dialog when the parameter is not an existing directory. The
        // chosen folder is recorded as the last folder opened before the job is built from it.
        if (!Directory.Exists(folderName))
        {
            MsgShowOpenFolder message = new()
            {
                Description = "Create Job From Directory",
                SelectedPath = AppFacilities.GetLastLocation("Application/LastFolderOpened", Environment.SpecialFolder.Personal)
            };
            if (ZoneApplication.Current!.Mediator.SendOne(this, message) && message.Proceed)
            {
                AppFacilities.UpdateLastLocation("Application/LastFolderOpened", message.SelectedPath);

                folderName = message.SelectedPath;
            }
        }
        if (Directory.Exists(folderName))
        {
            Job_FromFolder(folderName);
        }
    }

    private bool ActionCanJobFromDirectory(object? objParam)
    {
        // Despite the variable name this checks a folder: empty means "prompt", anything else must
        // be an existing directory.
        string fileName = objParam.GetParameter<string>(string.Empty);
        if (string.IsNullOrEmpty(fileName))
        {
            return true;
        }
        return Directory.Exists(fileName);
    }

    private void ActionJobBatchFile(object? objParam)
    {
        // Only acts on a job editor page. Other page types make this a no-op, which matches
        // ActionCanJobBatchFile.
        if (PageCurrent is PageEditorJobModel document)
        {
            // The parameter defaults to "Yes", and only the exact string "Yes" turns on the run
            // flag. For example, "yes" or "No" both pass false to MakeBatchFile.
            string runArg = objParam.GetParameter("Yes");
            string fileBatch = JobBatch.MakeBatchFile(document.JobRules, InteractiveService.ExeDirectory, runArg == "Yes");
            // MakeBatchFile returns the path of the file it wrote, which is then sent to be shown.
            ZoneApplication.Current!.Mediator.SendOne(this, new MsgShowFile(fileBatch));
        }
    }

    private bool ActionCanJobBatchFile(object? objParam)
    {
        if (PageCurrent is PageEditorJobModel document)
        {
            // A batch file is only offered once the job has been saved, that is, when its rules
            // name a file that exists on disk.
            return System.IO.File.Exists(document.JobRules.FileName);
        }

        return false;
    }

    private void ActionCleanerNew(object? objParams)
    {
        PageIndex = _documentPages.Add(Cleaner_New(AreaZone));
    }

    private bool CanCleanerNew(object? objParams)
    {
        return true;
    }

    private void ActionCleanerOpen(object? objParams)
    {
        // A cleaner reference parameter takes priority and opens straight from the reference. Only
        // when none is given is the parameter read as a file name.
        CleanerReference? cleanerRef = objParams.GetParameter<CleanerReference?>(null);
        if (cleanerRef is not null)
        {
            CleanerOpen(cleanerRef);
            return;
        }
        string fileName = objParams.GetParameter<string>(string.Empty);
        if (!File.Exists(fileName))
        {
            MsgShowOpenFile message = new()
            {
                Title = "Open Data Cleaner",
                Filter = "Data Cleaner (*.dataclean)|*.dataclean|All Files (*.*)|*.*",
                InitialDirectory = AppFacilities.GetLastLocation("Application/LastFileOpened", Environment.SpecialFolder.Personal)
            };
            if (ZoneApplication.Current!.Mediator.SendOne(this, message) && message.Proceed)
            {
                AppFacilities.UpdateLastLocation("Application/LastFileOpened", message.FileName);

                fileName = message.FileName;
            }
        }
        // Cleaner_Open(string) checks File.Exists itself, so a cancelled dialog ends there without
        // opening anything.
        Cleaner_Open(fileName);
    }

    private bool CanCleanerOpen(object? objParams)
    {
        CleanerReference? cleanerRef = objParams.GetParameter<CleanerReference?>(null);
        if (cleanerRef is not null)
        {
            // For a reference parameter, enablement is left to the reference's own CanOpen check.
            return cleanerRef.CanOpen();
        }
        string fileName = objParams.GetParameter<string>(string.Empty);
        if (string.IsNullOrEmpty(fileName))
        {
            return true;
        }
        if (File.Exists(fileName))
        {
            return true;
        }
        return false;
    }

    private void ActionDocumentOpen(object? objParams)
    {
        // Document_Open picks job, cleaner or data document handling from the file extension.
        string fileName = objParams.GetParameter<string>(string.Empty);
        Document_Open(fileName);
    }

    private bool CanDocumentOpen(object? objParams)
    {
        string fileName = objParams.GetParameter<string>(string.Empty);
        // Unlike the job and cleaner open commands, an empty path disables this command, because
        // there is no dialog fallback here.
        if (string.IsNullOrEmpty(fileName))
        {
            return false;
        }
        if (File.Exists(fileName))
        {
            return true;
        }
        return false;
    }

    private void ActionDocumentClose(object? objParams)
    {
        IStreamPageDocument? streamDocument;
        // With no parameter the selected page is closed. Otherwise the parameter must be a
        // document page, and anything else, including a non-document page, turns the close into a
        // no-op.
        if (objParams is null)
        {
            streamDocument = PageCurrentDocument;
        }
        else
        {
            streamDocument = objParams as IStreamPageDocument;
        }
        // The save prompt comes first; if the user cancels or the save fails, the page stays open.
        if (streamDocument is not null && Document_ConfirmClose(streamDocument))
        {
            // Embedded cleaner pages that belong to a job are closed before the job itself. That
            // order lets their references still be found through the job's rules.
            DocumentPages_CloseRelated(streamDocument as PageEditorJobModel);
            streamDocument.Document_Close();
            // Removing the page raises CollectionChanged, which closes any preview tied to a job
            // and disposes the page.
            _documentPages.Remove(streamDocument);
        }
    }

    private bool CanDocumentClose(object? objParams)
    {
        IStreamPage? streamPage;
        if (objParams is null)
        {
            streamPage = PageCurrent;
        }
        else
        {
            streamPage = objParams as IStreamPage;
        }
        if (streamPage is null)
        {
            return false;
        }

        // A page can hide its close button through ShowClose, and the command follows that flag.
        return streamPage.ShowClose;
    }

    private void ActionDocumentSave(object? objParams)
    {
        IStreamPageDocument? streamDocument = PageCurrentDocument;
        if (streamDocument is not null && streamDocument.Document_Save())
        {
            Document_AfterSave(streamDocument);
        }
    }

    /// <summary>
    /// Save is enabled only for a changed document that is not the start page.
    /// </summary>
    private bool CanDocumentSave(object? objParams)
    {
        IStreamPageDocument? streamDocument = PageCurrentDocument;
        if (streamDocument is null)
        {
            return false;
        }
        if (streamDocument is PageStartModel)
        {
            return false;
        }

        return streamDocument.Document_HasChanged();
    }

    private void ActionDocumentSaveAs(object? objParams)
    {
        IStreamPageDocument? streamDocument = PageCurrentDocument;
        if (streamDocument is not null && streamDocument.Document_SaveAs())
        {
            Document_AfterSave(streamDocument);
        }
    }

    /// <summary>
    /// Save As is enabled for any selected page except the start page, whether it has changed or
    /// not.
    /// </summary>
    private bool CanDocumentSaveAs(object? objParams)
    {
        IStreamPage? streamPage = PageCurrent;
        if (streamPage is null)
        {
            return false;
        }
        if (streamPage is PageStartModel)
        {
            return false;
        }

        return true;
    }

    private void ActionDocumentSaveAll(object? objParams)
    {
        // Takes a snapshot of the changed documents before saving, because each save clears the
        // page's changed state.
        List<IStreamPageDocument> documentsChanged = _documentPages.Iterate<IStreamPageDocument>().Where(page => page.Document_HasChanged()).ToList();

        // Changed cleaner pages that are embedded in a job are saved first, and a failure here
        // does not stop the loop.
        IEnumerable<PageEditorCleanerModel> embedPages = documentsChanged.OfType<PageEditorCleanerModel>().Where(page => page.IsEmbedded());
        foreach (PageEditorCleanerModel editorPage in embedPages)
        {
            if (editorPage.Document_Save())
            {
                Document_AfterSave(editorPage);
            }
        }

        // Then every changed document is saved in page order, stopping at the first failed save.
        // The documents after it keep their changes.
        if (documentsChanged.Any())
        {
            foreach (IStreamPageDocument page in documentsChanged)
            {
                if (!page.Document_Save())
                {
                    break;
                }

                Document_AfterSave(page);
            }
        }
    }

    private bool CanDocumentSaveAll(object? objParams)
    {
        return _documentPages.Iterate<IStreamPageDocument>().Any(page => page.Document_HasChanged());
    }

    private void ActionShowGuide(object? objParams)
    {
        PageCurrentDocument?.ShowGuide();
    }

    private bool CanShowGuide(object? objParams)
    {
        // The guide is available on any selected page except the start page.
        return PageCurrent is not null && PageCurrent is PageStartModel == false;
    }

    private void ActionShowPreview(object? objParams)
    {
        // Toggles between the preview panel and no side panel. Setting PanelType builds or drops
        // the panel instance.
        if (PanelType == SidePanelType.Preview)
        {
            PanelType = SidePanelType.None;
        }
        else
        {
            PanelType = SidePanelType.Preview;
        }
    }

    private bool CanShowPreview(object? objParams)
    {
        return PageCurrent is PageEditorJobModel;
    }

    /// <summary>
    /// Handles MsgShowDataDesigner, which ActionShowDataDesigner broadcasts after making sure the
    /// preview side panel exists. Returning true marks the message as handled.
    /// </summary>
    private bool Handler_MsgMsgShowPreview(object sender, MsgShowDataDesigner sourceChanged)
    {
        _ShowPreview(sourceChanged.Open);

        return true;
    }

    private void _ShowPreview(bool openPreview)
    {
        if (openPreview)
        {
            // The first open creates the shared parameters and shows the data builder window,
            // passing ActionPreviewComplete as the completion callback. Later calls only
            // reactivate that window and pass it the same parameters again.
            if (_previewParameters is null)
            {
                _previewParameters = new DataBuilderParameters(this);
                ViewManager!.ShowView<WindowDataBuilderModel>(this, true, (re) =>
                {
                    re.Parameters = _previewParameters;
                }, ActionPreviewComplete);
            }
            else
            {
                ViewManager!.ActivateView<WindowDataBuilderModel>((re) =>
                {
                    re.Parameters = _previewParameters;
                });
            }
        }
        else
        {
            // Closing relies on the view manager; _previewParameters is reset only in
            // ActionPreviewComplete.
            ViewManager!.CloseView<WindowDataBuilderModel>(this);
        }

        // ShowPreview is derived from _previewParameters, so bindings are told to read it again
        // after any open or close request.
        this.RaisePropertyChanged(nameof(ShowPreview));
    }

    private void ActionShowSidePanel(object? objParam)
    {
        // The panel type comes from the parameter, defaulting to None. Asking for the panel that
        // is already showing turns it off, so the same command toggles.
        SidePanelType panelType = objParam.GetParameter(SidePanelType.None);
        if (panelType == PanelType)
        {
            panelType = SidePanelType.None;
        }
        PanelType = panelType;
    }

    private bool CanShowSidePanel(object? objParam)
    {
        SidePanelType panelType = objParam.GetParameter(SidePanelType.None);

        PageEditorJobModel? editor = PageCurrent as PageEditorJobModel;
        // Hiding the side panel is always allowed; showing any other panel type needs a job editor
        // as the selected page.
        return (panelType == SidePanelType.None) || (editor is not null);
    }

    private void ActionPreviewComplete(WindowDataBuilderModel editRuleSetModel, bool? bResult)
    {
        // Runs when the data builder window finishes. It clears the parameters so the next preview
        // request opens a new window instead of activating a closed one.
        _previewParameters = null;
        this.RaisePropertyChanged(nameof(ShowPreview));
    }

    private void ActionShowDataDesigner(object? objParams)
    {
        // Makes sure the preview side panel exists before broadcasting. The broadcast is only sent
        // when that panel is the throughput model.
        if (PanelType != SidePanelType.Preview)
        {
            PanelType = SidePanelType.Preview;
        }

        if (SidePanelCurrent is PanelJobThroughPutModel)
        {
            Zone!.Mediator.SendAll(this, new MsgShowDataDesigner() { Open = true });
        }
    }

    private bool CanShowDataDesigner(object? objParams)
    {
        return PageCurrent is PageEditorJobModel;
    }

    private void ActionDataProfilesEdit(object? objParam)
    {
        // The profile editor receives the service's current profiles and _SaveProfiles as its save
        // callback, and is shown inline.
        IDataStreamResourceService dataSource = ZoneApplication.Current!.Services.Locate<IDataStreamResourceService>();

        DataProfileEditParams executeJobParameters = new (dataSource.DataProfiles, _SaveProfiles);
        ViewManager!.ShowViewInline<WindowEditDataProfileModel>(this, (re) =>
        {
            re.Parameters = executeJobParameters;
        });
    }

    private void _SaveProfiles(DataProfileCollection seperatorFormats)
    {
        IDataStreamResourceService dataSource = ZoneApplication.Current!.Services.Locate<IDataStreamResourceService>();
        // Only the profiles that ValidSeparatorFormats returns are written back to the shared
        // service.
        dataSource.DataProfiles.SetFromCopy(seperatorFormats.ValidSeparatorFormats());
    }

    private void ActionOptions(object? objParam)
    {
        Options_Show();
    }

    private void ActionAbout(object? objParam)
    {
        // These dialogs are requested by bubbling a message up through the zone.
        Zone.SendOneBubble(this, new MsgShowAbout());
    }

    private void ActionCheckLicense(object? objParam)
    {
        Zone.SendOneBubble(this, new MsgShowCheckLicense(true));
    }

    private bool CanCheckLicense(object? objParam)
    {
        // License checking is offered only when full licenses are present.
        return AppLicenses.Licenses.HaveFullLicenses();
    }

    private void ActionCheckNetwork(object? objParam)
    {
        Zone.SendOneBubble(this, new MsgShowCheckNetwork(true));
    }

    private void ActionCheckVersion(object? objParam)
    {
        MsgShowCheckVersion initialMssage = new MsgShowCheckVersion();
        // Nothing happens unless a handler took the version message. Success decides between
        // installing on close and showing the update.
        if (Zone.SendOneBubble(this, initialMssage))
        {
            // When Success is true, the update is flagged to install on close and all windows are
            // closed; a missing or false Success shows the update UI instead.
            if (initialMssage.Success.GetValueOrDefault(false))
            {
                IDataStreamWindowManagerService? windowService = ZoneApplication.Current!.Services.Locate<IDataStreamWindowManagerService>();
                _appUpdateService!.InstallOnClose = true;
                windowService?.CloseAllWindows();
            }
            else
            {
                _appUpdateService!.ShowUpdate();
            }
        }
    }

    private void ActionManageLicenses(object? objParam)
    {
        Zone.SendOneBubble(this, new MsgShowManageLicenses());
    }

    public WindowMainModel()
    {
        // TryLocate leaves the update service null when none is registered. Other members check
        // for null before using it, except the update check command.
        _appUpdateService = ZoneApplication.Current!.Services.TryLocate<IAppUpdateService>();

        _messageBarHostModel = new(this);

        // Reading SharedResources here resolves the resource service for the first time. Both
        // processors are hooked before the monitor and pages exist, and DisposeObject unhooks
        // them.
        SharedResources.SharedProcessor.TaskStarting += Processor_TaskStarting;
        SharedResources.SharedProcessor.TaskComplete += Processor_TaskComplete;
        SharedResources.JobProcessor.TaskStarting += JobProcessor_TaskStarting;
        SharedResources.JobProcessor.TaskComplete += JobProcessor_TaskComplete;

        _taskProcessMonitor = new Popup_CurrentProcessModel(SharedResources.JobProcessor);

        // The collection receives a factory that builds a start page for the current zone.
        _documentPages = new CenterPageCollection(() =>
        {
            return new PageStartModel(Zone);
        });
        // Hooked before the title is built, so later adds and removes keep the title, panels and
        // page counts in step.
        _documentPages.CollectionChanged += _documentPages_CollectionChanged;
        Application_UpdateTitle();

        // The timer runs only at runtime, never in the designer. The 50 ms interval sets the
        // largest delay before deferred refresh work runs.
        if (!BaseCoreViewModel.InDesignMode())
        {
            _timerUpdate.Tick += _timerUpdate_Tick;
            _timerUpdate.Interval = TimeSpan.FromMilliseconds(50);
            _timerUpdate.IsEnabled = true;
        }
    }

    protected override void DisposeObject()
    {
        if (!BaseCoreViewModel.InDesignMode())
        {
            // Mirrors the constructor: the timer is stopped and unhooked only when it was started,
            // and the handlers are removed before the base class disposes.
            _timerUpdate.Tick -= _timerUpdate_Tick;
            _timerUpdate.IsEnabled = false;
        }

        _documentPages.CollectionChanged -= _documentPages_CollectionChanged;

        SharedResources.JobProcessor.TaskStarting -= JobProcessor_TaskStarting;
        SharedResources.JobProcessor.TaskComplete -= JobProcessor_TaskComplete;
        SharedResources.SharedProcessor.TaskStarting -= Processor_TaskStarting;
        SharedResources.SharedProcessor.TaskComplete -= Processor_TaskComplete;

        if (_messageBarHostModel is not null)
        {
            // Clears the current bar item before dropping the host reference.
            _messageBarHostModel.CurrentBarItem = null;
            _messageBarHostModel = null;
        }

        _appUpdateService = null;

        base.DisposeObject();
    }

    protected override void OnViewActivated()
    {
        // Each activation re-checks the clipboard.
        ClipboardManager.CheckClipboardData();

        if (_appUpdateService is not null)
        {
            // The new-version message is shown only when the service reports both that an update
            // exists and that it should be shown. It is then paused so later activations do not
            // show it again.
            if (_appUpdateService.ShouldShowUpdate() && _appUpdateService.HaveUpdate())
            {
                _messageBarHostModel!.ShowNewVersionMessage();
                _appUpdateService.PauseUpdate();
            }
        }

        base.OnViewActivated();
    }

    protected override void OnZoneChanging()
    {
        base.OnZoneChanging();
    }

    protected override void OnZoneChanged()
    {
        // The zone can be null during a change. Only a real zone gets this model registered, the
        // preview message handler subscribed and a start page ensured.
        if (Zone is not null)
        {
            Zone.Registery.Set(this);
            Zone.Mediator.Register<MsgShowDataDesigner>(this, Handler_MsgMsgShowPreview);
            // Needs Zone to be set, because the start page and later panels are built with it.
            DocumentPages_CheckStart();
        }

        base.OnZoneChanged();
    }

    protected override void OnLicenseChanged(MsgLicenseChanged licenseChanged)
    {
        // A license change can change the non-full mode message and the title, so the next tick
        // refreshes them and re-queries commands.
        _bUpdateMode = true;
        _timerUpdate.IsEnabled = true;

        base.OnLicenseChanged(licenseChanged);
    }

    public Popup_CurrentProcessModel CurrentProcesses => _taskProcessMonitor;

    /// <summary>
    /// Resolved lazily on first use and cached. The null-forgiving operator assumes the service is
    /// always registered.
    /// </summary>
    private IDataStreamResourceService SharedResources => _sharedResource ??= ZoneApplication.Current!.Services.Locate<IDataStreamResourceService>()!;

    public string InstanceTitle
    {
        get => _strInstanceTitle;
        set => SetAndNotify(ref _strInstanceTitle, value);
    }

    public MessageBarHostModel? MessageBar => _messageBarHostModel;

    public int PageIndex
    {
        get => _pageIndex;
        set
        {
            // Clamps the value to the range -1 to Count-1. For example, with 3 pages a value of 5
            // becomes 2; with no pages any value becomes -1.
            value = Math.Max(value, -1);
            value = Math.Min(value, _documentPages.Count - 1);
            // Only a real change notifies the pages and panel state that depend on the selection,
            // and broadcasts MsgSourceJobChanged so listeners can follow the newly selected job.
            if (SetAndNotify(ref _pageIndex, value))
            {
                this.RaisePropertyChanged(nameof(PageCurrent));
                this.RaisePropertyChanged(nameof(IsJobPage));
                this.RaisePropertyChanged(nameof(IsCleanerPage));
                this.RaisePropertyChanged(nameof(CanShowPreview));

                Zone!.Mediator.SendAll(this, new MsgSourceJobChanged());
            }
        }
    }

    public CenterPageCollection Pages => _documentPages;

    public IStreamPage? PageCurrent
    {
        get
        {
            // Returns null while no page is selected or the index is out of range, instead of
            // throwing.
            if (_pageIndex >= 0 && _pageIndex < _documentPages.Count)
            {
                return _documentPages[_pageIndex];
            }

            return null;
        }
    }

    public IStreamPageDocument? PageCurrentDocument
    {
        get
        {
            if (_pageIndex >= 0 && _pageIndex < _documentPages.Count)
            {
                // Null for pages that are not documents as well as for no selection.
                return _documentPages[_pageIndex] as IStreamPageDocument;
            }

            return null;
        }
    }

    public bool IsJobPage => PageCurrent is PageEditorJobModel;
    public bool IsCleanerPage => PageCurrent is PageEditorCleanerModel;

    public int JobPageCount => _documentPages.Count(page => page is PageEditorJobModel);
    public int CleanerPageCount => _documentPages.Count(page => page is PageEditorCleanerModel);

    public NotificationCollection NotificationCollection => _notificationCollection;

    /// <summary>
    /// Comes straight from the notification collection; callers raise its change notification after
    /// adding or purging items.
    /// </summary>
    public bool HaveNotifications => _notificationCollection.ShowNotifications;

    public double GridWidth
    {
        get => _gridWidth;
        set
        {
            // A new grid width recomputes both maximum panel widths and then re-applies the
            // current panel widths so their setters clamp them again. For example, a width of 1000
            // gives 250 for the super panel and 650 for the side panel.
            if (!Equals(_gridWidth, value))
            {
                _gridWidth = value;

                _maxSuperPanelWidth = value * 0.25;
                _maxSidePanelWidth = value * 0.65;

                if (SidePanelCurrent is not null)
                {
                    SidePanelWidth = _sidePanelWidth;
                }
                if (SuperPanelCurrent is not null)
                {
                    SuperPanelWidth = _superPanelWidth;
                }
            }
        }
    }

    public double GridHeight
    {
        get => _gridHeight;
        set
        {
            if (!Equals(_gridHeight, value))
            {
                // Only the height is stored; no other state depends on it.
                _gridHeight = value;
            }
        }
    }

    public SuperPanelType SuperPanelType
    {
        get => _superPanelType;
        set
        {
            if (!Equals(_superPanelType, value))
            {
                _superPanelType = value;

                // Each change to Navigation builds a new navigation panel for the current zone.
                // The default label falls through to None, so an unknown type clears the panel.
                switch (_superPanelType)
                {
                    case SuperPanelType.Navigation:
                        SuperPanelCurrent = new PanelNavigationModel(Zone);
                        break;
                    default:
                    case SuperPanelType.None:
                        SuperPanelCurrent = null;
                        break;
                }
            }
        }
    }

    public DataStream.WPFGUI.WindowView.Main.Interface.ISuperPanel? SuperPanelCurrent
    {
        get => _currentSuperPanel;
        private set
        {
            if (!Equals(_currentSuperPanel, value))
            {
                _ = _currentSuperPanel;
                // The registry's Set returns the value that is stored and used as the current
                // panel.
                _currentSuperPanel = Zone!.Registery.Set(value);
                // When the panel is cleared, the type field is reset directly rather than through
                // SuperPanelType, which would call this setter again.
                if (_currentSuperPanel is null)
                {
                    _superPanelType = SuperPanelType.None;
                }

                this.RaisePropertyChanged(nameof(SuperPanelCurrent));
                this.RaisePropertyChanged(nameof(SuperPanelVisible));
                // The width getter returns Auto while there is no panel, so the width is notified
                // together with the panel.
                this.RaisePropertyChanged(nameof(SuperPanelWidth));
            }
        }
    }

    public bool SuperPanelVisible => SuperPanelCurrent is not null;

    public GridLength SuperPanelWidth
    {
        get
        {
            if (SuperPanelCurrent is null) return GridLength.Auto;

            return _superPanelWidth;
        }
        set
        {
            // Widths are ignored while no super panel is shown, which keeps the stored width for
            // the next time it opens.
            if (SuperPanelCurrent is null) return;

            // The maximum is applied first and the minimum of 220 last, so the minimum wins. For
            // example, a 800 grid gives a maximum of 200, and a requested 250 becomes 200 and then
            // 220.
            if (value.Value > _maxSuperPanelWidth)
            {
                value = new GridLength(_maxSuperPanelWidth);
            }
            if (value.Value < 220)
            {
                value = new GridLength(220);
            }

            SetAndNotify(ref _superPanelWidth, value);
        }
    }

    public SidePanelType PanelType
    {
        get => _sidePanelType;
        private set
        {
            if (!Equals(_sidePanelType, value))
            {
                _sidePanelType = value;

                // Only Preview builds a panel, a new throughput model for the current zone each
                // time. Any other type clears the side panel.
                switch (_sidePanelType)
                {
                    case SidePanelType.Preview:
                        SidePanelCurrent = new PanelJobThroughPutModel(Zone);
                        break;
                    default:
                        SidePanelCurrent = null;
                        break;
                }
            }
        }
    }

    public ISidePanel? SidePanelCurrent
    {
        get => _currentSidePanel;
        private set
        {
            if (!Equals(_currentSidePanel, value))
            {
                _ = _currentSidePanel;
                // The registry decides the stored value. A null result resets the type field
                // directly and closes the preview window, so the data builder never outlives its
                // side panel.
                _currentSidePanel = Zone!.Registery.Set(value);
                if (_currentSidePanel is null)
                {
                    _sidePanelType = SidePanelType.None;
                    _ShowPreview(false);
                }

                this.RaisePropertyChanged(nameof(SidePanelCurrent));
                this.RaisePropertyChanged(nameof(SidePanelVisible));
                this.RaisePropertyChanged(nameof(SidePanelWidth));
            }
        }
    }

    public bool SidePanelVisible => SidePanelCurrent is not null;

    public GridLength SidePanelWidth
    {
        get
        {
            if (SidePanelCurrent is null) return GridLength.Auto;

            return _sidePanelWidth;
        }
        set
        {
            // Ignored while no side panel is shown. Only the minimum of 150 is applied here; for
            // example, a requested 90 becomes 150.
            if (SidePanelCurrent is null) return;

            if (value.Value < 150)
            {
                value = new GridLength(150);
            }

            SetAndNotify(ref _sidePanelWidth, value);
        }
    }
    /// <summary>
    /// Starting widths used the first time each panel is shown. Later widths go through the
    /// clamping setters.
    /// </summary>
    private GridLength _superPanelWidth = new (250);
    private SidePanelType _sidePanelType = SidePanelType.None;
    private GridLength _sidePanelWidth = new (200);

    public MRUFileCollection DocumentMRULocations
    {
        get
        {
            // Reading any of the three MRU properties loads all three collections, so the
            // null-forgiving return cannot see a missing list.
            MRUEntries_Load();
            return _mruDocumentLocations!;
        }
    }

    public MRUFileCollection CleanerMRUFiles
    {
        get
        {
            MRUEntries_Load();
            return _mruCleanerFiles!;
        }
    }

    public MRUFileCollection JobMRUFiles
    {
        get
        {
            MRUEntries_Load();
            return _mruJobFiles!;
        }
    }

    bool IDropable.DropSupportsMove()
    {
        // Dropped files are always opened as copies and never moved.
        return false;
    }

    void IDropable.DropData(IDataObject dataObject, IDropableElement? element)
    {
        string[]? files = null;
        if (dataObject.GetDataPresent(DataFormats.FileDrop))
        {
            files = dataObject.GetData(DataFormats.FileDrop, true) as string[];
        }

        // The drop is ignored when it carries no file list or an empty one.
        if (files is null || !files.Any())
        {
            return;
        }

        // Each file goes through Document_Open. Files whose extension is not a job, a cleaner or a
        // known data profile are skipped without a message.
        foreach (string file in files)
        {
            Document_Open(file);
        }
    }

    bool IDropable.CanDropData(IDataObject dataObject, IDropableElement? element)
    {
        // Any file drop is accepted here, whatever the file types; the filtering happens per file
        // when the drop is handled.
        if (dataObject.GetDataPresent(DataFormats.FileDrop))
        {
            return true;
        }
        return false;
    }

    public void ShowNotification(Type typeSource, string message, MessageLevel messageLevel)
    {
        NotificationMessage notifyMessage = new NotificationMessage(typeSource, message, messageLevel);
        _notificationCollection.Messages.Add(notifyMessage);

        this.RaisePropertyChanged(nameof(HaveNotifications));
        // The timer keeps running while notifications are visible, so that old messages get purged
        // on later ticks.
        _timerUpdate.IsEnabled = _notificationCollection.ShowNotifications;
    }

    public void ShowNotification(string uniqueTag, string message)
    {
        NotificationMessage notifyMessage = new NotificationMessage(uniqueTag, message);
        // Messages with the same tag are purged before the new one is added.
        _notificationCollection.RemoveMessageTags(uniqueTag);
        _notificationCollection.Messages.Add(notifyMessage);

        this.RaisePropertyChanged(nameof(HaveNotifications));
        _timerUpdate.IsEnabled = _notificationCollection.ShowNotifications;
    }

    public void ShowMessageHistoryPopup(bool visible)
    {
        // Opens or closes the task progress popup.
        if (CurrentProcesses is not null)
        {
            CurrentProcesses.IsOpen = visible;
        }
    }

    #region Processing

    public void StartProcessing(List<DescriptorPair> listDescriptors, DataCleanExecutor cleanerExecutor, string? sourceName)
    {
        try
        {
            // Outside full licence mode only the first three descriptors are queued. For example,
            // with 10 descriptors only 3 are passed, and since 3 < 10 UpdateLiteMessage(10)
            // arranges a "3 of 10" message on the next tick.
            bool liteMode = AppLicenses.ApplicationMode != ApplicationMode.Full;
            int nProcess = _taskProcessMonitor.ProcessDescriptors(liteMode ? listDescriptors.Take(3) : listDescriptors, cleanerExecutor, sourceName);
            if (nProcess > 0)
            {
                ShowNotification(typeof(CreateJobDescriptorsAction), $"{nProcess} tasks queued for processing", MessageLevel.Information);
                // The timer must run while tasks are active, because each tick polls their status.
                _timerUpdate.IsEnabled = _taskProcessMonitor.IsProcessing;

                if (liteMode && nProcess < listDescriptors.Count)
                {
                    UpdateLiteMessage(listDescriptors.Count);
                }
            }
            else
            {
                ShowNotification(typeof(CreateSourceDescriptorsAction), "No tasks found for processing", MessageLevel.Warning);
            }
        }
        catch (Exception ex)
        {
            // Any failure while queuing is reported as a critical notification instead of being
            // thrown to the command that started the processing.
            ShowNotification(typeof(CreateJobDescriptorsAction), $"Error processing tasks: '{ex.Message}'", MessageLevel.Critical);
        }
    }

    #endregion Processing

    #region Cleaners

    public void CleanerOpen(CleanerReference cleanerReference) => Cleaner_Open(cleanerReference);

    public DataCleanExecutor? ResolveJobCleanersExecutor(DataStream.Engine.Job.JobRules jobRules)
    {
        // A null job yields no executor.
        if (jobRules is null) return null;

        DataCleanExecutor? executor;
        List<OpenCleanerHandle> handles = [];

        // Only references that are both enabled and executable get a handle from the shared cache.
        // With none, the executor is built from an empty sequence.
        foreach (CleanerReference reference in jobRules.CleanerReferences.Where(cref => cref.Enabled && cref.IsExecutable))
        {
            handles.Add(SharedResources.OpenCleanerCache.Open(reference));
        }

        // The executor is built while all handles are still open, and the handles are released
        // right after.
        executor = handles.Select(handle => handle.DataCleaner).CreateExecutor();

        foreach (OpenCleanerHandle handle in handles)
        {
            handle.Dispose();
        }
        return executor;
    }

    public bool HasCleanerChange(DataCleanRules cleanerRules)
    {
        return SharedResources.OpenCleanerCache.HasChanged(cleanerRules);
    }

    public void OnCleanerChanged(IStreamPage sender)
    {
        DocumentPages_CheckState();
    }

    public bool OnCleanerSaving(IStreamPage sender)
    {
        // Only an embedded cleaner is saved through its owning job page, by cleaner ID. The result
        // of that save is returned. Any other page, or an embedded cleaner whose job page cannot
        // be found, returns false.
        if (sender is PageEditorCleanerModel editCleanerModel && editCleanerModel.IsEmbedded())
        {
            PageEditorJobModel? jobEditorModel = OpenPageHelper.FindCleanerJobPage(_documentPages, SharedResources.OpenCleanerCache, editCleanerModel.DataCleaner!);
            if (jobEditorModel is not null)
            {
                return jobEditorModel.Document_SaveEmbeddedCleaner(editCleanerModel.DataCleaner!.ID);
            }
        }
        return false;
    }

    public void OnCleanerSaved(IStreamPage sender)
    {
        // Runs only for a cleaner page that has no cache handle yet but has rules, such as after a
        // save that gave it a file. Other pages open on the same file name are closed, then the
        // rules are wrapped in a new cache handle.
        if (sender is PageEditorCleanerModel editCleanerModel && editCleanerModel.CleanerHandle is null && editCleanerModel.DataCleaner is not null)
        {
            OpenPageHelper.CloseAllFileName<PageEditorCleanerModel>(_documentPages, editCleanerModel.DataCleaner.FileName, page => page != sender);
            editCleanerModel.CleanerHandle = SharedResources.OpenCleanerCache.Wrap(editCleanerModel.DataCleaner);
        }
    }

    public bool OnCleanerClosing(IStreamPage sender)
    {
        if (sender is PageEditorCleanerModel editCleanerModel)
        {
            // The null-forgiving operator assumes every closing cleaner page has a handle. The
            // saved state sent to the job page is the inverse of the cleaner's changed flag.
            bool isSaved = editCleanerModel.CleanerHandle!.DataCleaner.HasChanged() is false;

            IStreamPage? jobEditorModel = OpenPageHelper.UpdateCleanersToJobPage(_documentPages, SharedResources.OpenCleanerCache, editCleanerModel.DataCleaner!, isSaved);
            if (jobEditorModel is not null)
            {
                // A page state check is scheduled only when a job page was updated with the
                // cleaner. The method returns false in every case.
                DocumentPages_CheckState();
            }
        }
        return false;
    }

    #endregion Cleaners

    #region Jobs

    public void OnJobChanged(PageEditorJobModel editorJobModel)
    {
        // Job edits are folded into the next timer pass rather than refreshed at once.
        DocumentPages_CheckState();
    }

    #endregion Jobs

    public void UpdateLiteMessage(int taskCount)
    {
        // Records the requested output count and arranges for the next tick to show the limit
        // message built from it.
        _bUpdateMode = true;
        _outputCount = taskCount;
        _timerUpdate.IsEnabled = true;
    }

    public void ResetPanelWidths()
    {
        // Writes the field directly, skipping the clamping setter, and then notifies the width.
        _sidePanelWidth = new GridLength(200);
        this.RaisePropertyChanged(nameof(SidePanelWidth));
    }

    /// <summary>
    /// On confirm, the preview window is closed (when it is open).
    /// </summary>
    public bool ConfirmClose()
    {
        // Returns false, leaving the preview open, when the user cancels or a save fails.
        if (Document_ConfirmClose())
        {
            _ShowPreview(false);

            return true;
        }
        return false;
    }

    public bool ShowPreview => _previewParameters is not null;

    public void Document_Open(string? fileName)
    {
        if (string.IsNullOrEmpty(fileName))
        {
            return;
        }
        // The extension is lowercased before matching, so "Data.CSV" is handled as ".csv".
        string ext = Path.GetExtension(fileName).ToLower();
        switch (ext)
        {
            case ".datajob":
                Job_Open(fileName);
                break;
            case ".dataclean":
                Cleaner_Open(fileName);
                break;
            default:
                IDataStreamResourceService dataSource = ZoneApplication.Current!.Services.Locate<IDataStreamResourceService>();
                // Any other extension is opened as a data document only when a data profile claims
                // it; otherwise the file is ignored.
                DataProfile? fileFormat = dataSource.DataProfiles.FindFromExtension(ext);
                if (fileFormat is not null)
                {
                    Data_Open(fileName);
                }
                break;
        }
    }

    public bool Document_ShowExisting(string? fileName)
    {
        // Searches only job editor pages by file name and selects the match; returns false and
        // leaves the selection alone when there is none.
        int nFind = OpenPageHelper.IndexOfFileName<PageEditorJobModel>(_documentPages, fileName);
        if (nFind != -1)
        {
            PageIndex = nFind;
            return true;
        }
        return false;
    }

    public void Job_Open(string? fileName)
    {
        try
        {
            // A missing file is ignored. An already open job is only selected again, and the
            // last-opened location is updated only when a new page is added.
            if (File.Exists(fileName))
            {
                int nFind = OpenPageHelper.IndexOfFileName<PageEditorJobModel>(_documentPages, fileName);
                if (nFind == -1)
                {
                    AppFacilities.UpdateLastLocation("Application/LastFileOpened", fileName);
                    nFind = _documentPages.Add(PageEditorJobModel.Job_Open(AreaZone, fileName));
                }
                PageIndex = nFind;
                // The MRU entry is refreshed even when the job was already open.
                MRUJob_AddFile(fileName);
            }
        }
        catch (Exception e)
        {
            // Failures are logged and shown to the user through the mediator instead of being
            // thrown to the caller.
            MsgShowMessage message = new()
            {
                Name = "Open Error",
                Message = $"The following error occurred opening the Job: '{e.Message}'."
            };

            AppLog.Output.WriteError("Open Job Error", e);
            ZoneApplication.Current!.Mediator.SendOne(this, message);
        }
    }

    public void Job_FromFile(string? fileName)
    {
        try
        {
            // The job rules come from the file before any page is added, so a failure there leaves
            // the page collection unchanged.
            PageIndex = _documentPages.Add(PageEditorJobModel.Job_New(AreaZone, JobCreation.FromFile(fileName)));
        }
        catch (Exception e)
        {
            MsgShowMessage message = new()
            {
                Name = "Open Error",
                Message = $"The following error occurred creating the Job: '{e.Message}'."
            };

            AppLog.Output.WriteError("Open Job Error", e);
            ZoneApplication.Current!.Mediator.SendOne(this, message);
        }
    }

    public void Job_FromFolder(string? folderName)
    {
        try
        {
            // Same as Job_FromFile, but the job rules are built from a directory.
            PageIndex = _documentPages.Add(PageEditorJobModel.Job_New(AreaZone, JobCreation.FromDirectory(folderName)));
        }
        catch (Exception e)
        {
            MsgShowMessage message = new()
            {
                Name = "Open Error",
                Message = $"The following error occurred creating the Job: '{e.Message}'."
            };

            AppLog.Output.WriteError("Open Job Error", e);
            ZoneApplication.Current!.Mediator.SendOne(this, message);
        }
    }

    public void Cleaner_Open(CleanerReference cleanerReference)
    {
        try
        {
            // References that cannot execute are ignored. Otherwise an existing page for the
            // reference is reused before a new one is added.
            if (cleanerReference.CanExecute())
            {
                int nFind = OpenPageHelper.IndexOfCleanerReference(_documentPages, cleanerReference);
                if (nFind == -1)
                {
                    nFind = _documentPages.Add(Cleaner_Open(AreaZone, cleanerReference));
                }
                PageIndex = nFind;
                MRUCleaner_AddFile(cleanerReference.FileName());

                // Brings the main window forward, because a reference can be opened from another
                // window.
                ViewManager!.ActivateView<WindowMainModel>();
            }
        }
        catch (Exception e)
        {
            MsgShowMessage message = new()
            {
                Name = "Open Error",
                Message = $"The following error occurred opening the Cleaner: '{e.Message}'."
            };

            AppLog.Output.WriteError("Open Cleaner Error", e);
            ZoneApplication.Current!.Mediator.SendOne(this, message);
        }
    }

    public void Cleaner_Open(string? fileName)
    {
        try
        {
            // Cleaner pages are matched by file name, so a second open of the same file selects
            // the existing page.
            if (File.Exists(fileName))
            {
                int nFind = OpenPageHelper.IndexOfFileName<PageEditorCleanerModel>(_documentPages, fileName);
                if (nFind == -1)
                {
                    AppFacilities.UpdateLastLocation("Application/LastFileOpened", fileName);
                    nFind = _documentPages.Add(Cleaner_Open(AreaZone, fileName));
                }
                PageIndex = nFind;
                MRUCleaner_AddFile(fileName);
            }
        }
        catch (Exception e)
        {
            MsgShowMessage message = new()
            {
                Name = "Open Error",
                Message = $"The following error occurred opening the Cleaner: '{e.Message}'."
            };

            AppLog.Output.WriteError("Open Cleaner Error", e);
            ZoneApplication.Current!.Mediator.SendOne(this, message);
        }
    }

    private PageEditorCleanerModel Cleaner_New(ZoneArea zoneArea)
    {
        // A new cleaner is initialised with undo turned on and wrapped in a cache handle, so it
        // takes part in change tracking like an opened one.
        DataCleanRules cleanerRules = DataCleanRules.CreateNew();
        cleanerRules.InitialiseNew();
        cleanerRules.UndoEnabled = true;

        return new(zoneArea)
        {
            CleanerHandle = SharedResources.OpenCleanerCache.Wrap(cleanerRules)
        };
    }

    private PageEditorCleanerModel Cleaner_Open(ZoneArea zoneArea, string strFileName)
    {
        PageEditorCleanerModel viewCleaner = new(zoneArea);
        // The file is read through the delegate passed to the cache, so reading happens when and
        // if the cache calls it.
        viewCleaner.CleanerHandle = SharedResources.OpenCleanerCache.Open(strFileName, () =>
        {
            return DataCleanRules.FromFile(strFileName);
        });
        return viewCleaner;
    }
    private PageEditorCleanerModel Cleaner_Open(ZoneArea zoneArea, CleanerReference cleanerReference)
    {
        PageEditorCleanerModel viewCleaner = new(zoneArea);

        // Reference-based opens get their handle from the cache directly, without a file loader.
        viewCleaner.CleanerHandle = SharedResources.OpenCleanerCache.Open(cleanerReference);
        return viewCleaner;
    }

    public void Data_Open(string? fileName)
    {
        try
        {
            // Data documents follow the same pattern: reuse a page with the same file name,
            // otherwise add one and record the last-opened location. No MRU entry is kept for
            // them.
            if (File.Exists(fileName))
            {
                int nFind = OpenPageHelper.IndexOfFileName<PageDocumentModel>(_documentPages, fileName);
                if (nFind == -1)
                {
                    AppFacilities.UpdateLastLocation("Application/LastFileOpened", fileName);
                    nFind = _documentPages.Add(PageDocumentModel.Document_Open(AreaZone, fileName));
                }
                PageIndex = nFind;
            }
        }
        catch (Exception e)
        {
            MsgShowMessage message = new()
            {
                Name = "Open Error",
                Message = $"The following error occurred opening the Document: '{e.Message}'."
            };

            AppLog.Output.WriteError("Open Document Error", e);
            ZoneApplication.Current!.Mediator.SendOne(this, message);
        }
    }

    #region Commands

    public ICommand CommandCancelOperation => _cmdCancelOperation ??= new RelayCommand(ActionCancelOperation, CanCancelOperation);

    public ICommand CommandCloseNotification => _cmdCloseNotification ??= new RelayCommand(ActionCloseNotification, CanCloseNotification);
    private void ActionCancelOperation(object? objParams)
    {
        // A missing or wrong parameter gives a null tracker, which makes the cancel a no-op.
        NotificationTracker? notifyTracker = objParams.GetParameter<NotificationTracker?>();
        if (notifyTracker?.Tracker is not null)
        {
            notifyTracker.Tracker.Cancel();
        }
    }

    private bool CanCancelOperation(object? objParams)
    {
        NotificationTracker? notifyTracker = objParams.GetParameter<NotificationTracker?>();
        // Cancel is only enabled while the tracked operation is still active.
        return notifyTracker?.Tracker is not null && notifyTracker.Tracker.IsActive();
    }

    private void ActionCloseNotification(object? objParams)
    {
        NotificationMessage? message = objParams.GetParameter<NotificationMessage?>();

        if (message is not null)
        {
            // Closing a notification only hides it; removal is left to the timed purge.
            message.IsVisible = false;
        }
    }

    private bool CanCloseNotification(object? objParams)
    {
        NotificationMessage? message = objParams.GetParameter<NotificationMessage?>();
        return message is not null && message.IsVisible;
    }

    #endregion Commands

    #region Timer Event

    private void _timerUpdate_Tick(object? sender, EventArgs e)
    {
        // Each flag is cleared before its work runs, so a request raised during that work is
        // picked up on a later tick.
        if (_bUpdateMode)
        {
            _bUpdateMode = false;

            Document_UpdateMessage();
            Application_UpdateTitle();
            // Prompts WPF to re-query command CanExecute state after the title or message has
            // changed.
            CommandManager.InvalidateRequerySuggested();
        }

        if (_checkPageState)
        {
            _checkPageState = false;

            // Each job page first has its cleaner reference dirty state recomputed from the shared
            // cache and its cleaner display refreshed. Then every page rebuilds its title.
            foreach (IStreamPage newPage in _documentPages)
            {
                if (newPage is PageEditorJobModel jobPage)
                {
                    OpenCleanerHelper.UpdateReferenceDirty(SharedResources.OpenCleanerCache, jobPage.JobRules!);
                    jobPage.RefreshCleaner();
                }

                newPage.UpdateTitle();
            }
            // The start page is reconciled after the titles are refreshed. It may be added,
            // selected or removed, which raises CollectionChanged and schedules another check.
            DocumentPages_CheckStart();

            Application_UpdateTitle();
        }

        #region Notifications & Process

        // Purging runs on every tick, with separate keep times for messages, warnings and finished
        // tasks.
        _notificationCollection.PurgeOldMessages(VisualTiming.TIME_KEEP_MESSAGES, VisualTiming.TIME_KEEP_WARNINGS);
        _notificationCollection.PurgeOldTasks(VisualTiming.TIME_KEEP_TASKS);

        if (!_notificationCollection.ShowNotifications)
        {
            this.RaisePropertyChanged(nameof(HaveNotifications));
        }

        if (_taskProcessMonitor.IsProcessing)
        {
            _taskProcessMonitor.CheckStatus();
        }
        // The timer stops itself only when nothing is visible and no task is running. Any later
        // flag, notification or processing request turns it back on.
        if (!_notificationCollection.ShowNotifications && !_taskProcessMonitor.IsProcessing)
        {
            _timerUpdate.IsEnabled = false;
        }

        #endregion Notifications & Process
    }
    #endregion

    #region Processor Events

    private void Processor_TaskStarting(Background sender, TaskEventEventArgs args)
    {
        // The processor event is handed to the application dispatcher with BeginInvoke. The
        // tracker list and timer are then updated on the UI thread after this handler returns.
        Delegate notifyStart = new Action<TaskEventEventArgs>(Processor_TaskStartingSync);
        Application.Current.Dispatcher.BeginInvoke(notifyStart, args);
    }

    private void Processor_TaskStartingSync(TaskEventEventArgs args)
    {
        // Each starting task gets a tracker in the notification list, which drives the cancel
        // command and the progress display.
        _notificationCollection.Trackers.Add(new NotificationTracker(args.Tracker));
        this.RaisePropertyChanged(nameof(HaveNotifications));
        _timerUpdate.IsEnabled = _notificationCollection.ShowNotifications;
    }

    private void Processor_TaskComplete(Background sender, TaskEventEventArgs args)
    {
    }

    private void JobProcessor_TaskStarting(JobExecuteManager sender, DataCleanTaskEventEventArgs args)
    {
    }

    private void JobProcessor_TaskComplete(JobExecuteManager sender, DataCleanTaskEventEventArgs args)
    {
    }

    #endregion Processor Events

    #region Pages

    private void _documentPages_CollectionChanged(object? sender, NotifyCollectionChangedEventArgs e)
    {
        switch (e.Action)
        {
            // After an add, DocumentPages_SelectStart only acts if the collection holds exactly
            // the start page.
            case NotifyCollectionChangedAction.Add:
                DocumentPages_SelectStart();
                break;
            case NotifyCollectionChangedAction.Remove:
                // Each removed job page first closes a preview panel that belongs to it. Every
                // removed page that is disposable is then disposed, so the collection's owner
                // releases pages it removes.
                foreach (object item in e.OldItems!)
                {
                    if (item is PageEditorJobModel editorJobModel)
                    {
                        SidePanel_JobClosing(editorJobModel);
                    }
                    if (item is IDisposable disposable)
                    {
                        disposable.Dispose();
                    }
                }
                break;
        }
        // Every change to the collection schedules a page state pass and notifies the counts of
        // job and cleaner pages.
        DocumentPages_CheckState();
        this.RaisePropertyChanged(nameof(JobPageCount));
        this.RaisePropertyChanged(nameof(CleanerPageCount));
    }

    public void DocumentPages_CheckState()
    {
        _checkPageState = true;
        // Only sets the flag and wakes the timer; the actual refresh runs on the next tick.
        _timerUpdate.IsEnabled = true;
    }

    private void DocumentPages_SelectStart()
    {
        // Selects index 0 only when the single remaining page is the start page.
        if (_documentPages.Count == 1)
        {
            int nStart = OpenPageHelper.FindFirstType<PageStartModel>(_documentPages);
            if (nStart == 0)
            {
                PageIndex = nStart;
            }
        }
    }

    private void DocumentPages_CheckStart()
    {
        // An empty collection gets a start page, one lone start page is selected, and with more
        // than one page every start page is removed. The start page therefore only shows when
        // nothing else is open.
        if (_documentPages.Count == 0)
        {
            PageIndex = _documentPages.Add(new PageStartModel(Zone));
        }
        else if (_documentPages.Count == 1)
        {
            int nStart = OpenPageHelper.FindFirstType<PageStartModel>(_documentPages);
            if (nStart == 0)
            {
                PageIndex = nStart;
            }
        }
        else if (_documentPages.Count > 1)
        {
            // Removing pages raises CollectionChanged again, which disposes the start page and
            // schedules another state check.
            _documentPages.RemoveAll(page => page is PageStartModel);
        }
    }

    private void DocumentPages_CloseRelated(PageEditorJobModel? editorJob)
    {
        // Non-job pages and jobs without rules have no related pages to close.
        if (editorJob?.JobRules is null)
        {
            return;
        }

        foreach (CleanerReferenceEmbedded cleanReference in editorJob.JobRules.CleanerReferences.OfType<CleanerReferenceEmbedded>())
        {
            // Only embedded cleaner references are followed. Their pages are closed and removed
            // without a save prompt, because the owning job's confirmation has already run.
            int nFind = OpenPageHelper.IndexOfCleanerReference(_documentPages, cleanReference);
            if (nFind != -1)
            {
                (_documentPages[nFind] as IStreamPageDocument)?.Document_Close();
                _documentPages.RemoveAt(nFind);
            }
        }
    }

    #endregion Pages

    #region Side Panel

    private void SidePanel_JobClosing(PageEditorJobModel editorJob)
    {
        // The side panel is cleared only when its preview shows this job. Clearing it also closes
        // the preview window through SidePanelCurrent.
        if (Equals((SidePanelCurrent as ISidePanelPreviewContainer)?.JobContainer, editorJob))
        {
            // Close side panel preview
            SidePanelCurrent = null;
        }
    }

    #endregion Side Panel

    #region Messages

    private void Application_UpdateTitle()
    {
        string status = string.Empty;
        bool hasAny = false;

        // The start page is not counted. For example, two job pages with one of them changed give
        // "2 Open Document(s)" and the changed marker.
        int pageCount = _documentPages.Count(page => page is PageStartModel == false);
        if (pageCount > 0)
        {
            int dirtyCount = _documentPages.Iterate<IStreamPageDocument>().Count(page => page.Document_HasChanged());
            status = $"{pageCount} Open Document(s)";
            hasAny = dirtyCount > 0;
        }

        InstanceTitle = TitleHelper.MakeApplicationTitle("Garridor Data Stream", status, hasAny);
    }

    public void Location_Open(string rootPath)
    {
        // Switches to navigation, which builds the panel if it is not already showing.
        SuperPanelType = SuperPanelType.Navigation;

        // The location is added to the MRU only if the navigation panel reports that it opened it.
        if (SuperPanelCurrent is PanelNavigationModel model && model.Location_Open(rootPath))
        {
            MRUDocument_AddLocation(rootPath);
        }
    }

    #endregion Messages

    #region Utility

    private bool Document_ConfirmClose(IStreamPageDocument streamPage)
    {
        bool bCheck = true;

        // An unchanged document passes without a prompt. A changed one asks to save: choosing save
        // returns the save result, declining returns true, and cancelling returns false.
        if (streamPage is not null && streamPage.Document_HasChanged())
        {
            MsgActionConfirmSingle messageSave = new()
            {
                Name = "Confirm Close",
                Message = $"The current {streamPage.Class} has changed. Would you like to save it?",
                ShowCancel = true
            };

            ZoneApplication.Current!.Mediator.SendOne(this, messageSave);
            if (messageSave.Proceed)
            {
                bCheck = streamPage.Document_Save();
            }
            else
            {
                bCheck = !messageSave.Cancelled;
            }
        }

        return bCheck;
    }

    private bool Document_ConfirmClose()
    {
        bool bCheck = true;

        // All changed documents are listed in one prompt. On confirm they are saved in page order
        // until the first failure, which returns false and blocks the close.
        List<IStreamPageDocument> pageChanged = _documentPages.Iterate<IStreamPageDocument>().Where(page => page.Document_HasChanged()).ToList();

        if (pageChanged.Any())
        {
            MsgActionConfirmMultiple message = new()
            {
                Name = "Confirm Close",
                Message = "The following items have changed. Would you like to save them?",
                Items = pageChanged.Select(page => page.Title).ToList(),
                ShowCancel = true
            };

            ZoneApplication.Current!.Mediator.SendOne(this, message);
            if (message.Proceed)
            {
                foreach (IStreamPageDocument page in pageChanged)
                {
                    bCheck = page.Document_Save();
                    if (!bCheck) break;
                }
            }
            else
            {
                // Declining saves still allows the close; only Cancel stops it.
                bCheck = !message.Cancelled;
            }
        }

        return bCheck;
    }

    private void Document_AfterSave(IStreamPage streamPage)
    {
        if (streamPage is PageEditorJobModel)
        {
            // Job pages are added to the MRU by page name and cleaner pages by file name.
            MRUJob_AddFile(streamPage.Name!);
        }
        if (streamPage is PageEditorCleanerModel cleanerPage)
        {
            MRUCleaner_AddFile(cleanerPage.FileName);
        }
        // Any save schedules a page state check, so job pages pick up cleaner changes and titles
        // refresh.
        OnCleanerChanged(streamPage);
    }

    private void Document_UpdateMessage()
    {
        // The limit message shows only when pages are open, the licence is not full and more than
        // three outputs were asked for. Otherwise the message is cleared by passing an empty
        // string.
        if (Pages.Count > 0 && AppLicenses.ApplicationMode != ApplicationMode.Full && _outputCount > 3)
        {
            DocumentFileMacros.Document_ShowMessage(ViewManager!, this, $"Data Stream will only process 3 of {_outputCount} output files in Lite mode.\nGet Garridor Data Stream PRO for full usage.");
        }
        else
        {
            DocumentFileMacros.Document_ShowMessage(ViewManager!, this, string.Empty);
        }
    }

    #endregion Utility

    #region Options

    public void Options_Show()
    {
        OptionsParams executeJobParameters = new (AppFacilities.AppSettings, AppFacilities.UserSettings);

        // The options view works on the current application and user settings. Only a true result,
        // not false or null, applies and saves them.
        bool? bPassed = ViewManager!.ShowViewInline<WindowOptionsModel>(this, (re) =>
        {
            re.Parameters = executeJobParameters;
        });

        if (bPassed == true)
        {
            // The environment and shared resources are refreshed before saving, in this order.
            AppEnvironment.RefreshSettings();
            SharedResources.RefreshSettings();
            SharedResources.RefreshDefaultValues();
            AppFacilities.SaveSettings();
        }
    }

    #endregion Options
    private void MRUDocument_AddLocation(string fileName)
    {
        MRUEntries_Load();

        // Loads the MRU lists first, then adds the location and notifies the bound MRU list.
        _mruDocumentLocations!.AddEntry(fileName);
        this.RaisePropertyChanged(nameof(DocumentMRULocations));
    }
    private void MRUCleaner_AddFile(string? fileName)
    {
        // Cleaner pages without a file name, such as a new unsaved cleaner, are never added to the
        // MRU.
        if (string.IsNullOrEmpty(fileName))
        {
            return;
        }

        MRUEntries_Load();

        _mruCleanerFiles!.AddEntry(fileName);
        this.RaisePropertyChanged(nameof(CleanerMRUFiles));
    }
    private void MRUJob_AddFile(string fileName)
    {
        MRUEntries_Load();

        _mruJobFiles!.AddEntry(fileName);
        this.RaisePropertyChanged(nameof(JobMRUFiles));
    }

    private void MRUEntries_Load()
    {
        // All three lists are assigned together, so checking the location list alone is enough to
        // tell whether they are loaded.
        if (_mruDocumentLocations is null)
        {
            _mruDocumentLocations = SharedResources.MRUFilesLocation;
            _mruJobFiles = SharedResources.MRUFilesJob;
            _mruCleanerFiles = SharedResources.MRUFilesCleaner;
        }
    }
}
