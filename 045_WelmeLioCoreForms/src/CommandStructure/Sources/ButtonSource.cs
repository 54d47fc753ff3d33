/*
 * Connects a Windows Forms Button to a command: Enabled passes through to the button, a click runs
 * the command through the base ClickHandler, and disposing the button removes the entry from its
 * collection.
 */
using WelmeLio.Core.Forms.CommandStructure.Interfaces;
using System;
using System.Windows.Forms;

namespace WelmeLio.Core.Forms.CommandStructure.Sources
{
    internal class ButtonSource : SourceEntry<Button>
    {
        #region Constructor [1]

        public ButtonSource(SourceControlCollection scParent, Button btnControl, Type typCommand, InitializeCommandDelegate delInitialize) : base(scParent, btnControl, typCommand, delInitialize)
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
            // A button has no checked state, so the setter is ignored and the getter is always
            // false.
            set { }
            get => false;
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
