using System;
using System.Windows.Forms;

namespace WelmeLio.Core.Forms.Extensions
{
	/// <summary>
	/// Extension methods for <see cref="NumericUpDown"/> controls.
	/// </summary>
	public static class NumericUpDownExtensions
	{
		/// <summary>
		/// Clamps into Minimum..Maximum before assigning, because the Value setter throws outside
		/// that range. With Minimum 0 and Maximum 100, 150 is stored and returned as 100.
		/// </summary>
		public static decimal SetValueChecked(this NumericUpDown numericUpDown, decimal intValue)
		{
			// Limit negative values
			intValue = Math.Max(numericUpDown.Minimum, intValue);

			// Limit positive values
			intValue = Math.Min(numericUpDown.Maximum, intValue);

			// Set value
			numericUpDown.Value = intValue;

			return intValue;
		}
	}
}
