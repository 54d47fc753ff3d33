/*
 * Connects a ToolStripMenuItem to a command: Enabled and Checked pass straight through to the menu
 * item, a click runs the command through the base ClickHandler, and disposing the item removes the
 * entry from its collection.
 */
using WelmeLio.Core.Forms.CommandStructure.Interfaces;
using System;
using System.Windows.Forms;

namespace WelmeLio.Core.Forms.CommandStructure.Sources
{
    internal class ToolStripMenuItemSource : SourceEntry<ToolStripMenuItem>
    {
        #region Constructor [1]

        public ToolStripMenuItemSource(SourceControlCollection scParent, ToolStripMenuItem tsiControl, Type typCommand, InitializeCommandDelegate delInitialize) : base(scParent, tsiControl,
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
            // Setting Checked updates the menu item's own check mark directly.
            set => Source.Checked = value;
            get => Source.Checked;
        }

        public override void Bind()
        {
            Source.Click += ClickHandler;
            Source.Disposed += Control_Disposed;
        }

        /// <summary>
        /// Detaches the same two handlers that Bind attached, so an unbound item no longer runs the
        /// command or removes the entry.
        /// </summary>
        public override void UnBind()
        {
            Source.Click -= ClickHandler;
            Source.Disposed -= Control_Disposed;
        }
    }
}
