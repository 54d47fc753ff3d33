/*
 * Defines the contract for an in-cell editor control. The editor is set up with an owner control,
 * a font and a source column, and it exposes its value both raw and formatted. It reports the
 * minimum size it needs for a cell rectangle, signals edits through ValueChanged, and is
 * disposable.
 */
using System;

using System.Drawing;
using System.Windows.Forms;
using WelmeLio.Core.DynamicTable.ReportSource;

namespace WelmeLio.Core.DynamicTable.Grid.Editors
{
    public interface ICellEditor : IDisposable
    {
        event EventHandler ValueChanged;

        void Initialise(Control controlOwner, Font fontDisplay, Column colSource);

        Boolean FormMode { get; set; }

        int Height { get; set; }
        int GetMinimumHeight(Graphics graphics, Rectangle rectCell, int intRowLines);

        int Width { get; set; }
        int GetMinimumWidth(Graphics graphics, Rectangle rectCell);

        Boolean Enabled { get; set; }

        Object CellValue { get; set; }
        String CellValueFormated { get; set; }

        void PrepareForEdit(Boolean selectAll);

        Boolean WantsInputKey(Keys keyData, Boolean dataGridViewWantsInputKey);
    }
}
