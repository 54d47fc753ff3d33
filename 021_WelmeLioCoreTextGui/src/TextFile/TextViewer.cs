/*
 * A WinForms control that paints only the lines on screen, straight from the source. The scroll
 * bar's Value is the index of the top line. Lines run column-major: down the first column, then on
 * into the next. Selection is a set of line indexes that is kept in step with source changes.
 * Changes coming from another thread are marshalled onto the UI thread.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using WelmeLio.Core.Text.TextFile;

namespace WelmeLio.Core.Text.Gui.TextFile
{
	/// <summary>
	/// Shows the lines of an ITextSource, reading only the lines on screen. The lines flow down
	/// Columns columns; tabs stop every TabSpacing pixels. Lines are selected with the mouse (Ctrl and
	/// Shift extend the selection) and copied with CopySelection or Ctrl+C. With Tracking on, the view
	/// follows lines added at the end of the source.
	/// </summary>
	public class TextViewer : UserControl
	{
		private ITextSource _source;
		private readonly VScrollBar _vsbLines = new VScrollBar();
		/// <summary>
		/// Indexes of the selected lines. Because the set is sorted, copied text follows source
		/// order whatever the click order.
		/// </summary>
		private readonly SortedSet<int> _setSelected = new SortedSet<int>();
		/// <summary>
		/// -1 means there is no anchor yet, so a Shift click falls through to the other branches.
		/// </summary>
		private int _nAnchor = -1;
		private int _nColumns = 1;
		private int _nTabSpacing = 40;
		private bool _bTracking;

		public TextViewer()
		{
			SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw | ControlStyles.Selectable, true);

			_vsbLines.Dock = DockStyle.Right;
			// Any scroll, from the bar, keys or wheel, repaints the view.
			_vsbLines.ValueChanged += (sender, e) => Invalidate();
			Controls.Add(_vsbLines);
		}

		public event EventHandler SelectedIndexChanged;

		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public ITextSource Source
		{
			get { return _source; }
			set
			{
				// Unhooking the old source stops it calling into this control.
				if (_source != null) _source.Changed -= Source_Changed;
				_source = value;
				if (_source != null) _source.Changed += Source_Changed;

				// Indexes from the old source mean nothing in the new one, so the selection and
				// anchor reset.
				_setSelected.Clear();
				_nAnchor = -1;
				UpdateScroll();
				OnSelectedIndexChanged(EventArgs.Empty);
			}
		}

		[DefaultValue(1)]
		public int Columns
		{
			get { return _nColumns; }
			// At least 1, since ColumnWidth divides by the column count.
			set { _nColumns = Math.Max(1, value); UpdateScroll(); }
		}

		[DefaultValue(40)]
		public int TabSpacing
		{
			get { return _nTabSpacing; }
			set { _nTabSpacing = Math.Max(1, value); Invalidate(); }
		}

		[DefaultValue(false)]
		public bool Tracking
		{
			get { return _bTracking; }
			set
			{
				_bTracking = value;
				if (_bTracking) ScrollToEnd();
			}
		}

		[Browsable(false)]
		public int SelectedCount
		{
			get { return _setSelected.Count; }
		}

		/// <summary>
		/// Puts the selected lines on the clipboard, one per line; nothing happens when none is selected.
		/// </summary>
		public void CopySelection()
		{
			if (_source == null || _setSelected.Count == 0) return;

			// Indexes at or past Count are skipped, so a selection that has outlived lines of the
			// source copies only the lines that still exist.
			Clipboard.SetText(string.Join(Environment.NewLine, _setSelected.Where(n => n < _source.Count).Select(n => _source[n])));
		}

		protected virtual void OnSelectedIndexChanged(EventArgs e)
		{
			SelectedIndexChanged?.Invoke(this, e);
		}

		private int LineCount => _source?.Count ?? 0;

		/// <summary>
		/// Whole lines that fit in the height. Example: height 200 with font height 16 gives 12
		/// rows.
		/// </summary>
		private int RowsPerColumn => Math.Max(1, ClientSize.Height / Math.Max(1, Font.Height));

		/// <summary>
		/// Example: width 500, scroll bar 17, 2 columns gives (500 - 17) / 2 = 241 pixels per
		/// column.
		/// </summary>
		private int ColumnWidth => Math.Max(1, (ClientSize.Width - _vsbLines.Width) / _nColumns);

		private void Source_Changed(object sender, TextSourceChange tscInfo)
		{
			// The source may report from its own thread.
			if (InvokeRequired)
			{
				// BeginInvoke needs a window handle. Without one the change is not forwarded, and
				// the next UpdateScroll from a resize or source swap catches up.
				if (IsHandleCreated) BeginInvoke(new TextSourceEvent(Source_Changed), sender, tscInfo);
				return;
			}

			// Only changes other than additions can shorten the source. Selected indexes past the
			// new end are pruned, and the event fires only if something was removed.
			if (tscInfo.Change != TextSourceChange.Action.Added)
			{
				int nCount = _setSelected.Count;
				_setSelected.RemoveWhere(n => n >= LineCount);
				if (nCount != _setSelected.Count) OnSelectedIndexChanged(EventArgs.Empty);
			}

			UpdateScroll();
			// Tracking follows additions only. Other changes leave the top line where UpdateScroll
			// put it.
			if (_bTracking && tscInfo.Change == TextSourceChange.Action.Added) ScrollToEnd();
		}

		private void UpdateScroll()
		{
			// One page is every visible slot across all columns.
			int nPage = RowsPerColumn * _nColumns;

			_vsbLines.Minimum = 0;
			_vsbLines.LargeChange = nPage;
			_vsbLines.SmallChange = 1;
			// A WinForms scroll bar lets the user reach only Maximum - LargeChange + 1. Example:
			// 100 lines, page 24, Maximum 99, so the highest reachable value is 76, the same as
			// MaxTop.
			_vsbLines.Maximum = Math.Max(0, LineCount - 1);
			_vsbLines.Enabled = LineCount > nPage;
			// Clamps the top line after the source shrinks or the view grows.
			if (_vsbLines.Value > MaxTop()) _vsbLines.Value = MaxTop();
			Invalidate();
		}

		private int MaxTop()
		{
			// The top index at which the last page ends on the last line, or 0 when everything
			// fits.
			return Math.Max(0, LineCount - RowsPerColumn * _nColumns);
		}

		private void ScrollTo(int nTop)
		{
			_vsbLines.Value = Math.Max(0, Math.Min(nTop, MaxTop()));
		}

		private void ScrollToEnd()
		{
			ScrollTo(MaxTop());
		}

		private int LineAt(Point pt)
		{
			// Clamps clicks in the leftover width to the last column. Example: ColumnWidth 241
			// with x 490 gives 2, capped to 1 for two columns.
			int nColumn = Math.Min(_nColumns - 1, pt.X / ColumnWidth);
			int nLine = _vsbLines.Value + nColumn * RowsPerColumn + pt.Y / Math.Max(1, Font.Height);

			return nLine < LineCount ? nLine : -1;
		}

		protected override void OnResize(EventArgs e)
		{
			base.OnResize(e);
			UpdateScroll();
		}

		protected override void OnFontChanged(EventArgs e)
		{
			base.OnFontChanged(e);
			UpdateScroll();
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			e.Graphics.Clear(BackColor);
			// Without a source only the background is drawn.
			if (_source == null) return;

			int nRows = RowsPerColumn;
			int nWidth = ColumnWidth;

			using (StringFormat sf = new StringFormat(StringFormatFlags.NoWrap))
			{
				// A single tab interval repeats along the whole line.
				sf.SetTabStops(0, new float[] { _nTabSpacing });
				sf.Trimming = StringTrimming.EllipsisCharacter;

				for (int nColumn = 0; nColumn < _nColumns; nColumn++)
				{
					for (int nRow = 0; nRow < nRows; nRow++)
					{
						int nLine = _vsbLines.Value + nColumn * nRows + nRow;
						// Since lines run column-major, every later slot is also past the end, so
						// returning ends both loops.
						if (nLine >= _source.Count) return;

						Rectangle rc = new Rectangle(nColumn * nWidth, nRow * Font.Height, nWidth, Font.Height);
						bool bSelected = _setSelected.Contains(nLine);

						if (bSelected) e.Graphics.FillRectangle(SystemBrushes.Highlight, rc);
						using (Brush br = new SolidBrush(bSelected ? SystemColors.HighlightText : ForeColor))
						{
							e.Graphics.DrawString(_source[nLine] ?? string.Empty, Font, br, rc, sf);
						}
					}
				}
			}
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			base.OnMouseDown(e);
			// Any button takes focus, so keys and Ctrl+C reach this control. Only the left button
			// selects.
			Focus();
			if (e.Button != MouseButtons.Left) return;

			int nLine = LineAt(e.Location);
			if (nLine < 0) return;

			// Shift selects the range from the anchor to the clicked line, replacing the selection
			// unless Ctrl is also held. The anchor stays put, so repeated Shift clicks pivot on
			// it.
			if ((ModifierKeys & Keys.Shift) != 0 && _nAnchor >= 0)
			{
				if ((ModifierKeys & Keys.Control) == 0) _setSelected.Clear();
				for (int n = Math.Min(_nAnchor, nLine); n <= Math.Max(_nAnchor, nLine); n++) _setSelected.Add(n);
			}
			else if ((ModifierKeys & Keys.Control) != 0)
			{
				// Ctrl toggles the clicked line and makes it the new anchor.
				if (!_setSelected.Remove(nLine)) _setSelected.Add(nLine);
				_nAnchor = nLine;
			}
			else
			{
				_setSelected.Clear();
				_setSelected.Add(nLine);
				_nAnchor = nLine;
			}

			Invalidate();
			OnSelectedIndexChanged(EventArgs.Empty);
		}

		protected override void OnMouseWheel(MouseEventArgs e)
		{
			base.OnMouseWheel(e);
			// Each 120-unit notch moves MouseWheelScrollLines lines. Example: Delta -240 with 3
			// lines per notch scrolls down 6.
			ScrollTo(_vsbLines.Value - e.Delta / 120 * SystemInformation.MouseWheelScrollLines);
		}

		/// <summary>
		/// Up and Down are claimed so they reach OnKeyDown instead of moving focus to another
		/// control.
		/// </summary>
		protected override bool IsInputKey(Keys keyData)
		{
			switch (keyData & Keys.KeyCode)
			{
				case Keys.Up:
				case Keys.Down:
					return true;
			}
			return base.IsInputKey(keyData);
		}

		protected override void OnKeyDown(KeyEventArgs e)
		{
			base.OnKeyDown(e);

			switch (e.KeyCode)
			{
				// Keys only scroll. The selection is unchanged.
				case Keys.Up: ScrollTo(_vsbLines.Value - 1); break;
				case Keys.Down: ScrollTo(_vsbLines.Value + 1); break;
				case Keys.PageUp: ScrollTo(_vsbLines.Value - _vsbLines.LargeChange); break;
				case Keys.PageDown: ScrollTo(_vsbLines.Value + _vsbLines.LargeChange); break;
				case Keys.Home: ScrollTo(0); break;
				case Keys.End: ScrollToEnd(); break;
				case Keys.C:
					if (e.Control) CopySelection();
					break;
			}
		}

		/// <summary>
		/// Unhooking stops a longer-lived source from reaching a disposed control.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && _source != null)
			{
				_source.Changed -= Source_Changed;
				_source = null;
			}
			base.Dispose(disposing);
		}
	}
}
