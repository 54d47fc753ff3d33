/*
 * Holds six colours that mark comparison results in a grid: extra columns, extra and missing rows,
 * and different, extra and missing cells. CreateSchema first gives each colour a built-in value,
 * then passes it with a resource key to ResourceHelper.GetTypedResource for the current
 * Application and keeps the result. The copy constructor duplicates all six values. The setters
 * change a colour without raising any change notification.
 */
namespace DataCompare.WPFGUI.Model {
    using System.Windows;
    using System.Windows.Media;
    using WelmeLio.Core.WPFGUI.Extensions;

    public class GridCompareHighlight {
        private Color _columnExtraColor;
        private Color _rowExtraColor;
        private Color _rowMissingColor;
        private Color _cellDifferentColor;
        private Color _cellExtraColor;
        private Color _cellMissingColor;

        /// <summary>
        /// Every colour keeps default(Color), which has all channels at zero and is fully
        /// transparent.
        /// </summary>
        public GridCompareHighlight() {
        }

        /// <summary>
        /// Color is a struct, so the copy shares no state with schemeCopy; passing a null
        /// schemeCopy throws.
        /// </summary>
        public GridCompareHighlight(GridCompareHighlight schemeCopy) {
            _columnExtraColor = schemeCopy._columnExtraColor;
            _rowExtraColor = schemeCopy._rowExtraColor;
            _rowMissingColor = schemeCopy._rowMissingColor;

            _cellDifferentColor = schemeCopy._cellDifferentColor;
            _cellExtraColor = schemeCopy._cellExtraColor;
            _cellMissingColor = schemeCopy._cellMissingColor;
        }

        public static GridCompareHighlight CreateSchema() {
            // Built-in colours: extra items are dark green, missing items maroon and differing
            // cells dark goldenrod.
            var result = new GridCompareHighlight() {
                _columnExtraColor = Colors.DarkGreen,
                _rowExtraColor = Colors.DarkGreen,
                _rowMissingColor = Colors.Maroon,

                _cellDifferentColor = Colors.DarkGoldenrod,
                _cellExtraColor = Colors.DarkGreen,
                _cellMissingColor = Colors.Maroon
            };

            // Each call receives the built-in colour together with its key, and its return value
            // replaces that colour. The key strings must match resource names in the application.
            var sourceApp = Application.Current;
            result._columnExtraColor = ResourceHelper.GetTypedResource(sourceApp, "DataCompare.Preview.Colors.Column.Extra", result._columnExtraColor );
            
            result._rowExtraColor = ResourceHelper.GetTypedResource(sourceApp, "DataCompare.Preview.Colors.Row.Extra", result._rowExtraColor);
            result._rowMissingColor = ResourceHelper.GetTypedResource(sourceApp, "DataCompare.Preview.Colors.Row.Missing", result._rowMissingColor);

            result._cellDifferentColor = ResourceHelper.GetTypedResource(sourceApp, "DataCompare.Preview.Colors.Cell.Different", result._cellDifferentColor);
            result._cellExtraColor = ResourceHelper.GetTypedResource(sourceApp, "DataCompare.Preview.Colors.Cell.Extra", result._cellExtraColor);
            result._cellMissingColor = ResourceHelper.GetTypedResource(sourceApp, "DataCompare.Preview.Colors.Cell.Missing", result._cellMissingColor);

            return result;
        }

        public Color ColumnExtraColor {
            get {
                return _columnExtraColor;
            }
            set {
                _columnExtraColor = value;
            }
        }

        public Color RowExtraColor {
            get {
                return _rowExtraColor;
            }
            set {
                _rowExtraColor = value;
            }
        }
        public Color RowMissingColor {
            get {
                return _rowMissingColor;
            }
            set {
                _rowMissingColor = value;
            }
        }

        public Color CellDifferentColor {
            get {
                return _cellDifferentColor;
            }
            set {
                _cellDifferentColor = value;
            }
        }

        public Color CellExtraColor {
            get {
                return _cellExtraColor;
            }
            set {
                _cellExtraColor = value;
            }
        }

        public Color CellMissingColor {
            get {
                return _cellMissingColor;
            }
            set {
                _cellMissingColor = value;
            }
        }
    }
}
