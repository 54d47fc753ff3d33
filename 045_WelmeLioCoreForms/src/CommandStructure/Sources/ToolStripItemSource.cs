/*
 * Adapts a ToolStripItem to SourceEntry: Enabled reads and writes the item's own Enabled, and Bind
 * and UnBind add and remove the same Click and Disposed handlers, so each UnBind undoes one Bind.
 */
using System;
using System.Windows.Forms;

namespace WelmeLio.Core.Forms.CommandStructure.Sources
{
	internal class ToolStripItemSource : SourceEntry<ToolStripItem>
	{
		public ToolStripItemSource( SourceControlCollection scParent, ToolStripItem tsiControl, Type typCommand, InitializeCommandDelegate delInitialize ) :
			base( scParent, tsiControl, typCommand, delInitialize )
		{
		}

		public override bool Enabled
		{
			get { return Source.Enabled; }
			set { Source.Enabled = value; }
		}

		public override bool Checked
		{
			// The item has no checked state here, so reads give false and writes are ignored.
			get { return false; }
			set { }
		}

		public override void Bind()
		{
			Source.Click += this.ClickHandler;
			Source.Disposed += this.Control_Disposed;
		}

		public override void UnBind()
		{
			Source.Click -= this.ClickHandler;
			Source.Disposed -= this.Control_Disposed;
		}
	}
}
