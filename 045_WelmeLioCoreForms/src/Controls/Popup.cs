/*
 * Wraps a single control in a drop-down so it can be shown as a popup attached to another control.
 * The constructor hosts the content with no margins and sizes the popup to the content; after
 * that, the popup's size drives the content's. Disposing the content disposes the popup, and
 * disposing the popup disposes the content. The content's Region is copied onto the popup whenever
 * it changes and whenever the popup opens.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace WelmeLio.Core.Forms.Controls
{
	public class Popup : ToolStripDropDown
	{
		private Control content;
		private IContainer components;
		private bool focusOnOpen = true;

		public Popup(Control content)
		{
			if (content == null)
			{
				throw new ArgumentNullException("content");
			}
			this.content = content;
			InitializeComponent();
			this.AutoSize = false;
			ToolStripControlHost toolStripControlHost = new ToolStripControlHost(content);
			Padding padding = new Padding(0);
			toolStripControlHost.Margin = padding;
			toolStripControlHost.Padding = padding;
			this.Margin = (this.Padding = padding);
			// Setting both limits to the current size fixes the content's size until OnSizeChanged
			// resets them.
			content.MinimumSize = content.Size;
			content.MaximumSize = content.Size;
			base.Size = content.Size;
			content.Location = Point.Empty;
			this.Items.Add(toolStripControlHost);
			content.Disposed += delegate(object sender, EventArgs e)
			{
				Dispose();
			};
			content.RegionChanged += delegate(object sender, EventArgs e)
			{
				UpdateRegion();
			};
			UpdateRegion();
		}

		public Control Content => this.content;

		public bool FocusOnOpen
		{
			get
			{
				return this.focusOnOpen;
			}
			set
			{
				this.focusOnOpen = value;
			}
		}

		public void Show(Control control)
		{
			if (control == null)
			{
				throw new ArgumentNullException("control");
			}
			Show(control, control.ClientRectangle);
		}

		public void Show(Control control, Rectangle area)
		{
			if (control == null)
			{
				throw new ArgumentNullException("control");
			}
			// Anchors the popup's top-left at the area's bottom-left pixel in screen coordinates,
			// then moves it as needed to keep it inside the screen's working area.
			Point point = control.PointToScreen(new Point(area.Left, area.Top + area.Height - 1));
			Rectangle workingArea = Screen.FromControl(control).WorkingArea;
			if (point.X + base.Size.Width > workingArea.Left + workingArea.Width)
			{
				point.X = workingArea.Left + workingArea.Width - base.Size.Width;
			}
			if (point.Y + base.Size.Height > workingArea.Top + workingArea.Height)
			{
				// Flips the popup above the area. With the area's top at 500, a height of 20 and a
				// 300-pixel popup, Y goes from 519 to 199, so the popup ends just above the area.
				point.Y -= base.Size.Height + area.Height;
			}
			point = control.PointToClient(point);
			Show(control, point, ToolStripDropDownDirection.BelowRight);
		}

		protected void UpdateRegion()
		{
			if (base.Region != null)
			{
				base.Region.Dispose();
				base.Region = null;
			}
			if (this.content.Region != null)
			{
				// A clone is stored because the popup disposes its own Region the next time this
				// runs.
				base.Region = this.content.Region.Clone();
			}
		}

		protected override void OnSizeChanged(EventArgs e)
		{
			this.content.MinimumSize = base.Size;
			this.content.MaximumSize = base.Size;
			this.content.Size = base.Size;
			this.content.Location = Point.Empty;
			base.OnSizeChanged(e);
		}

		protected override void OnOpening(CancelEventArgs e)
		{
			if (this.content.IsDisposed || this.content.Disposing)
			{
				e.Cancel = true;
				return;
			}
			UpdateRegion();
			base.OnOpening(e);
		}

		protected override void OnOpened(EventArgs e)
		{
			if (this.focusOnOpen)
			{
				this.content.Focus();
			}
			base.OnOpened(e);
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (this.components != null)
				{
					this.components.Dispose();
				}
				if (this.content != null)
				{
					this.content.Dispose();
					this.content = null;
				}
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
		}
	}
}
