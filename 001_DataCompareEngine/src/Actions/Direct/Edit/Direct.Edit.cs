/*
 * Defines grid commands that copy cells, column names, HTML or Markdown to the clipboard, plus cut
 * and delete. Each Execute first re-runs its own static CanExecute, then reads the data view and
 * selection from the presenter of context.ResolveSide(). The copy commands build a WPF DataObject
 * and hand it to Clipboard.SetDataObject. A COMException there becomes an Error ResultMessage and
 * a log entry, and the command returns null. Cut runs the copy and then a fresh delete, but only
 * if the copy left no error. Delete wraps its edits in BeginCapture/EndCapture on the view's
 * source and returns the captured change.
 */
using System;
using System.Windows;
using System.Collections.Generic;

using WelmeLio.Core.Architecture.Logging;
using WelmeLio.Core.Architecture.Logging.Extentions;
using WelmeLio.Core.Architecture.Logging.Interface;

using WelmeLio.Core.TextTable.TabularFormat;
using WelmeLio.Core.TextTable.Storage.TextStoreEditable;
using WelmeLio.Core.TextTable.Storage.TextStoreEditable.Views;
using WelmeLio.Core.TextTable.Storage.TextStoreEditable.Interfaces;
using WelmeLio.Core.TextTable.Storage.TextStoreEditable.CellOperation;
using WelmeLio.Core.TextTable.Storage.TextStoreEditable.Extensions;

using WelmeLio.ApplicationCore.WPF.Windows;
using WelmeLio.Core.MVVM.Extensions;
using WelmeLio.Windows.API.Helper;

using DataApp.Shared.Engine.ExchangeEdit.Interface;
using DataApp.Shared.Engine.Helper;
using DataApp.Shared.WPFGUI.Macro;
using DataApp.Shared.Engine.ExchangeEdit.Configuration;

using DataCompare.Engine.Actions.Helper;
using DataCompare.Engine.Actions.Interface;
using DataCompare.Engine.Actions.Shared;
using DataCompare.Engine.Actions.Shared.Constant;
using DataCompare.Engine.Actions.Shared.Model;

namespace DataCompare.Engine.Actions.Direct.Edit
{
	/// <summary>
	/// Copies the column headers of the current selection
	/// or the whole view to the clipboard.
	/// </summary>
	public class CmdActionCopyColumnNamesView : CmdActionBase
    {
        public CmdActionCopyColumnNamesView()
        {
            // With DefaultFormat null, Execute skips CSV formatting and writes one column name per
            // line.
            this.DefaultFormat = null;
        }

        /// <summary>
        /// Although the source can read it in many formats,
        /// we will read the default format by default from this
        /// and allow programmers to setup their own if they want
        /// </summary>
        public IConfiguration DefaultFormat { get; set; }

