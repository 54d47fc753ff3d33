/*
 * Adapts a document's View to the text grid. It supplies row and column counts, fills the
 * presenters for column headers, row headers and cells, and turns a click carrying a link into an
 * open-link message. Setting PageDocument points DataSource at that document's DataView.
 * DataSource then subscribes to the view's column and row events, so the grid is refreshed or
 * extended when the data changes. Every presenting method returns early without a data source and
 * checks index ranges before reading.
 */
using DataApp.Shared.WPFGUI.AppearanceManagement.Model;
using DataApp.Shared.WPFGUI.Services;
using WelmeLio.Core.WPFGUI.TextEditor.TextGrid.Source.Specialised;
using WelmeLio.Core.WPFGUI.TextEditor.TextGrid.Source.Specialised.Presenter;
using System;
using WelmeLio.ApplicationCore.WPF.Interfaces;
using WelmeLio.Core.TextTable.Storage.TextStoreEditable.Interfaces;
using WelmeLio.Core.TextTable.Storage.TextStoreEditable;
using WelmeLio.Core.TextTable.Storage.TextStoreEditable.Views;
using WelmeLio.Core.TextTable.Storage.TextStoreEditable.Constant;
using WelmeLio.Core.TextTable.Storage.TextStoreEditable.RowManipulation;
using WelmeLio.Core.WPFGUI.TextEditor.TextGrid.Constant;
using WelmeLio.Core.TextTable.Storage.TextStoreEditable.CellOperation;
using WelmeLio.Core.WPFGUI.TextEditor.TextGrid.Interface;
using DataApp.Shared.Engine.Helper;
using WelmeLio.Core.WPFGUI.TextEditor.TextGrid.Helper;
using WelmeLio.Core.TextTable.Storage.Shared.Interface;
using WelmeLio.Core.Architecture.ZoneManager;
using WelmeLio.Core.WPFGUI.Messages;
using WelmeLio.Core.TextTable.Storage.TextStoreEditable.Extensions;
using WelmeLio.Core.TextTable.Storage.TextStoreEditable.Events;

namespace DataStream.WPFGUI.WindowView.Main.Page.Document.Shared
{
    public class GridViewModel: TextGridModelSimple
    {
        private PageDocumentModel _pageDocument;
        private View _dataSource;

        private readonly GridSchemeHighlight _gridSchemeHighlight;

        /// <summary>
        /// If the service is missing or is not a DataGearAppVisualService, the as-cast yields null
        /// and a newly created default schema is used.
        /// </summary>
        public GridViewModel()
        {
            var appService = ZoneApplication.Current.Services.Locate<IAppVisualService>() as DataGearAppVisualService;
            _gridSchemeHighlight = appService?.SchemeHighlight ?? GridSchemeHighlight.CreateSchema();
        }


        public View DataSource
        {
            get => _dataSource;
            // Handlers are removed from the old view before the swap so that its events no longer
            // reach this model. They are then attached to the new view.
            private set
            {
                if (!Equals(_dataSource, value))
                {
                    if (_dataSource is not null)
                    {
                        _dataSource.Columns.ColumnChange -= Columns_ColumnChange;
                        _dataSource.Rows.RowChange -= Rows_RowChange;
                        _dataSource.Rows.RowBlockChange -= Rows_RowBlockChange;
                    }

                    _dataSource = value;

                    if (_dataSource is not null)
                    {
                        _dataSource.Columns.ColumnChange += Columns_ColumnChange;
                        _dataSource.Rows.RowChange += Rows_RowChange;
                        _dataSource.Rows.RowBlockChange += Rows_RowBlockChange;
                    }
                }
            }
        }

        public PageDocumentModel PageDocument
        {
            get => _pageDocument;
            // The data source is cleared before the new document's view is taken. If the document
            // or its DataDocument is null, DataSource stays null.
            set
            {
                if (!Equals(_pageDocument, value))
                {
                    if (_pageDocument is not null)
                    {
                        DataSource = null;
                    }

                    _pageDocument = value;

                    if (_pageDocument is not null)
                    {
                        DataSource = _pageDocument?.DataDocument?.DataView;
                    }
                }
            }
        }

        /// <summary>
        /// Both counts are 0 while there is no data source, so the grid shows nothing.
        /// </summary>
        public override int ColumnCount => _dataSource?.Columns.Count ?? 0;

        public override int RowCount => _dataSource?.Rows.Count ?? 0;

        public override void PresentGridHeader(CellPresenterGridHeader presenter)
        {
        }
        /// <summary>
        /// Columns that are not plain text are right-aligned. A sort arrow appears only for
        /// ascending or descending sort, and any other direction leaves SortImage untouched.
        /// </summary>
        public override void PresentColumnHeader(CellPresenterColumnHeader presenter)
        {
            if (_dataSource is null)
            {
                return;
            }

            if (_dataSource.Columns.IsIndexInRange(presenter.Column))
            {
                var column = _dataSource.Columns[presenter.Column];

                presenter.ColumnID = column.ID;
                presenter.ColumnName = column.Name;
                presenter.ToolTipText = presenter.ColumnName;
                presenter.ToolTipVisibility = TooltipVisibilityMode.OnlyWhenTrimmed;

                if (column.ColumnType != TextType.Text)
                {
                    presenter.LeftAlign = false;
                }


                RowSortProperty sort = _dataSource.Rows.Sort[column];

                if (sort is not null)
                {
                    switch (sort.Direction)
                    {
                        case SortDirection.Ascending:
                            presenter.SortImage = "triangle-up-filled-small";
                            break;
                        case SortDirection.Descending:
                            presenter.SortImage = "triangle-down-filled-small";
                            break;
                    }
                }
            }
        }

