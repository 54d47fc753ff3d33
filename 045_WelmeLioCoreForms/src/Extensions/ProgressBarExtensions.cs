/*
 * Clamps a value into the bar's Minimum to Maximum range before setting it; with Maximum 100, a
 * value of 150 sets 100.
 */
using System.Windows.Forms;

namespace WelmeLio.Core.Forms.Extensions
{
	public static class ProgressBarExtensions
	{
		public static void SafeSetValue(this ProgressBar progressBar, int value)
		{
			if (value < progressBar.Minimum)
			{
				progressBar.Value = progressBar.Minimum;
			}
			else if (value > progressBar.Maximum)
			{
				progressBar.Value = progressBar.Maximum;
			}
			else
			{
				progressBar.Value = value;
			}
		}
	}
}
