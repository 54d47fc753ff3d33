/*
 * Contract for an in-cell editor: it is set up with an owner control, a display font and a source
 * column, reports its minimum size for a cell, exposes the value both raw and as formatted text,
 * raises ValueChanged, and is disposable.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using ReportSource = WelmeLio.Core.DynamicTable.ReportSource;

namespace WelmeLio.Core.DynamicTable.GUI.Editors
{
    public interface ICellEditor : IDisposable
    {
        event EventHandler ValueChanged;

        void Initialise(Control controlOwner, Font fontDisplay, ReportSource.Column colSource);

        bool FormMode { get; set; }
        int Height { get; set; }
        int GetMinimumHeight(Graphics graphics, Rectangle rectCell, int intRowLines);
        int Width { get; set; }
        int GetMinimumWidth(Graphics graphics, Rectangle rectCell);
        bool Enabled { get; set; }
        object CellValue { get; set; }
        string CellValueFormated { get; set; }
        void PrepareForEdit(bool selectAll);
        bool WantsInputKey(Keys keyData, bool dataGridViewWantsInputKey);
    }
}
