/*
 * Connects a ToolStripDropDownButton to a command: Enabled passes through to the item, a click
 * runs the command through the base ClickHandler, and disposing the item removes the entry from
 * its collection.
 */
using WelmeLio.Core.Forms.CommandStructure.Interfaces;
using System;
using System.Windows.Forms;

namespace WelmeLio.Core.Forms.CommandStructure.Sources
{
    internal class ToolStripDropDownButtonSource : SourceEntry<ToolStripDropDownButton>
    {
        #region Constructor [1]

        public ToolStripDropDownButtonSource(SourceControlCollection scParent, ToolStripDropDownButton tsiControl, Type typCommand, InitializeCommandDelegate delInitialize) : base(scParent, tsiControl,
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
            // No checked state is kept for this item, so the setter is ignored and the getter is
            // always false.
            set { }
            get => false;
        }

        public override void Bind()
        {
            // Click is the event wired here, while the split button source wires ButtonClick.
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
