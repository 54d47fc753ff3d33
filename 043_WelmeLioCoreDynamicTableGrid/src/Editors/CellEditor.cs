/*
 * Picks the editor control type for a grid cell from a column's storage type and, optionally, the
 * value to be edited. The column overloads check UseTextEditor first and then pass to the
 * storage-type overloads. The value-aware path falls back to EditorText whenever a typed editor
 * could not hold the value. Storage types not listed give null, so callers must cope with having
 * no editor. ControlIsEditControl recognises the three WinForms base classes the editors derive
 * from.
 */
using System;
using System.Windows.Forms;
using WelmeLio.Core.DynamicTable.ReportSource;

namespace WelmeLio.Core.DynamicTable.Grid.Editors
{
    public static class CellEditor
    {
        /// <summary>
        /// Chooses from the column alone, ignoring any value: Text or UseTextEditor gives
        /// EditorText, Currency, Percent and Decimal share EditorDecimal, and any other storage
        /// type returns null.
        /// </summary>
        public static Type GetEditorType(Column colEdit)
        {
            if (colEdit.UseTextEditor == true)
                return typeof(EditorText);
            switch (colEdit.ColumnType)
            {
                case Column.StorageType.Text: return typeof(EditorText);
                case Column.StorageType.Number: return typeof(EditorNumber);
                case Column.StorageType.Currency:
                case Column.StorageType.Percent:
                case Column.StorageType.Decimal: return typeof(EditorDecimal);
                case Column.StorageType.Time: return typeof(EditorTime);
                case Column.StorageType.Date: return typeof(EditorDate);
                case Column.StorageType.DateTime: return typeof(EditorDateTime);
                case Column.StorageType.Boolean: return typeof(EditorBoolean);
            }
            return null;
        }
        public static Type GetEditorType(Column colEdit, object objEdit)
        {
            if (colEdit.UseTextEditor == true)
                return typeof(EditorText);
            return GetEditorType(colEdit.ColumnType, objEdit);
        }

        /// <summary>
        /// Text is absent from this switch because NeedsTextEditor already returns true for it, so
        /// Text still ends in EditorText.
        /// </summary>
        public static Type GetEditorType(Column.StorageType ctEdit, object objEdit)
        {
            if(NeedsTextEditor(ctEdit, objEdit))
                return typeof(EditorText);
            switch (ctEdit)
            {
                case Column.StorageType.Number: return typeof(EditorNumber);
                case Column.StorageType.Currency:
                case Column.StorageType.Percent:
                case Column.StorageType.Decimal: return typeof(EditorDecimal);
                case Column.StorageType.Time: return typeof(EditorTime);
                case Column.StorageType.Date: return typeof(EditorDate);
                case Column.StorageType.DateTime: return typeof(EditorDateTime);
                case Column.StorageType.Boolean: return typeof(EditorBoolean);
            }
            return null;
        }

        public static bool NeedsTextEditor(Column colEdit, object objEdit)
        {
            if (colEdit.UseTextEditor == true)
                return true;
            return NeedsTextEditor(colEdit.ColumnType, objEdit);
        }

        /// <summary>
        /// A null value only forces text for Text columns. A non-null value forces text when it is
        /// not an instance of the type returned by Column.ColumnTypeToSystemType, such as a string
        /// held in a Number column.
        /// </summary>
        public static bool NeedsTextEditor(Column.StorageType ctEdit, object objEdit)
        {
            if (ctEdit == Column.StorageType.Text)
                return true;
            if (objEdit != null)
            {
                if (!Column.ColumnTypeToSystemType(ctEdit).IsInstanceOfType(objEdit))
                    return true;
                if (objEdit is DateTime && ctEdit != Column.StorageType.Time)
                {
                    // Controls on DateTimePikers,
                    DateTime dtVal = (DateTime)objEdit;
                    // The DateTimePicker editors set MinDate and MaxDate to exactly these bounds,
                    // and a picker value outside them throws, so such dates are shown as text
                    // instead.
                    if (dtVal < DateTimePicker.MinDateTime || dtVal > DateTimePicker.MaxDateTime)
                    {
                        return true;
                    }
                }
            }
            return false; // No special scenarios detected
        }

        /// <summary>
        /// TextBox, DateTimePicker and ComboBox are the base classes of EditorText, EditorDateTime
        /// and EditorBoolean, so every editor here passes this test.
        /// </summary>
        public static bool ControlIsEditControl(Control cntrTest)
        {
            if (cntrTest is TextBox || cntrTest is DateTimePicker || cntrTest is ComboBox)
                return true;
            return false;
        }
    }
}
