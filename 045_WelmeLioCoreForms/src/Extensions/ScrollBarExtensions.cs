using System;
using System.Linq;
using System.Windows.Forms;

namespace WelmeLio.Core.Forms.Extensions
{
	/// <summary>
	/// Extension methods for <see cref="ScrollBar"/> controls.
	/// </summary>
	public static class ScrollBarExtensions
	{
		/// <summary>
		/// Clamps into Minimum..Maximum, the range the Value setter accepts without throwing.
		/// Returns the value actually stored.
		/// </summary>
		public static int SetValueChecked(this ScrollBar scrollBar, int intValue)
		{
			// Limit negative values
			intValue = Math.Max(scrollBar.Minimum, intValue);

			// Limit positive values
			intValue = Math.Min(scrollBar.Maximum, intValue);

			// Set value
			scrollBar.Value = intValue;

			return intValue;
		}
	}
}
