/*
 * Opens paths and URLs through the Windows shell, and writes and reads the clipboard's HTML
 * format. CopyHtmlToDataObject wraps a fragment in a page behind a header of byte offsets, and
 * ExtractHTMLExchangeHeaders reads those header values back and cuts out the text between the
 * fragment markers. The shell launches swallow every exception, so a caller gets no sign that a
 * target failed to open.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Windows;
using WelmeLio.Core.Text.Collections;
using WelmeLio.Core.Text.Parsing.Parameter;

namespace WelmeLio.ApplicationCore.WPF.Windows
{
	public static class Functions
	{
		/// <summary>
		/// Starts a URL to spawn an external Browser.
		/// </summary>
		/// <param name="strURL">The URL to start, passing it to the Shell to spawn appropriately</param>
		public static void OpenURL( string strURL )
		{
			try
			{
				Process proc = new Process();

				// Shell execution lets the system pick the program for the target, such as the
				// default browser for a URL; without it the string would have to name an
				// executable.
				proc.StartInfo.UseShellExecute = true;
				proc.StartInfo.WindowStyle = ProcessWindowStyle.Normal;
				proc.StartInfo.FileName = strURL;
				proc.Start();
			}
			catch (Exception)
			{
			}
		}

		public static void OpenFile( string strFileName )
		{
			try
			{
				Process proc = new Process();

				proc.StartInfo.UseShellExecute = true;
				proc.StartInfo.WindowStyle = ProcessWindowStyle.Normal;
				proc.StartInfo.FileName = strFileName;
				proc.Start();
			}
			catch (Exception)
			{
			}
		}

		public static void OpenFolder( string strFolderName )
		{
			try
			{
				Process proc = new Process();

				proc.StartInfo.UseShellExecute = true;
				proc.StartInfo.WindowStyle = ProcessWindowStyle.Normal;
				proc.StartInfo.FileName = strFolderName;
				proc.Start();
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		///		Extracts / Parses the header of HTML Exchanges i.e. Word etc and retuns the content and header parameters, as well as extracting the actual content from the
		///		start / end fragment
		/// </summary>
		/// <param name="strSource">Source HTML</param>
		/// <returns>Returns a <see cref="ParameterBag"/> containing the found html exchange parameters, and the content between start / end fragment (as #Content#)</returns>
		public static ParameterBag ExtractHTMLExchangeHeaders(this string strSource)
		{
			ParameterBag		parameters = new ParameterBag();

			if (string.IsNullOrEmpty(strSource) == false)
			{
				ParameterHeaderParser	parser = new ParameterHeaderParser(ParameterHeaderParser.ExitMode.EndOfSource);
				System.Collections.Generic.IEnumerable<ParameterHeaderParser.Entry>	arrParams = parser.ProcessExpression(strSource);
				foreach (ParameterHeaderParser.Entry entry in arrParams)
				{
					// Each entry is stored under its name, so a repeated name keeps the last
					// value; a numeric StartHTML is also given to the parser as ExitLength while
					// the entries are still being read.
					parameters[entry.Name] = entry.Value;
					if (string.Compare(entry.Name, "StartHTML", StringComparison.OrdinalIgnoreCase) == 0 && int.TryParse(entry.Value, out var intLength))
					{
						parser.ExitLength = intLength;
					}
				}
				string	strFragmentStart = "<!--StartFragment-->";
				string	strFragmentEnd = "<!--EndFragment-->";
				// The fragment runs from the first start marker to the last end marker, matched
				// ignoring case; in "ab<!--StartFragment-->x<!--EndFragment-->" the start is 2,
				// the content begins at 22 and the end is 23, so #Content# is "x", and without
				// both markers in that order no #Content# is added.
				int		intStart = strSource.IndexOf(strFragmentStart, StringComparison.OrdinalIgnoreCase);
				int		intEnd = strSource.LastIndexOf(strFragmentEnd, StringComparison.OrdinalIgnoreCase);
				if (intStart >= 0 && intEnd > intStart)
				{
					int	intStartPos = intStart + strFragmentStart.Length;
					int intLength = intEnd - intStartPos;
					parameters["#Content#"] = strSource.Substring(intStartPos, intLength);
				}
			
			}
			return parameters;
		}

		public static void CopyHtmlToDataObject(this IDataObject dataObject, string strHTML)
		{
			Encoding enc = Encoding.UTF8;
			string  strHeaderFormat = "Version:0.9\r\nStartHTML:{0:00000000}\r\nEndHTML:{1:00000000}\r\nStartFragment:{2:00000000}\r\nEndFragment:{3:00000000}\r\n";

			// Every field is padded to eight digits, so the header formatted with zeros has the
			// same byte length (97) as the final one and can serve as the first offset.
			string	strHeader = string.Format(strHeaderFormat, 0, 0, 0, 0);
			int		intHeaderLength = enc.GetByteCount(strHeader);

			string	strHeaderStart = "<html>\r\n<head>\r\n<meta http-equiv=\"Content-Type\" content=\"text/html; charset=" + enc.WebName + "\">\r\n<title>HTML clipboard</title>\r\n</head>\r\n<body>\r\n<!--StartFragment-->";
			int		intHeaderStartLength = enc.GetByteCount(strHeaderStart);
			int		intBodyLength = enc.GetByteCount(strHTML);

			string	strHeaderEnd = "<!--EndFragment-->\r\n</body>\r\n</html>\r\n";
			int		intHeaderEndLength = enc.GetByteCount(strHeaderEnd);

			// Offsets count UTF-8 bytes: StartHTML is the header length, StartFragment adds the
			// page prefix, EndFragment adds the body and EndHTML adds the closing suffix.
			strHeader = string.Format(strHeaderFormat, intHeaderLength, intHeaderLength + intHeaderStartLength + intBodyLength + intHeaderEndLength, intHeaderLength + intHeaderStartLength, intHeaderLength + intHeaderStartLength + intBodyLength);
			string			strClipboard = strHeader + strHeaderStart + strHTML + strHeaderEnd;
			MemoryStream	stream = new MemoryStream(enc.GetBytes(strClipboard));
			dataObject.SetData(DataFormats.Html, stream);
		}
	}
}
