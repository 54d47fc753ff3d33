using System;
using System.Windows;
using WelmeLio.ApplicationCore.WPF.Helper;
using WelmeLio.Core.Architecture.Logging;
using WelmeLio.Core.Architecture.Logging.Extentions;
using WelmeLio.Core.MVVM.Extensions;
using WelmeLio.Core.TextTable.Storage.TextStoreEditable.CellOperation;
using WelmeLio.Core.TextTable.Storage.TextStoreEditable.Extensions;
using WelmeLio.Core.TextTable.Storage.TextStoreEditable.Views;
using DataApp.Shared.Engine.Helper;
using DataApp.Shared.WPFGUI.Macro;
using DataApp.Shared.WPFGUI.ViewWindow.TableEditor.Constant;
using DataCompare.Engine.Actions.Helper;
using DataCompare.Engine.Actions.Shared;
using DataCompare.Engine.Actions.Shared.Constant;
using DataCompare.Engine.Actions.Shared.Model;
using DataApp.Shared.Engine.ExchangeEdit.Configuration;
using DataApp.Shared.Engine.ExchangeEdit.Interface;

namespace DataCompare.Engine.Actions.Direct.Edit
{
    /// <summary>
    /// Pastes clipboard content into the active view's data, anchored at the selection.
    /// Two clipboard sources are recognised in order:
    /// (1) a serialised <see cref="CellBlock"/> file previously stored by the clipboard manager — see
    /// <see cref="ClipboardManager.GetCellBlockPath"/>. Whole rows and whole columns are inserted
    /// (replacing a matching row or column selection), other blocks are inserted or replaced at the
    /// selection's left column / top row.
    /// (2) A CSV/TSV text run from the OS clipboard — converted to a block via
    /// <see cref="CellBlockExtensions.ToCellBlock"/> and inserted or replaced at the selection's
    /// left column / top row.
    /// With the Append placement the content is added after the last row or column.
    /// Captures an <see cref="DataCompare.Engine.Actions.Shared.Model.ActionCaptureGridChange"/>
    /// to support undo.
    /// </summary>
    public class CmdActionPasteView : CmdActionBase
    {
        /// <summary>
        /// Initialises a new instance of the <see cref="CmdActionPasteView"/> class.
        /// </summary>
        public CmdActionPasteView()
        {
            // Pasting can add or remove rows and columns, so the action is flagged as a structure
            // change rather than a cell-only edit.
            StructureChange = true;
            // Null options and format leave detection and format choice to the text paste path,
            // which falls back to the standard CSV paste format.
            AutoDetectOptions = null;
            DefaultFormat = null;
        }

        #region Properties
        public ExchangeOptionsCSV AutoDetectOptions { get; set; }
        public IConfiguration DefaultFormat { get; set; }
        #endregion