        public override ActionCapture Execute(ActionContext context, Object objParam) 
        {
            if (!CanExecute(context, objParam))
            {
                return null;
            }

            View objView = context.ResolveSide().Presenter.DocumentView.DataView;
            // The parameter is read as a bool that defaults to false. True copies every column of
            // the view; false copies only the columns under the selection's bounds.
            bool x_fAll = objParam.GetParameter<bool>(false);
            // The "as" cast yields null for any configuration that is not ConfigurationCSV, so
            // such a configuration also falls through to the plain one-name-per-line output.
            ConfigurationCSV x_oParameter = (DefaultFormat as ConfigurationCSV);
            CellSelection oSelection = context.ResolveSide().Presenter.Selection;
            // The iterator spans the selection's bounding rectangle and is consulted only when the
            // parameter is false.
            CellIteratorSource oIter = new CellIteratorSource(objView, oSelection.Bounds);
            System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder();
            System.Windows.IDataObject objClipboardData = (new System.Windows.DataObject());

            IEnumerable<Column> x_oCols;
            if (x_fAll) 
            {
                x_oCols = objView.Columns;
            }
            else
            {
                x_oCols = oIter.Columns();
            }

            // In the plain path a '\n' goes in only once the builder already holds text, so there
            // is no trailing newline. Columns A, B, C give "A\nB\nC".
            if (x_oParameter == null)
            {
                foreach (Column objCol in x_oCols)
                {
                    if (stringBuilder.Length > 0)
                    {
                        stringBuilder.Append('\n');
                    }
                    stringBuilder.Append(objCol.Name);
                }
            }
            else
            {
                // The processor is given the configured delimiters and cell separator.
                // ProcessString returns the value to write and reports through its out flag
                // whether that value needs enclosing.
                CellFormater objCellProcessor = new CellFormater(x_oParameter.Delimeters, x_oParameter.CellSeperator);
                string fieldOpenDelimiter = x_oParameter.Delimeters.FieldOpenString;
                string fieldCloseDelimiter = x_oParameter.Delimeters.FieldCloseString;
                string fieldDelimeter = x_oParameter.Delimeters.FieldSeparateString;
                // When only one of the open and close strings is configured, it is copied to the
                // other so an enclosed name is wrapped symmetrically. Open "\"" with an empty
                // close becomes "\"" on both sides.
                if ((fieldOpenDelimiter.Length > 0) && (fieldCloseDelimiter.Length == 0))
                {
                    fieldCloseDelimiter = fieldOpenDelimiter;
                }
                if ((fieldOpenDelimiter.Length == 0) && (fieldCloseDelimiter.Length > 0))
                {
                    fieldOpenDelimiter = fieldCloseDelimiter;
                }

                foreach (Column objCol in x_oCols)
                {
                    if (stringBuilder.Length > 0)
                    {
                        stringBuilder.Append(fieldDelimeter);
                    }
                    bool fEncesesary;
                    string strModValue = objCellProcessor.ProcessString(objCol.Name, out fEncesesary);
                    // AlwaysSurround overrides the processor's verdict, so every name is enclosed.
                    if (x_oParameter.AlwaysSurround)
                    {
                        fEncesesary = true;
                    }
                    if (fEncesesary)
                    {
                        stringBuilder.Append(fieldOpenDelimiter);
                    }
                    // An empty processed name still gets its enclosing pair when enclosure is
                    // required, producing two adjacent delimiters.
                    if (!string.IsNullOrEmpty(strModValue))
                    {
                        stringBuilder.Append(strModValue);
                    }
                    if (fEncesesary)
                    {
                        stringBuilder.Append(fieldCloseDelimiter);
                    }
                }
            }
            // If no text was built, the data object stays empty but is still passed to the
            // clipboard below.
            if (stringBuilder.Length > 0)
            {
                String szData = stringBuilder.ToString();
                // The same string goes into both the Text and UnicodeText formats, with
                // autoConvert set to true.
                objClipboardData.SetData(DataFormats.Text, szData, true);
                objClipboardData.SetData(DataFormats.UnicodeText, szData, true);
            }
            try
            {
                // The second argument true asks WPF to leave the data on the clipboard after the
                // application exits.
                Clipboard.SetDataObject(objClipboardData, true);
                // RefreshClipboard is set only when the clipboard call did not throw.
                this.RefreshClipboard = true;
            }
            catch (System.Runtime.InteropServices.COMException x_oException)
            {
                // The message text comes from the shared helper on CmdActionCopyView, which names
                // the locking window when one can be found.
                this.ResultMessage = CmdActionCopyView.MakeClipboardLockError();
                this.ResultLevel = MessageLevel.Error;
                AppLog.Output.WriteError("Copying Column Names", "CmdActionCopyColumnNamesView", x_oException);
            }
            // Copying changes no document data, so no ActionCapture is returned.
            return null;
        }

        /// <summary>
        /// Requires CanEditAll and no compare document. In whole-view mode the view must have at
        /// least one column; otherwise the selection must be non-empty.
        /// </summary>
        public static bool CanExecute(ActionContext context, Object objParam) 
        {
            if (!ActionHelper.CanEditAll(context))
            {
                return false;
            }

            if (ActionHelper.HasCompareDocument(context))
            {
                return false;
            }

            bool x_fAll = objParam.GetParameter<bool>(false);
            if (x_fAll)
            {
                if (context.ResolveSide().Presenter.DocumentView.DataView.Columns.Count > 0)
                {
                    return true;
                }
            }
            else
            {
                if (!context.ResolveSide().Presenter.Selection.IsEmpty())
                {
                    return true;
                }
            }

            return false;
        }
    }

	/// <summary>
	/// Copies the current selection as an HTML fragment.
	/// </summary>
	public class CmdActionCopyHTML : CmdActionBase
    {
		/// <summary>
		/// DefaultFormat starts null, and Execute then falls back to a new ConfigurationHTML.
		/// </summary>
		public CmdActionCopyHTML()
		{
		}

        /// <summary>
        /// Although the source can read it in many formats,
        /// we will read the default format by default from this
        /// and allow programmers to setup their own if they want
        /// </summary>
        public IConfiguration DefaultFormat { get; set; }

