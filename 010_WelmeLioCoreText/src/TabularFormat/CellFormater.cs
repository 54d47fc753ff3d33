using System;
using System.Collections.Generic;
using System.Text;

using WelmeLio.Core.Text.TabularParser.Details;

namespace WelmeLio.Core.Text.TabularFormat
{
	// Source and character mappings 
	//  NL feed  \n (10).
	//  CR carriage return  \r (13).
	//  FF form feed  \f (12). Used to operate Data Transfer Equipment.
	//  VT vertical tab  \v (11). Used by mix IBM mainframe and minicomputers.
	//  NEL next line, same as within a "record".
	//   Same as <CR><LF> is U+0085: Used on IBM mainframe systems (Unicode also defines this character as NEL = "next line".)
	//    0xC2 0x85 in UTF-8.
	//   Not currently handled as a 'token'.
	//  Ranges of CS_2 control characters from 0x80 to 0x9f, as well.
	//  Some character codes below 32 in ASCII where the 32-character board, the first character is blank. 
	//  For example, “3.12” manuscript calling the control code of the device; 
	//   4.3 BS stand for back off one word gap the date of entry of characters; '\t'.
	// <CR>: U+000D: Used on classic Mac OS systems to terminate lines (but OS X uses <LF>).
	// <CR><LF>: U+000D U+000A: Used on MS-DOS, OS/2, Windows, etc. to terminate lines.
	// <NEL>: U+0085: Used on IBM mainframe systems.
	// <LF>: U+000A: Used on Unix and Unix-like systems (Linux, OS X, BSD, Android, etc.) to terminate lines.
	// <LS>: U+2028: Unicode Character ‘LINE SEPARATOR’ (UTF-8: 0xE2 0x80 0xA8)
	// <PS>: U+2029: Unicode Character ‘PARAGRAPH SEPARATOR’ (UTF-8: 0xE2 0x80 0xA9)
	// <VT>: U+000B: Used on word processing systems. Used by IBM mainframe systems (See bullet one above.)
	// <FF>: U+000C: Used on word processing systems

	public class CellFormater
	{
		#region Constructors

		/// <summary>Constructor.</summary>
		public CellFormater(DelimeterSet tokenSet) : this(tokenSet.FieldSeparate, tokenSet.FieldOpen, tokenSet.FieldClose)
		{
		}

		/// <summary>Constructor.</summary>
		public CellFormater(char fieldSeparate, char fieldOpen, char fieldClose)
		{
			// Open and close characters are escaped by doubling them.
			if (fieldOpen != '\0')
				_setEscape.Add(fieldOpen);
			if (fieldClose != '\0')
				_setEscape.Add(fieldClose);

			// Cells holding a separator, wrapping character, CR or NL must be wrapped on output.
			// With CSV, a"b becomes a""b and needSurrounds is true. The caller adds the wrappers.
			if (fieldOpen != '\0')
				_setSurround.Add(fieldOpen);
			if (fieldClose != '\0')
				_setSurround.Add(fieldClose);
			if (fieldSeparate != '\0')
				_setSurround.Add(fieldSeparate);

			// Always handle <CR> <NL>.
			_setSurround.Add('\r');
			_setSurround.Add('\n');
		}

		#endregion

		#region Public methods

		/// <summary>Handles escape and separation cleansing.</summary>
		public string ProcessString(string strSource, out bool needSurrounds)
		{
			needSurrounds = false;
			// Null and empty both give an empty string that needs no wrapping.
			if (string.IsNullOrEmpty(strSource))
				return string.Empty;

			// One buffer is shared across calls, so a single instance must not be used from two
			// threads at once.
			_bufferOutput.Length = 0;
			for (int intPosition = 0; intPosition < strSource.Length; intPosition++)
			{
				char cSource = strSource[intPosition];

				// Cleanse.
				if (_setEscape.Contains(cSource))
					_bufferOutput.Append(cSource);

				_bufferOutput.Append(cSource);

				// Tag for wrapping.
				if (_setSurround.Contains(cSource))
					needSurrounds = true;
			}
			var strResult = _bufferOutput.ToString();
			_bufferOutput.Length = 0;
			return (strResult);
		}

		#endregion

		#region Private fields

		private readonly HashSet<char> _setEscape = new HashSet<char>();
		private readonly HashSet<char> _setSurround = new HashSet<char>();
		private readonly StringBuilder _bufferOutput = new StringBuilder();

		#endregion
	}
}