        public override void PresentRowHeader(CellPresenterRowHeader presenter)
        {
            if (_dataSource is null)
            {
                return;
            }

            // For measuring, the row header gets a run of zeros as wide as the largest source row
            // number, with at least 3 digits. For example, 12,345 source rows with an offset of 1
            // gives floor(log10(12346)) + 1 = 5, so "00000". Five rows give 1 digit, which is
            // raised to 3.
            if (CellStateHelper.IsMeasurement(presenter.CellStatus))
            {
                if (_dataSource.Source.Rows.Count > 0)
                {
                    int intLen = Math.Max((int)Math.Floor(Math.Log10(_dataSource.Source.Rows.Count + RowNumberOffset)) + 1, 3);
                    presenter.RowName = new string('0', intLen);
                }
                else
                {
                    presenter.RowName = "000";
                }

                // Only a ViewManual gets a row tooltip while measuring, and only for a row index
                // in range.
                if(_dataSource is ViewManual view)
                {
                    if(view.Rows.IsIndexInRange(presenter.Row))
                    {
                        presenter.ToolTipText = $"Row: {presenter.Row + RowNumberOffset}";
                        presenter.ToolTipVisibility = TooltipVisibilityMode.Always;
                    }
                }
                return;
            }

            if (_dataSource.Rows.IsIndexInRange(presenter.Row))
            {
                var row = _dataSource.Rows[presenter.Row];
                var row_index = presenter.Row;
                var destinationView = _dataSource as ViewManual;

                // In a ViewManual the number shown is the row's position in the underlying source,
                // not in the view. For example, view row 0 that is source row 41 shows 41 plus the
                // offset. These rows also take the multiline text colour.
                if (destinationView is not null)
                {
                    row_index = _dataSource.Source.Rows.GetIndex(row);
                    presenter.TextColor = _gridSchemeHighlight.MultilineTextColor;
                }

                presenter.RowID = row.ID;
                presenter.RowName = (row_index + RowNumberOffset).ToString();
            }
        }

        /// <summary>
        /// Text, IDs, tooltip and alignment are filled first. A measurement pass then returns
        /// before link detection, since sizing needs only the text. A cell becomes clickable only
        /// when CheckForLink returns a path.
        /// </summary>
        public override void PresentCell(CellPresenterCellText presenter)
        {
            if (_dataSource is null)
            {
                return;
            }

            int intRowIndex = presenter.Row;
            int intColIndex = presenter.Column;

            if (_dataSource.Columns.IsIndexInRange(intColIndex) && _dataSource.Rows.IsIndexInRange(intRowIndex))
            {
                var row = _dataSource.Rows[intRowIndex];
                var column = _dataSource.Columns[intColIndex];

                presenter.ColumnID = column.ID;
                presenter.RowID = row.ID;

                presenter.CellText = row[column];
                presenter.ToolTipText = presenter.CellText;
                presenter.ToolTipVisibility = TooltipVisibilityMode.OnlyWhenTrimmed;

                if (column.ColumnType != TextType.Text)
                {
                    presenter.LeftAlign = false;
                }

                if (CellStateHelper.IsMeasurement(presenter.CellStatus))
                {
                    return;
                }

                if (!string.IsNullOrEmpty(presenter.CellText))
                {
                    string linkPath = ContentHelper.CheckForLink(presenter.CellText);

                    if (linkPath is not null)
                    {
                        presenter.ClickParameter = linkPath;
                    }
                }
            }
        }

        /// <summary>
        /// Only a click on a cell whose parameter is a string is handled. The path is sent as
        /// MsgOpenLink through the mediator, and every other command leaves handled as it was.
        /// </summary>
        public override void HandleCommand(ITextGridView view, CommandAction commandAction, Cell address, object commandParameter, ref bool handled)
        {
            if (commandAction == CommandAction.Click)
            {
                if(address.IsCell)
                {
                    if(commandParameter is string path)
                    {
                        ZoneApplication.Current.Mediator.SendOne(this, new MsgOpenLink(path));
                        handled = true;
                    }
                }
            }
        }

        /// <summary>
        /// Reset and Changed redraw the whole grid; other column change types are ignored here.
        /// </summary>
        private void Columns_ColumnChange(IColumnCollection sender, ColumnChangeEventArgs e)
        {
            switch (e.Change)
            {
                case ColumnChangeType.Reset:
                case ColumnChangeType.Changed:
                    NotifyRefresh();
                    break;

                default:
                    break;
            }
        }

        /// <summary>
        /// Reset and Added both go through NotifyAddedRows; other row change types are ignored
        /// here.
        /// </summary>
        private void Rows_RowChange(IRowCollection sender, RowChangeEventArgs e)
        {
            switch (e.Change)
            {
                case RowChangeType.Reset:
                case RowChangeType.Added:
                    NotifyAddedRows();
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Removing a block of rows also goes through NotifyAddedRows, the same path used for added
        /// rows.
        /// </summary>
        private void Rows_RowBlockChange(IRowCollection sender, RowBlockChangeEventArgs e)
        {
            switch (e.Change)
            {
                case RowBlockChangeType.Removed:
                    NotifyAddedRows();
                    break;
            }
        }

    }
}