        public override ActionCapture Execute(ActionContext context, Object objParam) 
        {
            if (!CanExecute(context, objParam))
            {
                return null;
            }

            // True compiles the whole view; false compiles a view limited to the selection.
            bool x_fAll = objParam.GetParameter<bool>(false);
            View objView = context.ResolveSide().Presenter.DocumentView.DataView;
            CellSelection oSelection = context.ResolveSide().Presenter.Selection;
            ConfigurationHTML x_oCfg = (DefaultFormat as ConfigurationHTML);
            x_oCfg = x_oCfg ?? new ConfigurationHTML();
            System.Windows.IDataObject objClipboardData;
            string szData;

            if (x_fAll)
            {
                szData = objView.CompileHTMLData(x_oCfg);
            }
            else
            {
                // CreateSelectionView builds a view over the selected cells, and that view is
                // compiled with the same configuration.
                szData = oSelection.CreateSelectionView(objView).CompileHTMLData(x_oCfg);
            }

            objClipboardData = (new System.Windows.DataObject());
            if (!string.IsNullOrEmpty(szData))
            {
                // The HTML source goes in as UnicodeText, and CopyHtmlToDataObject adds it to the
                // same data object a second time.
                objClipboardData.SetData(DataFormats.UnicodeText, szData, true);
                Functions.CopyHtmlToDataObject(objClipboardData, szData);
            }

            try
            {
                Clipboard.SetDataObject(objClipboardData, true);
                RefreshClipboard = true;
            }
            catch (System.Runtime.InteropServices.COMException x_oException)
            {
                this.ResultMessage = CmdActionCopyView.MakeClipboardLockError();
                this.ResultLevel = MessageLevel.Error;
                AppLog.Output.WriteError("Copying HTML", "CmdActionCopyHTML", x_oException);
            }
            return null;
        }

        /// <summary>
        /// Requires read access, no compare document and a non-empty selection. The licence row
        /// limit is checked against the selection's height, even when the parameter asks for the
        /// whole view.
        /// </summary>
        public static bool CanExecute(ActionContext context, Object objParam) 
        {
            if (!ActionHelper.CanReadAll(context))
            {
                return false;
            }

            if (ActionHelper.HasCompareDocument(context))
            {
                return false;
            }

            if (context.ResolveSide().Presenter.Selection.IsEmpty())
            {
                return false;
            }

            if (ActionHelper.LocalLicenseService.IsOverRowLimit(context.ResolveSide().Presenter.Selection.Bounds.Height))
            {
                return false;
            }

            return true;
        }
    }

	/// <summary>
	/// Copies the current selection as a Markdown document.
	/// </summary>
	public class CmdActionCopyMarkdown : CmdActionBase
    {
		/// <summary>
		/// DefaultFormat starts null, and Execute then falls back to a new ConfigurationMarkdown.
		/// </summary>
		public CmdActionCopyMarkdown()
		{
		}

        /// <summary>
        /// Although the source can read it in many formats,
        /// we will read the default format by default from this
        /// and allow programmers to setup their own if they want
        /// </summary>
        public IConfiguration DefaultFormat { get; set; }

        public override ActionCapture Execute(ActionContext context, Object objParam) 
        {
            if (!CanExecute(context, objParam))
            {
                return null;
            }

            // True compiles the whole view; false compiles a view restricted to the selection.
            bool x_fAll = objParam.GetParameter<bool>(false);
            View objView = context.ResolveSide().Presenter.DocumentView.DataView;
            CellSelection oSelection = context.ResolveSide().Presenter.Selection;
            ConfigurationMarkdown x_oCfg = (DefaultFormat as ConfigurationMarkdown);
            x_oCfg = x_oCfg ?? new ConfigurationMarkdown();
            System.Windows.IDataObject objClipboardData;
            string szData;

            if (x_fAll)
            {
                szData = objView.CompileMarkdownData(x_oCfg);
            }
            else
            {
                szData = oSelection.CreateSelectionView(objView).CompileMarkdownData(x_oCfg);
            }

            objClipboardData = (new System.Windows.DataObject());
            if (!string.IsNullOrEmpty(szData))
            {
                objClipboardData.SetData(DataFormats.UnicodeText, szData, true);
                // The Markdown text is also placed in the plain text slot of the data object.
                objClipboardData.SetData(DataFormats.Text, szData, true);
            }

            try
            {
                Clipboard.SetDataObject(objClipboardData, true);
                RefreshClipboard = true;
            }
            catch (System.Runtime.InteropServices.COMException x_oException)
            {
                this.ResultMessage = CmdActionCopyView.MakeClipboardLockError();
                this.ResultLevel = MessageLevel.Error;
                AppLog.Output.WriteError("Copying Markdown", "CmdActionCopyMarkdown", x_oException);
            }
            return null;
        }

