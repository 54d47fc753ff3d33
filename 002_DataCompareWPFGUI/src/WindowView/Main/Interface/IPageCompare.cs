/*
 * Contract for a page that holds a left and a right document panel and the comparison between
 * them. It extends IPage with its container, the background processor, the analysis manager, the
 * action context, the compare document, the difference summary, the activity panels, fonts and a
 * processing flag. Its members open, save and close documents, show and close activity panels,
 * raise notifications, start or clear a compare, and run command actions either directly or as
 * asynchronous work.
 */
using DataCompare.Engine.AsyncOperations.DocumentAnalyser.Interface;
using DataCompare.Engine.Actions.Constant;
using DataCompare.Engine.Actions.Interface;
using DataCompare.Engine.Actions.Shared.Constant;
using DataCompare.Engine.Actions.Shared.Model;
using DataCompare.Engine.AsyncOperations.DocumentAnalyser.Actions.Model;
using DataCompare.Engine.Document.Compare;
using DataCompare.Engine.Document.Compare.Model;
using DataCompare.WPFGUI.WindowView.Main.Page.Shared.Model;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Windows;
using WelmeLio.Core.Architecture;
using WelmeLio.Core.MVVM.EntityRelationship.Interface;
using WelmeLio.Core.Text.Serialisation;
using WelmeLio.Core.Text.Serialisation.Collections.ValueBag;
using WelmeLio.Core.WPFGUI.FontManagment.Model;
using DataCompare.WPFGUI.WindowView.Main.Page.Shared.Interface;
using DataApp.Shared.Engine.ExchangeEdit.Interface;
using DataCompare.WPFGUI.WindowView.Main.Constant;

namespace DataCompare.WPFGUI.WindowView.Main.Interface
{
    public interface IPageCompare : IPage, IViewModel, INotifyPropertyChanged
    {
        IPageContainer PageContainer { get; }
        Background Processor { get; }
        IAnalysisManager AnalysisManager { get; }

        IDocumentPanelData DocumentLeft { get;}
        IDocumentPanelData DocumentRight { get;}
        /// <summary>
        /// A third panel accessor beside the fixed left and right ones; which panel it returns is
        /// up to the implementation.
        /// </summary>
        IDocumentPanelData DocumentCurrent { get;}

        ActionContext ActionContext { get; }

        DocumentCompare CompareDocument { get; }
        /// <summary>
        /// Lets callers test whether a compare exists without reading CompareDocument.
        /// </summary>
        bool HaveCompareDocument { get; }
        DifferenceSummary DiffSummary { get; }

        ActivityPanelModelCollection ActivityPanels { get; }
        IActivityPanel PanelCurrent { get; }
        /// <summary>
        /// Has the type IActivityPanelNavigable, which adds the move first, previous, next and last
        /// commands.
        /// </summary>
        IActivityPanelNavigable PanelCurrentNavigable { get; }

        FontInfo GridMainFontInfo { get; }
        FontInfo CellEditFontInfo { get; }

        Boolean IsProcessing { get; }

        IEnumerable<IDocumentPanelData> AllDocuments();

        void UpdateStatus();
        void OnNavigation(string path);

        #region Exchange 
        NameValueBagObject PanelExchange { get; }

        #endregion

        #region Activity Panel

        bool ActivityPanelCollapsed { get; set; }
        GridLength ActivityPanelHeight { get; set; }

        #endregion

        #region Document

        void Document_New(Engine.Document.DataDocument dataDocument);
        /// <summary>
        /// Creates a document from an adapter, with a column mapping array whose entries may be
        /// null.
        /// </summary>
        void Document_New(IAdapter adapter, int?[] columnMappings);
        bool Document_Open(string fileName);
        /// <summary>
        /// This overload takes a CommandSide to choose the side that receives the file; the
        /// single-argument overload has no side.
        /// </summary>
        bool Document_Open(CommandSide commandSide, string fileName);

        void Document_Close(IDocumentPanelData documentPanel);
        void Documents_Close();
        /// <summary>
        /// closeOnComplete is passed through to the save, and the bool result reports the outcome.
        /// </summary>
        bool Documents_Save(bool closeOnComplete);
        bool Document_IsOpen(String fileName);
        bool Documents_HaveChanged();
        bool Documents_CanSave();
        void Document_ExchangeStart();
        void Document_ExchangeComplete();

       #endregion

        #region Activity Panel

        void ShowActivityPanel(ActivityPanelType viewType);
        bool CanShowActivityPanel(ActivityPanelType viewType);
        void CloseActivityPanel(ActivityPanelType viewType);
        bool CanCloseActivityPanel(ActivityPanelType viewType);
        void CloseActivityPanel();
        bool CanCloseActivityPanel();
        #endregion

        #region Operations

        void ShowMessageHistoryPopup(bool visible);
        void ShowNotification(Type typeSource, string message, MessageLevel messageLevel);
        void ShowNotification(string uniqueTag, string message);

        #endregion

        /// <summary>
        /// Starts a compare from a column map, a culture, and flags for case matching and ignoring
        /// symbols.
        /// </summary>
        void StartDocumentCompare(ColumnMap[] columnMap, CultureInfo region, bool matchCase, bool ignoreSymbols);
        void ClearDocumentCompare();

        /// <summary>
        /// The type parameter must be an ICommandActionAsync, while ProcessCommandAction accepts
        /// any ICommandAction.
        /// </summary>
        void StartCommandAction<TCommand>(TCommand commandAction, object objParams) where TCommand : ICommandActionAsync;
        void ProcessCommandAction(ICommandAction commandAction, object objParams);

        void RefreshSettings();

    }
}
