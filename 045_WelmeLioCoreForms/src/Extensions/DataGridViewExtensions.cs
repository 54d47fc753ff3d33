using System.Windows.Forms;

namespace WelmeLio.Core.Forms.Extensions
{
	/// <summary>
	/// Extension methods for the <see cref="DataGridView" />.
	/// </summary>
	public static class DataGridViewExtensions
	{
		/// <summary>
		/// Force the drawing of a data grid view to use the display as a double buffer.
		/// </summary>
		/// <param name="dgv">Target grid.</param>
		/// <param name="setting">Double buffer setting.</param>
		public static void DoubleBuffered(this DataGridView dgv, bool setting)
		{
			// Most of this is black magic!
			dgv.GetType().GetProperty("DoubleBuffered", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).SetValue(dgv, setting, null);
		}

		/// <summary>
		/// Test for a visible vertical scroll bar
		/// </summary>
		/// <param name="dgv">The data grid to test.</param>
		/// <returns>True if there is a visible vertical scroll bar.</returns>
		public static bool HasVScrollBar(this DataGridView dgv)
		{
			// The grid hosts its scroll bars as child controls that stay in Controls while hidden,
			// so Visible decides the result.
			for (int intIndex = 0; intIndex < dgv.Controls.Count; intIndex++)
			{
				if ((dgv.Controls[intIndex] is VScrollBar) && (dgv.Controls[intIndex].Visible))
				{
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Test for a visible horizontal scroll bar
		/// </summary>
		/// <param name="dgv">The data grid to test.</param>
		/// <returns>True if there is a visible horizontal scroll bar.</returns>
		public static bool HasHScrollBar(this DataGridView dgv)
		{
			// Hidden scroll bars stay in Controls, so Visible decides the result.
			for (int intIndex = 0; intIndex < dgv.Controls.Count; intIndex++)
			{
				if ((dgv.Controls[intIndex] is HScrollBar) && (dgv.Controls[intIndex].Visible))
				{
					return true;
				}
			}

			return false;
		}
	}
}