        /// <summary>
        /// Applies the same checks as the HTML copy: read access, no compare document, a non-empty
        /// selection and a selection height within the licence row limit.
        /// </summary>
        public static bool CanExecute(ActionContext context, Object objParam) 
        {
            if (!ActionHelper.CanReadAll(context))
            {
                return false;
            }

            if (ActionHelper.HasCompareDocument(context))
            {
                return false;
            }

            if (context.ResolveSide().Presenter.Selection.IsEmpty())
            {
                return false;
            }

            if (ActionHelper.LocalLicenseService.IsOverRowLimit(context.ResolveSide().Presenter.Selection.Bounds.Height))
            {
                return false;
            }

            return true;
        }
    }

	/// <summary>
	/// Copies the whole grid or the selected cells to the clipboard.
	/// </summary>
	public class CmdActionCopyView : CmdActionBase
    {
        public CmdActionCopyView()
        {
            DefaultFormat = null;
        }

        /// <summary>
        /// Although the source can read it in many formats,
        /// we will read the default format by default from this
        /// and allow programmers to setup their own if they want
        /// </summary>
        public IConfiguration DefaultFormat { get; set; }

        public override ActionCapture Execute(ActionContext context, Object objParam) 
        {
            if (!CanExecute(context, objParam))
            {
                return null;
            }

            View objView = context.ResolveSide().Presenter.DocumentView.DataView;
            CellSelection oSelection = context.ResolveSide().Presenter.Selection;
            CellIteratorSource iterator = new CellIteratorSource(objView, oSelection.Bounds);
            // With no DefaultFormat set, the CSV copy defaults from ConfigurationExtensions are
            // used.
            IConfiguration oConfig = DefaultFormat ?? ConfigurationExtensions.CreateDefault_CopyCSV();
            string szProcessedSingleCellText;
            System.Windows.IDataObject objClipboardData = (new System.Windows.DataObject());

            // The block captures the cells the iterator visits within the selection bounds. The
            // selection's shape is then applied to it before serialisation.
            CellBlock cells = new CellBlock();
            cells.Capture(objView, iterator);

            cells.UpdateShape(oSelection.Shape);
            // The serialised cell block is stored under the custom format name
            // "TextStoreEditable.CellBlock", alongside the plain text formats set below.
            string xmlData = ClipboardManager.SaveCellBlock(cells);
            objClipboardData.SetData("TextStoreEditable.CellBlock", xmlData);

            // A single cell is copied as its raw value and never passes through ToText's delimiter
            // formatting. Larger blocks are formatted with oConfig.
            if (cells.CellCount == 1)
            {
                szProcessedSingleCellText = cells.GetValue(0, 0);
            }
            else
            {
                szProcessedSingleCellText = cells.ToText(oConfig);
            }

            if (!string.IsNullOrEmpty(szProcessedSingleCellText))
            {
                // The same text is offered as both UnicodeText and CommaSeparatedValue.
                objClipboardData.SetData(DataFormats.UnicodeText, szProcessedSingleCellText, true);
                objClipboardData.SetData(DataFormats.CommaSeparatedValue, szProcessedSingleCellText, true);
            }

            try
            {
                Clipboard.SetDataObject(objClipboardData, true);
                RefreshClipboard = true;
            }
            catch (System.Runtime.InteropServices.COMException x_oException)
            {
                this.ResultMessage = MakeClipboardLockError();
                this.ResultLevel = MessageLevel.Error;
                AppLog.Output.WriteError("Copying", "CmdActionCopyView", x_oException);
            }
            return null;
        }

        public static bool CanExecute(ActionContext context, Object objParam) 
        {
            if (!ActionHelper.CanReadAll(context))
            {
                return false;
            }

            if (ActionHelper.HasCompareDocument(context))
            {
                return false;
            }

            if (context.ResolveSide().Presenter.Selection.IsEmpty())
            {
                return false;
            }

            if (ActionHelper.LocalLicenseService.IsOverRowLimit(context.ResolveSide().Presenter.Selection.Bounds.Height))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Builds the user-facing message that every copy command here shows when the clipboard
        /// call throws.
        /// </summary>
        public static string MakeClipboardLockError()
        {
            // The text of the window holding the clipboard is appended only when the lookup
            // returns a non-empty string.
            string szLockingProcess = ClipboardExt.GetLockingWindowText();
            string szError = "The clipboard operation failed.";
            if (!string.IsNullOrEmpty(szLockingProcess))
            {
                szError += "\n\nIt appears to be locked by '" + szLockingProcess + "'.";
            }
            return szError;
        }
    }

