/*
 * Feeds a text grid from the ViewSource table of a processor context and draws selection
 * highlights on top. Assigning ContextDirect sets DataSource. DataSource rebuilds four effects
 * (column, row header, row and cell), built from theme colors, and registers them in the grid's
 * effect lists. The selector and operation properties pass rule objects into those effects. The
 * cell effect also receives the column and row selectors, so its highlighting follows them.
 * RefreshSelectors clears the context store and updates every effect before a redraw. The Present
 * methods copy IDs, names and text for each visible position and skip rows outside the table.
 */
using DataApp.Shared.Engine.DataCleanContext;
using WelmeLio.Core.TextTable.Implementation.TableRecord;
using DataStream.WPFGUI.WindowView.DataBuilder.Effects;
using WelmeLio.Core.TextTable.Storage.Shared.Extensions;
using WelmeLio.Core.TextTable.Storage.Shared.Interface;
using WelmeLio.Core.WPFGUI.TextEditor.TextGrid.Helper;
using WelmeLio.Core.WPFGUI.TextEditor.TextGrid.Source.Specialised;
using WelmeLio.Core.WPFGUI.TextEditor.TextGrid.Source.Specialised.Presenter;
using System.Windows;
using System.Windows.Media;

namespace DataStream.WPFGUI.WindowView.DataBuilder.Model
{
    /// <summary>
    /// 基于数据源渲染的网格模型
    /// </summary>
    public class GridModelSource : TextGridModelSimple
    {
        #region   =============== Attributes ===============

        private RecordTable _dataSource;
        private ProcessorContextDirect _processorContext;

        private ColumnSelectorEffect _columnSelectorEffect;
        private RowHeaderSelectorEffect _rowHeaderSelectorEffect;
        private RowSelectorEffect _rowSelectorEffect;
        private CellSelectorEffect _cellSelectorEffect;

        private readonly Color? _colorColumnSelect;
        private readonly Color? _colorRowSelect;
        private readonly Color? _colorCellSelect;
        private readonly Color? _colorCellChange;


        #endregion ============== Attributes ===============
        // 构造
        public GridModelSource()
        {
            // FindResource throws when a key is missing. The "as Color?" cast gives null when the
            // resource is not a Color, and that null is passed on to the effects.
            _colorColumnSelect = Application.Current.FindResource("DataStream.Cleaner.Colors.ColumnSelector.Background") as Color?;
            _colorRowSelect = Application.Current.FindResource("DataStream.Cleaner.Colors.RowSelector.Background") as Color?;
            _colorCellSelect = Application.Current.FindResource("DataStream.Cleaner.Colors.CellOperator.Background") as Color?;
            _colorCellChange = Application.Current.FindResource("DataEdit.Colors.Text.Highlight") as Color?;

        }

        #region        =============== Properties ===============
        /// <summary>
        /// 上下文
        /// </summary>
        public ProcessorContextDirect ContextDirect
        {
            get => _processorContext;
            set
            {
                // The equality check stops the effects from being rebuilt when the same context is
                // assigned again. A null context also sets DataSource to null.
                if (!Equals(_processorContext, value))
                {
                    _processorContext = value;

                    DataSource = _processorContext?.ViewSource;
                }
            }
        }

