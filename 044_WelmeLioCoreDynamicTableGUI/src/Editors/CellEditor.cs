/*
 * Chooses which editor control a table cell gets, using the column's settings, its storage type
 * and the value to edit. The column-based overloads check UseTextEditor first and then defer to
 * the storage-type overloads. There, NeedsTextEditor falls back to the plain text editor whenever
 * the value does not suit the typed editor. ControlIsEditControl reports whether a control is one
 * of the input control kinds it lists.
 */
using System;
using System.Windows.Forms;
using WelmeLio.Core.DynamicTable.ReportSource;

namespace WelmeLio.Core.DynamicTable.GUI.Editors
{
    public static class CellEditor
    {
        public static bool NeedsTextEditor(WelmeLio.Core.DynamicTable.ReportSource.Column colEdit, object objEdit)
        {
            if (colEdit.UseTextEditor == true)
                return true;

            return NeedsTextEditor(colEdit.ColumnType, objEdit);
        }
        /// <summary>
        /// A text editor is needed when the storage type is Text, when a non-null value is not an
        /// instance of the system type mapped from the storage type, or when a DateTime for a
        /// non-Time column lies outside the range DateTimePicker accepts. A null value never forces
        /// a text editor by itself.
        /// </summary>
        public static bool NeedsTextEditor(WelmeLio.Core.DynamicTable.ReportSource.Column.StorageType ctEdit, object objEdit)
        {
            if (ctEdit == Column.StorageType.Text)
                return true;
            else if (objEdit != null)
            {
                if (Column.ColumnTypeToSystemType(ctEdit).IsInstanceOfType(objEdit) == false)
                    return true;
                else if ((objEdit is DateTime) && (ctEdit != Column.StorageType.Time))
                {
                    DateTime d = (DateTime)objEdit;
                    if ((d < DateTimePicker.MinDateTime) || (d > DateTimePicker.MaxDateTime))
                        return true;
                }
            }

            return false;
        }
        /// <summary>
        /// Picks an editor from the column alone, so a mismatched value can never push it to the
        /// text editor. Storage types with no case here give null.
        /// </summary>
        public static Type GetEditorType(WelmeLio.Core.DynamicTable.ReportSource.Column colEdit)
        {
            if (colEdit.UseTextEditor == true)
                return typeof(EditorText);

            switch (colEdit.ColumnType)
            {
                case ReportSource.Column.StorageType.Text:
                    return typeof(EditorText);
                case ReportSource.Column.StorageType.Number:
                    return typeof(EditorNumber);
                case ReportSource.Column.StorageType.Double:
                case ReportSource.Column.StorageType.Single:
                case ReportSource.Column.StorageType.Decimal:
                    return typeof(EditorDecimal);
                case ReportSource.Column.StorageType.Time:
                    return typeof(EditorTime);
                case ReportSource.Column.StorageType.Date:
                    return typeof(EditorDate);
                case ReportSource.Column.StorageType.DateTime:
                    return typeof(EditorDateTime);
                case ReportSource.Column.StorageType.Boolean:
                    return typeof(EditorBoolean);
                default:
                    return null;
            }
        }
        public static Type GetEditorType(WelmeLio.Core.DynamicTable.ReportSource.Column colEdit, object objEdit)
        {
            if (colEdit.UseTextEditor == true)
                return typeof(EditorText);

            return GetEditorType(colEdit.ColumnType, objEdit);
        }
        /// <summary>
        /// Text is reached through NeedsTextEditor here rather than through its own case. A value
        /// that does not fit the type also gives EditorText. For example, a Date column holding a
        /// DateTime beyond DateTimePicker.MaxDateTime gets EditorText instead of EditorDate.
        /// Unlisted storage types give null.
        /// </summary>
        public static Type GetEditorType(WelmeLio.Core.DynamicTable.ReportSource.Column.StorageType ctEdit, object objEdit)
        {
            if (NeedsTextEditor(ctEdit, objEdit) == true)
                return typeof(EditorText);

            switch (ctEdit)
            {
                case ReportSource.Column.StorageType.Number:
                    return typeof(EditorNumber);
                case ReportSource.Column.StorageType.Double:
                case ReportSource.Column.StorageType.Single:
                case ReportSource.Column.StorageType.Decimal:
                    return typeof(EditorDecimal);
                case ReportSource.Column.StorageType.Time:
                    return typeof(EditorTime);
                case ReportSource.Column.StorageType.Date:
                    return typeof(EditorDate);
                case ReportSource.Column.StorageType.DateTime:
                    return typeof(EditorDateTime);
                case ReportSource.Column.StorageType.Boolean:
                    return typeof(EditorBoolean);
                default:
                    return null;
            }
        }
        /// <summary>
        /// Subclasses also match, so EditorDateTime and the editors derived from it count through
        /// DateTimePicker.
        /// </summary>
        public static bool ControlIsEditControl(Control cntrTest)
        {
            if ((cntrTest is TextBox) || (cntrTest is DateTimePicker) || (cntrTest is ComboBox))
                return true;

            return false;
        }
    }
}