        /// <summary>
        /// Pastes the clipboard content into the active view.
        /// </summary>
        /// <param name="context">Action context.</param>
        /// <param name="objParam">The parameter.</param>
        /// <returns>The <see cref="ActionCapture"/> to support undo/redo.</returns>
        /// <inheritdoc/>
        public override ActionCapture? Execute(ActionContext context, object? objParam)
        {
            //Get context.
            var viewData = context.ResolveSide().Presenter.DocumentView.DataView;
            var cs = context.ResolveSide().Presenter.Selection;
            // Built before any edit so single-value and row-delete operations work on the
            // selection as it stood when the command started.
            var rangeSource = new CellIteratorSource(viewData, cs.Bounds);

            // Placement mode: Replace (default); ReplaceAll is Replace with the replace-all flag set;
            // Append adds after the last row/column.
            var placement = objParam.GetParameter(CellPlacement.Replace);
            var replaceAll = false;
            if (placement == CellPlacement.ReplaceAll)
            {
                // ReplaceAll is folded into Replace here so every branch below only tests Replace
                // or Append, with the flag carried separately.
                placement = CellPlacement.Replace;
                replaceAll = true;
            }

            // Source priority: CellBlock file → CSV/TSV text.

            #region TT/Cellblock

            if (DataApp.Shared.WPFGUI.Macro.ClipboardManager.GetCellBlockPath() is { } tempPath
                && tempPath.Length > 0)
            {
                // Load the serialised clipboard block.
                var fileBlock = DataApp.Shared.WPFGUI.Macro.ClipboardManager.LoadCellBlock(tempPath, false);
                // An unreadable block file ends the command before capture begins, so no empty
                // undo entry is recorded.
                if (fileBlock == null) { return null; }

                // Every change from here to EndCapture is grouped into one undo step; each branch
                // must fall through to the EndCapture below.
                viewData.Source.BeginCapture();

                // A single cell fills every selected cell instead of being placed once at the
                // top-left corner.
                if (placement == CellPlacement.Replace && fileBlock.IsSingle())
                {
                    viewData.RangeSetValue(rangeSource, fileBlock[0, 0], replaceAll);
                }
                else if (placement == CellPlacement.Replace
                            && fileBlock.IsBlock() && fileBlock.Rows.Count == 1
                            && fileBlock.Columns.Count == cs.Bounds.Width)
                {
                    // A one-row block whose width equals the selection width is written into each
                    // selected row; for example a 3-cell row over a 3-wide, 5-high selection sets
                    // all 15 cells.
                    viewData.RangeSetValues(cs.Bounds, fileBlock.GetRowData(0), replaceAll);
                }
                else if (fileBlock.IsRows())
                {
                    // Append places the rows after the last one, so the start index equals the
                    // current row count.
                    var startRow = placement == CellPlacement.Append
                        ? viewData.Rows.Count
                        : cs.Bounds.TopRow;

                    if (placement != CellPlacement.Append
                        && cs.IsRows())
                    {
                        // When whole rows are selected they are removed first, so the pasted rows
                        // take their place instead of pushing them down.
                        viewData.RowsDelete(rangeSource);
                    }
                    // The start row was taken from the selection top before the delete, so the
                    // insert lands where the deleted rows began.
                    viewData.RowsInsert(startRow, fileBlock);

                    context.ResolveSide().Presenter.SelectRows(startRow, fileBlock.Rows.Count);
                    context.ResolveSide().Presenter.GotoRow(startRow);
                }
                else if (fileBlock.IsColumns())
                {
                    var startColumn = placement == CellPlacement.Append
                        ? viewData.Columns.Count
                        : cs.Bounds.LeftColumn;

                    // As with rows, a whole-column selection is replaced rather than shifted right
                    // by the insert.
                    if (placement != CellPlacement.Append
                        && cs.IsColumns())
                    {
                        viewData.ColumnsDelete(rangeSource);
                    }
                    viewData.ColumnsInsert(startColumn, fileBlock);

                    context.ResolveSide().Presenter.SelectColumns(startColumn, fileBlock.Columns.Count);
                    context.ResolveSide().Presenter.GotoColumn(startColumn);
                }
                else
                {
                    // Insert/Replace at selection.
                    Cell topLeft = (placement == CellPlacement.Append)
                        ? new Cell(cs.Bounds.LeftColumn, viewData.Rows.Count)
                        : new Cell(cs.Bounds.LeftColumn, cs.Bounds.TopRow);

                    // The third argument is true only for Replace, so Append inserts without
                    // overwriting existing cells.
                    viewData.RangeInsert(topLeft, fileBlock,
                        placement == CellPlacement.Replace,
                        replaceAll);

                    var pastedRect = new CellRect(topLeft, fileBlock);
                    context.ResolveSide().Presenter.SelectCells(pastedRect);
                    context.ResolveSide().Presenter.GotoRow(topLeft.Row);
                }

                // The original selection is kept in the capture so undo can restore it.
                return new ActionCaptureGridChange(this, context, cs, viewData.Source.EndCapture());
            }

            #endregion

            #region Text

            string? ans = null;
            // Clipboard access can throw when the clipboard is held by another process, so
            // failures are reported as a result message rather than thrown.
            try { ans = ClipboardHelper.GetClipboardText(Clipboard.GetDataObject()); }
            catch (Exception ex)
            {
                ResultMessage = ex.Message;
                ResultLevel = MessageLevel.Error;
                AppLog.Output.WriteError("Pasting", nameof(CmdActionPasteView), ex);
                return null;
            }
            // A null text result means the clipboard held nothing usable, and the command returns
            // without recording an undo step.
            if (ans != null)
            {
                // Use the command's default format, or the standard CSV paste format when none is set.
                var format = DefaultFormat
                    ?? ConfigurationExtensions.CreateDefault_PasteCSV();

                CellBlock? cb;
                try
                {
                    // Parsing is done before BeginCapture, so a parse failure leaves no open
                    // capture behind.
                    cb = CellBlockExtensions.ToCellBlock(ans, AutoDetectOptions,
                        format.AdaptForPaste());
                }
                catch (Exception ex)
                {
                    ResultMessage = ex.Message;
                    ResultLevel = MessageLevel.Error;
                    AppLog.Output.WriteError("Pasting", nameof(CmdActionPasteView), ex);
                    return null;
                }
                if (cb == null)
                {
                    return null;
                }

                // Text paste has no whole-row or whole-column form; every block goes through the
                // single-cell, one-row or range insert below.
                Cell topLeft = (placement == CellPlacement.Append)
                    ? new Cell(cs.Bounds.LeftColumn, viewData.Rows.Count)
                    : new Cell(cs.Bounds.LeftColumn, cs.Bounds.TopRow);

                viewData.Source.BeginCapture();

                // Single-cell paste into a selection replaces the content of every selected cell.
                if (placement == CellPlacement.Replace && cb.IsSingle())
                {
                    viewData.RangeSetValue(rangeSource, cb[0, 0], replaceAll);
                }
                else
                    if (placement == CellPlacement.Replace
                            && cb.IsBlock() && cb.Rows.Count == 1
                            && cb.Columns.Count == cs.Bounds.Width)
                {
                    viewData.RangeSetValues(cs.Bounds, cb.GetRowData(0), replaceAll);
                }
                else
                {
                    viewData.RangeInsert(topLeft, cb,
                        placement == CellPlacement.Replace,
                        replaceAll);

                    var pastedRect = new CellRect(topLeft, cb);
                    context.ResolveSide().Presenter.SelectCells(pastedRect);
                    context.ResolveSide().Presenter.GotoRow(topLeft.Row);
                }
                return new ActionCaptureGridChange(this, context, cs, viewData.Source.EndCapture());
            }

            #endregion

            // Neither a cell block nor clipboard text was found, so nothing was changed.
            return null;
        }

        /// <summary>
        /// Determines whether this instance can execute the specified action context.
        /// </summary>
        /// <param name="context">Action context.</param>
        /// <param name="objParam">The object parameter.</param>
        /// <returns>Result of the check.</returns>
        public static bool CanExecute(ActionContext context, object? objParam)
        {
            if (!ActionHelper.CanEditAll(context)) return false;
            // Pasting is disabled while a compare document is present.
            if (ActionHelper.HasCompareDocument(context))
            {
                return false;
            }
            // Only possible when the clipboard manager reports data.
            if (ClipboardManager.HaveClipboardData())
                return true;

            return false;
        }
    }
}
