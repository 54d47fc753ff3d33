/*
 * Builds one address string from a sequence of parts, keeping only parts whose type shares a flag
 * with the filter. For each kept part, AddPrefix writes a separator, AddPart writes the value, and
 * AddSuffix writes a colon after a schema. All three append to one buffer that is an instance
 * field, which Compile clears at the start of every call.
 */
using System.Collections.Generic;
using System.Text;

namespace WelmeLio.Core.WEB.Location.Extras {
	public class AddrCompiler {
		private readonly StringBuilder _sbBuffer = new StringBuilder();

		#region Constructors

		internal AddrCompiler() { }

		#endregion


		public string Compile( IEnumerable<AddrPart> listParts ) {
			return Compile(listParts, AddrPartType.All);
		}

		public string Compile( IEnumerable<AddrPart> listParts, AddrPartType partTypeFilter ) {
			var partTypePresent = AddrPartType.None;
			AddrPartType? partTypePrevious = null;

			var intPartCount = 0;

			// Clearing the reused buffer keeps text from an earlier call out of this result.
			_sbBuffer.Length = 0;
			foreach ( var urlPart in listParts ) {
				// A part is kept when any of its flags overlaps the filter, not only on an exact
				// match.
				if ( (urlPart.Type & partTypeFilter) > 0 ) {
					// Reset part count for each new type encountered.
					if ( partTypePrevious != urlPart.Type )
						intPartCount = 0;


					AddPrefix(urlPart.Type, partTypePresent, intPartCount);
					AddPart(urlPart);
					AddSuffix(urlPart.Type, intPartCount);

					intPartCount++;
					partTypePrevious = urlPart.Type;
				}

				partTypePresent |= urlPart.Type;
			}


			return _sbBuffer.ToString();
		}


		private void AddPrefix( AddrPartType partType, AddrPartType partTypePresent, int intPartCount ) {
			switch ( partType ) {
				case AddrPartType.At:
				case AddrPartType.Schema:
				case AddrPartType.Schema | AddrPartType.Name:
					break;

				case AddrPartType.Name:
					// The count covers earlier parts of the same run, so Name "a" then Name "b"
					// gives "a.b", with no dot before the first part.
					if ( intPartCount > 0 )
						_sbBuffer.Append('.');
					break;

				case AddrPartType.Domain:
					if ( intPartCount > 0 )
						_sbBuffer.Append('.');
					break;
			}
		}

		private void AddPart( AddrPart urlPart ) {
			var text = "";
			var cChar = ' ';
			var intCharPosition = 0;
			var hasReservedCharacters = false;

			switch ( urlPart.Type ) {
				case AddrPartType.Schema:
					text = urlPart.Value.ToLowerInvariant();
					break;

				case AddrPartType.At:
					text = urlPart.Value;
					break;

				default:
					text = urlPart.Value;
					// A value holding a space or '@' is written in quotes, so x "y" becomes "x
					// \"y\"".
					hasReservedCharacters = text.IndexOfAny(new char[] { ' ', '@' }) > -1;
					break;
			}

			if ( hasReservedCharacters ) {
				_sbBuffer.Append("\"");

				for ( ; intCharPosition < text.Length; intCharPosition++ ) {
					cChar = text[intCharPosition];

					if ( cChar == '\"' ) {
						// A quote whose preceding character is already a backslash gets no second
						// one.
						if ( !BufferEndsWith('\\') )
							_sbBuffer.Append('\\');
					}

					_sbBuffer.Append(cChar);
				}

				_sbBuffer.Append("\"");
			} else {
				for ( ; intCharPosition < text.Length; intCharPosition++ ) {
					cChar = text[intCharPosition];
					_sbBuffer.Append(cChar);
				}
			}
		}

		private void AddSuffix( AddrPartType partType, int intPartCount ) {
			switch ( partType ) {
				case AddrPartType.Schema:
					// The buffer is empty here only when nothing came before and the schema value
					// was empty; then no lone colon is written.
					if ( _sbBuffer.Length > 0 )
						_sbBuffer.Append(":");

					break;

				default:
					break;
			}
		}


		private bool BufferEndsWith( char cTest ) {
			var intLastPosition = _sbBuffer.Length - 1;

			// An empty buffer returns false, so the index is never negative.
			if ( intLastPosition < 0 )
				return false;

			return (_sbBuffer[intLastPosition] == cTest);
		}
	}
}
