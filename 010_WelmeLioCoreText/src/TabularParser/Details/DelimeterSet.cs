/*
 * Holds the three single-character delimiters of a separated text format, where '\0' means that
 * delimiter is unused. Factory methods give common presets, and static helpers convert characters
 * to and from strings for storage or display. CellParserSeparator copies an instance, so later
 * edits to the original do not reach the parser.
 */
using System.Globalization;

namespace WelmeLio.Core.Text.TabularParser.Details
{
	public class DelimeterSet
	{
		public char FieldOpen;
		public char FieldClose;
		public char FieldSeparate;

		public DelimeterSet()
		{
		}

		public DelimeterSet(DelimeterSet tsCopy)
		{
			UpdateFromCopy(tsCopy);
		}

		#region Public properties

		public string FieldOpenString { get { return CharToString(FieldOpen); } }
		public string FieldCloseString { get { return CharToString(FieldClose); } }
		public string FieldSeparateString { get { return CharToString(FieldSeparate); } }

		#endregion

		public static DelimeterSet CreateCSV()
		{
			return new DelimeterSet()
			{
				FieldOpen = '"',
				FieldClose = '"',
				FieldSeparate = ',',
			};
		}

		public static DelimeterSet CreatePSV()
		{
			return new DelimeterSet()
			{
				FieldOpen = '"',
				FieldClose = '"',
				FieldSeparate = '|',
			};
		}

		public static DelimeterSet CreateTSV()
		{
			return new DelimeterSet()
			{
				FieldOpen = '"',
				FieldClose = '"',
				FieldSeparate = '\t',
			};
		}

		/// <summary>
		/// Has no open or close character, so cells are split on tabs with no quote handling.
		/// </summary>
		public static DelimeterSet CreateTAB()
		{
			return new DelimeterSet()
			{
				FieldSeparate = '\t',
			};
		}

		public static char StringToChar(string strValue)
		{
			if (string.IsNullOrEmpty(strValue))
				return '\0';
			else
				return strValue[0];
		}

		public static string CharToString(char cValue)
		{
			if (cValue == '\0')
				return string.Empty;
			else
				return cValue.ToString(CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// Accepts the names EncodeChar writes, in any case and with surrounding spaces, so " Tab "
		/// gives '\t'; any other text yields its first character before trimming, so " ;" gives a
		/// space.
		/// </summary>
		public static char DecodeChar(string strValue)
		{
			if (string.IsNullOrEmpty(strValue))
				return ('\0');

			switch (strValue.Trim().ToLower())
			{
				case "cr":
					return '\r';
				case "nl":
					return '\n';
				case "tab":
				case "\\t":
					return '\t';
				case "spc":
					return ' ';
				default:
					return strValue[0];
			}
		}

		public static string EncodeChar(char cValue)
		{
			if (cValue == '\0')
				return string.Empty;

			switch (cValue)
			{
				case '\r':
					return "CR";
				case '\n':
					return "NL";
				case '\t':
					return "Tab";
				case ' ':
					return "Spc";
				default:
					return cValue.ToString(CultureInfo.InvariantCulture);
			}
		}

		/// <summary>
		/// A set is usable once it has a separator; the quote characters are optional.
		/// </summary>
		public static bool IsMinimum(DelimeterSet taCheck)
		{
			if (taCheck == null)
				return false;

			// At least one
			return (taCheck.FieldSeparate != '\0');
		}

		public void Clear()
		{
			FieldOpen =
			FieldClose =
			FieldSeparate = '\0';
		}

		private void UpdateFromCopy(DelimeterSet taCopy)
		{
			if (taCopy == null)
				return;

			// Field.
			FieldOpen = taCopy.FieldOpen;
			FieldClose = taCopy.FieldClose;
			FieldSeparate = taCopy.FieldSeparate;
		}
	}
}
