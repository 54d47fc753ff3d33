/*
 * Connects a ToolStripSplitButton to a command: Enabled passes through to the item, a click on the
 * button part runs the command through the base ClickHandler, and disposing the item removes the
 * entry from its collection.
 */
using WelmeLio.Core.Forms.CommandStructure.Interfaces;
using System;
using System.Windows.Forms;

namespace WelmeLio.Core.Forms.CommandStructure.Sources
{
    internal class ToolStripSplitButtonSource : SourceEntry<ToolStripSplitButton>
    {
        #region Constructor [1]

        public ToolStripSplitButtonSource(SourceControlCollection scParent, ToolStripSplitButton tsiControl, Type typCommand, InitializeCommandDelegate delInitialize) : base(scParent, tsiControl,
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

        /// <summary>
        /// ButtonClick is the event wired here, so the drop-down arrow part does not run the command
        /// by itself.
        /// </summary>
        public override void Bind()
        {
            Source.ButtonClick += ClickHandler;
            Source.Disposed += Control_Disposed;
        }

        public override void UnBind()
        {
            // Detaches ButtonClick to match Bind; detaching Click instead would leave the handler
            // attached.
            Source.ButtonClick -= ClickHandler;
            Source.Disposed -= Control_Disposed;
        }
    }
}