        /// <summary>
        /// 数据源
        /// </summary>
        public RecordTable DataSource
        {
            get => _dataSource;
            private set
            {
                if (!Equals(_dataSource, value))
                {
                    // Old effects are removed from every list before new ones are made, so effects
                    // tied to the previous table never draw over the new one.
                    if (_dataSource != null)
                    {
                        ColumnHeaderEffects.Clear();
                        GridHeaderEffects.Clear();
                        RowHeaderEffects.Clear();
                        CellEffects.Clear();
                        _columnSelectorEffect = null;
                        _rowHeaderSelectorEffect = null;
                        _rowSelectorEffect = null;
                        _cellSelectorEffect = null;
                    }
                    _dataSource = value;
                    // The effects need both a table and a context. Without them the effect fields
                    // stay null, and the selector setters below return early.
                    if (_dataSource != null && _processorContext != null)
                    {
                        _columnSelectorEffect = new ColumnSelectorEffect(_dataSource, _processorContext, _colorColumnSelect);
                        // The row header effect only takes a color. Unlike the others, it is given
                        // neither the table nor the context.
                        _rowHeaderSelectorEffect = new RowHeaderSelectorEffect(_colorRowSelect);
                        _rowSelectorEffect = new RowSelectorEffect(_dataSource, _processorContext, _colorRowSelect);
                        _cellSelectorEffect = new CellSelectorEffect(_dataSource, _processorContext, _colorCellSelect, _colorCellChange);

                        ColumnHeaderEffects.Add(_columnSelectorEffect);
                        // One row effect instance serves both the grid header and the row headers,
                        // so both show the same row selection.
                        GridHeaderEffects.Add(_rowSelectorEffect);
                        RowHeaderEffects.Add(_rowSelectorEffect);
                        CellEffects.Add(_cellSelectorEffect);
                    }

                    // A redraw happens on every real table change, including a change to null.
                    NotifyRefresh();
                }

            }
        }

        /// <summary>
        /// 列选择器
        /// </summary>
        public DataApp.Shared.Engine.DataClean.Rules.Selection.Column.Shared.RuleSelectionColumn_Base ColumnSelector
        {
            get => _columnSelectorEffect?.Selector;
            set
            {
                // A value assigned before a table is loaded is dropped, not stored. Selectors must
                // therefore be set again after ContextDirect changes.
                if (_columnSelectorEffect == null)
                    return;

                if (!Equals(_columnSelectorEffect.Selector, value))
                {
                    _columnSelectorEffect.Selector = value;
                    // The cell effect is kept in step so that cell highlighting follows the column
                    // selection. It is not null here, because DataSource creates and clears the
                    // effects together.
                    _cellSelectorEffect.ColumnSelector = value;
                    NotifyRefresh();
                }
            }
        }

        /// <summary>
        /// 行头 选择器
        /// </summary>
        public DataApp.Shared.Engine.DataClean.Rules.Selection.Row.Selectors.RuleSelectionRow_Header RowHeaderSelector
        {
            get => _rowHeaderSelectorEffect?.Selector;
            set
            {
                if (_rowHeaderSelectorEffect == null)
                    return;

                if (!Equals(_rowHeaderSelectorEffect.Selector, value))
                {
                    // Only the row header effect is updated; the cell effect does not take the row
                    // header selector.
                    _rowHeaderSelectorEffect.Selector = value;
                    NotifyRefresh();
                }
            }
        }

        /// <summary>
        /// 行选择器
        /// </summary>
        public DataApp.Shared.Engine.DataClean.Rules.Selection.Row.Shared.RuleSelectionRow_Base RowSelector
        {
            get => _rowSelectorEffect?.Selector;
            set
            {
                if (_rowSelectorEffect == null)
                    return;

                if (!Equals(_rowSelectorEffect.Selector, value))
                {
                    _rowSelectorEffect.Selector = value;
                    // As with the column selector, the cell effect takes the same row selector so
                    // that cell highlighting is limited to the selected rows.
                    _cellSelectorEffect.RowSelector = value;
                    NotifyRefresh();
                }
            }
        }

        /// <summary>
        /// 单元格操作
        /// </summary>
        public DataApp.Shared.Engine.DataClean.Rules.Operation.Cell.Shared.RuleOperationCell_Base CellOperation
        {
            get => _cellSelectorEffect?.CellOperation;
            set
            {
                if (_cellSelectorEffect == null)
                    return;

                if (!Equals(_cellSelectorEffect.CellOperation, value))
                {
                    // The cell operation only goes to the cell effect, which also gets the change
                    // color for drawing.
                    _cellSelectorEffect.CellOperation = value;
                    NotifyRefresh();
                }
            }
        }

