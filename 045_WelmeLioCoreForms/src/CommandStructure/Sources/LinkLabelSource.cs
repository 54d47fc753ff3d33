/*
 * Connects a LinkLabel to a command: clicking a link copies that link's LinkData into Params and
 * then asks the broker to execute this entry. Disposing the label removes the entry from its
 * collection.
 */
using WelmeLio.Core.Forms.CommandStructure.Interfaces;
using System;
using System.Windows.Forms;

namespace WelmeLio.Core.Forms.CommandStructure.Sources
{
    internal class LinkLabelSource : SourceEntry<LinkLabel>
    {
        #region Constructor [1]

        public LinkLabelSource(SourceControlCollection scParent, LinkLabel tsiControl, Type typCommand, InitializeCommandDelegate delInitialize) : base(scParent, tsiControl, typCommand,
                                                                                                                                                     delInitialize)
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
            set { }
            get => false;
        }

        public override void Bind()
        {
            Source.LinkClicked += Control_LinkClicked;
            Source.Disposed += Control_Disposed;
        }

        public override void UnBind()
        {
            Source.LinkClicked -= Control_LinkClicked;
            Source.Disposed -= Control_Disposed;
        }

        private void Control_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            // A link without LinkData leaves Params as it was, including any value set by an
            // earlier click.
            if (e.Link.LinkData != null)
                Params = new[] { e.Link.LinkData };

            // Passes this entry itself, which carries the command type and the Params just set.
            Parent.Broker.Execute(this);
        }
    }
}
