/*
 * Shows a PreviewTable in a text grid, writing column and row IDs, names and cell text for each
 * visible position. Cells marked as changed get a background blended between two theme colors. The
 * blend moves toward the end color as the change count grows and reaches it at 15 changes.
 * Assigning DataSource triggers a redraw, and the row and column counts are zero when there is no
 * table.
 */
using DataStream.WPFGUI.WindowView.DataBuilder.PreviewStore;
using WelmeLio.Core.WPFGUI.TextEditor.TextGrid.Helper;
using WelmeLio.Core.WPFGUI.TextEditor.TextGrid.Source.Specialised;
using WelmeLio.Core.WPFGUI.TextEditor.TextGrid.Source.Specialised.Presenter;
using System;
using System.Windows;
using System.Windows.Media;

namespace DataStream.WPFGUI.WindowView.DataBuilder.Model
{
    /// <summary>
    /// 单元表目标状态 的表格模型
    /// </summary>
    public class GridModelTarget : TextGridModelSimple
    {
        private PreviewTable _dataSource;
        /// <summary>
        /// These can be null when the resource is not a Color. Convert then uses default(Color), so
        /// R, G and B count as 0.
        /// </summary>
        private readonly Color? _colorStart;
        private readonly Color? _colorEnd;

        // 构造
        public GridModelTarget()
        {
            _colorStart = Application.Current.FindResource("DataStream.Preview.Colors.CellHighlight.Start") as Color?;
            _colorEnd = Application.Current.FindResource("DataStream.Preview.Colors.CellHighlight.End") as Color?;
        }

        #region        =============== Properties ===============
        /// <summary>
        /// 数据源
        /// </summary>
        public PreviewTable DataSource
        {
            get => _dataSource;
            set
            {
                // Only a different table triggers a redraw, and null is accepted. There are no
                // effects to rebuild here.
                if (!Equals(_dataSource, value))
                {
                    _dataSource = value;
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
        /// 呈现网格头数据(数据源起自0起始索引)
        /// 此处行列信息为数据源的信息位置，完成首次的字段识别(定位)
        /// </summary>
        public override void PresentGridHeader(CellPresenterGridHeader presenter)
        {
            if (_dataSource == null)
                return;
        }

        /// <summary>
        /// 呈现列头数据(数据源起自0起始索引)
        /// 此处行列信息为数据源的信息位置，完成第二次的字段识别(定位)
        /// </summary>
        public override void PresentColumnHeader(CellPresenterColumnHeader presenter)
        {
            // With no table nothing is written. The same holds when the column index is out of
            // range.
            if (_dataSource == null)
                return;

            var column = _dataSource.Columns;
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
                // 有效行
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


            var r = presenter.Row;
            var c = presenter.Column;

            var rows = _dataSource.Rows;

            // Only the row index is checked. The column index is used directly, so it must be less
            // than ColumnCount.
            if (rows.IsIndexInRange(presenter.Row))
            {
                var row = rows[r];
                var column = _dataSource.Columns[c];

                // Entries that are not PreviewCell leave the presenter completely unchanged,
                // including its IDs and text.
                if (row[column] is PreviewCell cell)
                {
                    presenter.ColumnID = column.ID;
                    presenter.RowID = row.ID;
                    presenter.CellText = cell.Value;

                    // Unchanged cells get no BackgroundColor from this method.
                    if (cell.HasChanged)
                        presenter.BackgroundColor = Convert(cell.ChangeCount);
                }

            }

        }
        #endregion     =============== Methods ===============


        /// <summary>
        /// ratio = min(1, changeCount / 15), and each channel is start + (end − start) × ratio, cut
        /// to a byte. Example: start R=200 and end R=50 with 6 changes give ratio 0.4, so R = 200 −
        /// 150 × 0.4 = 140. With 30 changes the ratio is capped at 1, giving 50. FromRgb always
        /// sets full alpha.
        /// </summary>
        private Color Convert(int changeCount)
        {
            var ratio = Math.Min(1.0, changeCount / 15.0);
            var c1 = _colorStart.GetValueOrDefault();
            var c2 = _colorEnd.GetValueOrDefault();
            return Color.FromRgb(
                (byte)(c1.R + (c2.R - c1.R) * ratio),
                (byte)(c1.G + (c2.G - c1.G) * ratio),
                (byte)(c1.B + (c2.B - c1.B) * ratio)
            );
        }
    }
}
