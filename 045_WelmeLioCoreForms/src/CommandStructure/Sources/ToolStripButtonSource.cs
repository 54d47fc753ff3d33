/*
 * Connects a ToolStripButton to a command: Enabled and Checked pass straight through to the
 * button, a click runs the command through the base ClickHandler, and disposing the button removes
 * the entry from its collection.
 */
using WelmeLio.Core.Forms.CommandStructure.Interfaces;
using System;
using System.Windows.Forms;

namespace WelmeLio.Core.Forms.CommandStructure.Sources
{
    internal class ToolStripButtonSource : SourceEntry<ToolStripButton>
    {
        #region Constructor [1]

        public ToolStripButtonSource(SourceControlCollection scParent, ToolStripButton tsiControl, Type typCommand, InitializeCommandDelegate delInitialize) : base(scParent, tsiControl,
                                                                                                                                                               typCommand, delInitialize)
        {
        }

        #endregion

        public override bool Enabled
        {
            set => Source.Enabled = value;
            get => Source.Enabled;
        }

        public override bool Checked
        {
            // Checked reads and writes the button's own Checked property, unlike the Button,
            // LinkLabel and key sources, whose Checked is fixed at false.
            set => Source.Checked = value;
            get => Source.Checked;
        }

        public override void Bind()
        {
            Source.Click += ClickHandler;
            Source.Disposed += Control_Disposed;
        }

        public override void UnBind()
        {
            Source.Click -= ClickHandler;
            Source.Disposed -= Control_Disposed;
        }
    }
}