	/// <summary>
	/// Copies the current selection to the clipboard and removes the source cells.
	/// </summary>
	public class CmdActionCutView : CmdActionCopyView
    {
        /// <summary>
        /// The copy part runs through the inherited Execute, which reports clipboard failure only
        /// through ResultLevel.
        /// </summary>
        public override ActionCapture Execute(ActionContext context, Object objParam)
        {
            ActionCapture objChangeSet = null;
            base.Execute(context, objParam);
            // The delete runs only when the copy did not set an Error level, so a failed clipboard
            // write leaves the cells in place. On error the method returns null.
            if (this.ResultLevel != MessageLevel.Error)
            {
                // A new delete command performs the removal, and its grid-change capture becomes
                // the result of the cut.
                objChangeSet = (new CmdActionDeleteView()).Execute(context, objParam);
            }
            return objChangeSet;
        }

        /// <summary>
        /// Hides the copy command's CanExecute. Cut depends on delete permission, a non-empty
        /// selection and the licence row limit, and does not call the copy check itself.
        /// </summary>
        public new static bool CanExecute(ActionContext context, Object objParam) 
        {
            if (!CmdActionDeleteView.CanExecute(context, objParam))
            {
                return false;
            }

            if (context.ResolveSide().Presenter.Selection.IsEmpty())
            {
                return false;
            }

            if (ActionHelper.LocalLicenseService.IsOverRowLimit(context.ResolveSide().Presenter.Selection.Bounds.Height))
            {
                return false;
            }

            return true;
        }
    }

	/// <summary>
	/// Deletes the current selected cells. If the selection is a row or group of rows
	/// the rows will be deleted, if a column or group of columns the selection will be
	/// removed, otherwise, the cells will simply be erased. Note, if all the columns or
	/// rows are selected, it will be treated as a column or row selection, regardless how
	/// it was made.
	/// </summary>
	public class CmdActionDeleteView : CmdActionBase
    {
        /// <summary>
        /// StructureChange is set because Execute can remove whole rows or columns.
        /// </summary>
        public CmdActionDeleteView()
        {
            this.StructureChange = true;
        }

        public override ActionCapture Execute(ActionContext context, Object objParam) 
        {
            if (!CanExecute(context, objParam))
            {
                return null;
            }

            View objView = context.ResolveSide().Presenter.DocumentView.DataView;
            CellSelection oSelection = context.ResolveSide().Presenter.Selection;
            CellIteratorSource oIter = new CellIteratorSource(objView, oSelection.Bounds);
            // All edits between BeginCapture and the EndCapture call at the end are collected into
            // one change, and every branch reaches that call.
            objView.Source.BeginCapture();

            // Row selections and select-all both delete rows. Afterwards one row is selected at
            // the old top index.
            if (oSelection.IsRows() || oSelection.IsAll())
            {
                // The top row is read before deletion, while the selection still describes the
                // removed range.
                int iRow = oSelection.Bounds.TopRow;
                objView.RowsDelete(oIter);
                context.ResolveSide().Presenter.SelectRows(iRow, 1);
            }
            else if (oSelection.IsColumns())
            {
                // Column selections delete the columns and then call SelectAll(false) on the
                // presenter.
                objView.ColumnsDelete(oIter);
                context.ResolveSide().Presenter.SelectAll(false);
            }
            else
            {
                // Any other selection only blanks the cell values, leaving the row and column
                // structure as it was.
                objView.RangeBlank(oIter);
            }
            // The capture is built with the selection object read before the edit, and it also
            // holds the changes collected since BeginCapture.
            return new ActionCaptureGridChange(this, context, oSelection, objView.Source.EndCapture());
        }

        /// <summary>
        /// Requires edit access, no compare document and a non-empty selection.
        /// </summary>
        public static bool CanExecute(ActionContext context, Object objParam) 
        {
            if (!ActionHelper.CanEditAll(context))
            {
                return false;
            }

            if (ActionHelper.HasCompareDocument(context))
            {
                return false;
            }

            // A column selection can be deleted only when the data view is a ViewTable; other view
            // types refuse column deletion.
            if (!((context.ResolveSide().Presenter.DocumentView.DataView) is ViewTable) && context.ResolveSide().Presenter.Selection.IsColumns())
            {
                return false;
            }

            if (!context.ResolveSide().Presenter.Selection.IsEmpty())
            {
                return true;
            }

            return false;
        }
    }

}