        /// <summary>
        /// 获取网格的有效列的数量
        /// </summary>
        public override int ColumnCount
        {
            get
            {
                // With no table the grid has zero columns, and the Present methods return at once.
                if (_dataSource != null)
                {
                    return _dataSource.Columns.Count;
                }

                return 0;
            }
        }

        /// <summary>
        /// 获取网格的有效行的数量
        /// </summary>
        public override int RowCount
        {
            get
            {
                if (_dataSource != null)
                {
                    return _dataSource.Rows.Count;
                }

                return 0;
            }
        }
        #endregion     =============== Properties ===============


        #region        =============== Methods ===============
        /// <summary>
        /// 刷新选择器，更新当前选择结果
        /// </summary>
        public void RefreshSelectors()
        {
            // With no context nothing is updated or redrawn.
            if (_processorContext == null)
                return;
            // The store is emptied before the four effects update in a fixed order, and a single
            // redraw follows.
            _processorContext.Store.Clear();

            // 处理更新状态
            _columnSelectorEffect.UpdateProcessor();
            _rowHeaderSelectorEffect.UpdateProcessor();
            _rowSelectorEffect.UpdateProcessor();
            _cellSelectorEffect.UpdateProcessor();

            NotifyRefresh();
        }

        /// <summary>
        /// 呈现网格头数据(数据源起自0起始索引)
        /// 此处行列信息为数据源的信息位置，完成首次的字段识别(定位)
        /// </summary>
        public override void PresentGridHeader(CellPresenterGridHeader presenter)
        {
            // Nothing is written to the grid header presenter, even when a table is loaded.
            if (_dataSource == null)
                return;
        }

        /// <summary>
        /// 呈现列头数据(数据源起自0起始索引)
        /// 此处行列信息为数据源的信息位置，完成第二次的字段识别(定位)
        /// </summary>
        public override void PresentColumnHeader(CellPresenterColumnHeader presenter)
        {
            if (_dataSource == null)
                return;

            var column = _dataSource.Columns;
            // A column index outside the table leaves the presenter unchanged instead of throwing.
            if (column.IsIndexInRange(presenter.Column))
            {
                var dataColumn = column[presenter.Column];
                presenter.ColumnID = dataColumn.ID;
                presenter.ColumnName = dataColumn.Name;
            }

        }

        /// <summary>
        /// 呈现行头数据(数据源起自0起始索引)
        /// 此处行列信息为数据源的信息位置，完成第三次(最重要)的字段识别(定位)
        /// </summary>
        public override void PresentRowHeader(CellPresenterRowHeader presenter)
        {
            if (_dataSource == null)
                return;

            // During a measurement pass the base implementation handles the row header, and no row
            // ID is assigned.
            if (presenter.CellStatus.IsMeasurement())
            {
                base.PresentRowHeader(presenter);
                return;
            }

            var rows = _dataSource.Rows;

            if (rows.IsIndexInRange(presenter.Row))
            {
                var row = rows[presenter.Row];
                presenter.RowID = row.ID;
            }

        }

        /// <summary>
        /// 呈现单元格数据(数据源起自0起始索引)
        /// </summary>
        public override void PresentCell(CellPresenterCellText presenter)
        {
            if (_dataSource == null)
                return;


            var row = presenter.Row;
            var col = presenter.Column;

            var rows = _dataSource.Rows;

            // Only the row index is checked. The column index is used directly, so it must be less
            // than ColumnCount.
            if (rows.IsIndexInRange(presenter.Row))
            {
                var view = rows[row];
                var column = _dataSource.Columns[col];

                presenter.ColumnID = column.ID;
                presenter.RowID = view.ID;
                // The text is read by indexing the row view with the column object, not with its
                // position.
                presenter.CellText = view[column];

            }

        }
        #endregion     =============== Methods ===============

    }
}
