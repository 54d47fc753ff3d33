using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using System.Collections.Generic;

namespace WelmeLio.Core.Forms.Extensions
{
	public static class TextMeasurement
	{
		/// <summary>
		///  Strip a string, adding '...' if the string is longer than intWidth pixels
		/// </summary>
		/// <param name="strSource">Source string.</param>
		/// <param name="intWidth">Maximum pixels width.</param>
		/// <param name="fntDraw">Font that the string would be drawn at.</param>
		/// <returns>A string with '...' inserted if the strSource is longer then intWidth pixels.</returns>
		public static string MakeEllipsisString(string strSource, int intWidth, Font fntDraw)
		{
			// ModifyString makes MeasureText write the shortened text back into the string it is
			// given. A copy is taken so strSource, and any interned literal it may be, stays
			// unchanged.
			string strReturn = String.Copy(strSource);

			// PathEllipsis drops characters from the middle and keeps the start and end, which
			// suits file paths. The height of 0 leaves only the width as the limit.
			TextRenderer.MeasureText(strReturn, fntDraw, new Size(intWidth, 0), TextFormatFlags.ModifyString | TextFormatFlags.PathEllipsis);

			// Strip possible terminating \0
			int intIndex = strReturn.IndexOf('\0');

			// The shortened text is written into a buffer the length of the source, so the end of
			// the new text is marked by '\0'.
			if (intIndex != -1)
			{
				return strReturn.Substring(0, intIndex);
			}

			return strReturn;
		}

		/// <summary>
		/// Determmine the maximum width in pixels of a enumerable collection of strings.
		/// </summary>
		/// <param name="deviceContext">The graphics object being rendered to.</param>
		/// <param name="enumSource">Enumerable collection of strings.</param>
		/// <param name="fntDraw">The font that would be drawn with.</param>
		/// <returns>The pixel width of the 'widest' string in the string collection.</returns>
		public static int MeasureMaxStringWidth(IDeviceContext deviceContext, IEnumerable<string> enumSource, Font fntDraw)
		{
			int intReturn = 0;

			foreach (string strEntry in enumSource)
			{
				// Returns 0 for an empty collection.
				Size sizeOutput = TextRenderer.MeasureText(deviceContext, strEntry, fntDraw, new Size(8000, 0), TextFormatFlags.Default);
				intReturn = Math.Max(intReturn, sizeOutput.Width);
			}

			return intReturn;
		}

		/// <summary>
		/// Measure a string's width in pixels.
		/// </summary>
		/// <param name="deviceContext">The graphics object to use in measurment.</param>
		/// <param name="strSource">The string to measure.</param>
		/// <param name="fntDraw">The font that the string would be drawn with.</param>
		/// <returns>The pixel width of the string.</returns>
		public static int MeasureStringWidth(IDeviceContext deviceContext, string strSource, Font fntDraw)
		{
			return TextRenderer.MeasureText(deviceContext, strSource, fntDraw, new Size(8000, 0), TextFormatFlags.Default).Width;
		}

		/// <summary>
		/// Uses GDI+ MeasureString rather than TextRenderer, so the widths can differ from the
		/// methods above. Every element must be non-null because ToString is called on it. An empty
		/// collection gives 0.
		/// </summary>
		public static int MeasureMaxWidth(Control cntOwner, ICollection colData)
		{
			int intMax = 0;

			using (Graphics gXG = cntOwner.CreateGraphics())
			{
				int intWidth;
				string strValue;
				object[] aobjData = new object[colData.Count];
				// ICollection has no indexer, so the elements are copied into an array first.
				colData.CopyTo(aobjData, 0);

				for (int intIndex = 0; intIndex < aobjData.Length; intIndex++)
				{
					strValue = aobjData[intIndex].ToString();
					intWidth = (int)gXG.MeasureString(strValue, cntOwner.Font).Width;
					// Padding is a quarter of the font height. A 13-pixel font adds 3 pixels.
					intWidth += cntOwner.Font.Height / 4; // add a little padding

					if (intWidth > 0 && intWidth > intMax)
					{
						intMax = intWidth;
					}
				}
			}

			return intMax;
		}
	}
}
