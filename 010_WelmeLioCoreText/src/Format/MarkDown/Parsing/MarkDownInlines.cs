using System.Collections.Generic;
using System.Text;
using WelmeLio.Core.WEB.Markup.HTML.Common;
using WelmeLio.Core.Text.Format.MarkDown.Constant;
using WelmeLio.Core.Text.Format.MarkDown.Elements;
using HTMLText = WelmeLio.Core.Text.Serialisation.Markup.HTML.Common.HTMLText;

namespace WelmeLio.Core.Text.Format.MarkDown.Parsing
{
	/// <summary>Parses inline Markdown -- code spans, emphasis, links, images, raw HTML, entities,
	/// GFM autolinks and WikiLinks -- into the existing element model.</summary>
	/// <remarks>
	/// <para>Scanner design (single pass, list based):</para>
	///
	/// <list type="number">
	/// <item><description>Literal runs accumulate into a string buffer, so one run of plain text yields
	/// one text node. The scanner calls a state delegate of the shape <c>bool Process(char)</c>:
	/// <c>ProcessText</c> handles plain text, line breaks, code spans, angle brackets, entities and
	/// the extension probes, while <c>ProcessEscape</c> is entered on a backslash and left after
	/// its one character without reconsidering it.</description></item>
	/// <item><description><c>*</c><c>_</c><c>~</c>, <c>[</c> and <c>![</c> push a delimiter node holding
	/// the literal text consumed, with flanking flags worked out from the surrounding
	/// characters; nothing is flushed to output while it is only pending.</description></item>
	/// <item><description>On a closing bracket the scanner searches back for the nearest active opener. If
	/// the following text forms an inline link or a reference, emphasis after the opener is
	/// resolved, the pending nodes after the opener are moved inside a link node and the opener is
	/// removed; for a link every earlier link opener then becomes inactive. Otherwise the opener
	/// becomes inactive and the bracket stays literal text.</description></item>
	/// <item><description>Emphasis closing applies the CommonMark rule of three to the opener/closer pair
	/// immediately enclosing the match, and removes and inserts nodes as it goes, so no node is
	/// reprocessed.</description></item>
	/// </list>
	///
	/// <para>Indices handed to the sink and the element start/end values refer to the source text being
	/// parsed. For logically joined inline content a parallel index map converts scanner positions back
	/// into source positions.</para>
	/// </remarks>
	internal sealed class MarkDownInlines
	{
		/// <summary>Carries the current scanner process delegate state</summary>
		/// <param name="cProcess">Process Character</param>
		/// <returns>True if successful otherwise false</returns>
		private delegate bool ProcessCharDelegate( char cProcess );

		// A pending node in the inline tree. Leaves carry markup or text, delimiters a marker run, and
		// links their label, destination and title. Children are owned by links and emphasis spans.
		private sealed class Node
		{
			public Node Prev;
			public Node Next;
			public Node First;
			public Node Last;
			public TagID Tag;
			public string Text;
			public string Href;
			public string Title;
			public string Info;
			public int Start;
			public int End;
			public int Count;
			public char Delim;
			public bool CanOpen;
			public bool CanClose;
			public bool Active;
		}

		private MarkDownLinkMap _links;
		private readonly StringBuilder _text = new StringBuilder();
		private int _index;
		private int _end;
		private int _limit;
		private string _source = string.Empty;
		private bool _allowLinks = true;
		private int _textStart;
		private Node _head;
		private Node _tail;
		private ProcessCharDelegate _state;
		private int[] _map;

		/// <summary>Parses source into the supplied output list.</summary>
		/// <param name="source">Source text (already markdown escape decoded per line)</param>
		/// <param name="pieces">Irregular line pieces, or null for contiguous text</param>
		/// <param name="links">Reference link map, or null for none</param>
		/// <param name="allowLinks">True to create link nodes</param>
		/// <param name="output">Destination list</param>
		/// <param name="plain">String builder for plain text</param>
		public void Parse( string source, IList< MarkDownPiece > pieces, MarkDownLinkMap links, bool allowLinks, List< MarkDownElement > output, StringBuilder plain )
		{
			Parse( source, pieces, null, links, allowLinks, output, plain );
		}

		/// <summary>Parses source into the supplied output list.</summary>
		/// <param name="source">Source text (already markdown escape decoded per line)</param>
		/// <param name="pieces">Irregular line pieces, or null for contiguous text</param>
		/// <param name="map">Scanner position to source position map, or null for identity</param>
		/// <param name="links">Reference link map, or null for none</param>
		/// <param name="allowLinks">True to create link nodes</param>
		/// <param name="output">Destination list</param>
		/// <param name="plain">String builder for plain text</param>
		public void Parse( string source, IList< MarkDownPiece > pieces, int[] map, MarkDownLinkMap links, bool allowLinks, List< MarkDownElement > output, StringBuilder plain )
		{
			_source = source ?? string.Empty;
			_links = links;
			_allowLinks = allowLinks;
			_limit = _source.Length;
			_map = map;

			if ( pieces != null && pieces.Count > 0 )
			{
				// A link destination may run to the end of the last piece.
				_limit = pieces[ pieces.Count - 1 ].End;
			}

			_head = null;
			_tail = null;
			_state = ProcessText;

			if ( pieces == null )
			{
				ParseRange( 0, _source.Length );
			}
			else
			if ( pieces.Count == 1 )
			{
				ParseRange( pieces[ 0 ].Start, pieces[ 0 ].End );
			}
			else
			if ( pieces.Count > 1 )
			{
				ParseJoined( pieces );
			}

			FlushText();
			ProcessEmphasis( null );

			// Output elements from earlier calls are left alone. Coalesce starts at the first
			// element this call adds.
			int start = output == null ? 0 : output.Count;
			Walk( _head, output, plain );
			Coalesce( output, start );

			// The map is cleared so a later parse without a map does not reuse it.
			_map = null;
		}

		// Scans one contiguous piece.
		private void ParseRange( int start, int end )
		{
			_index = start;
			_end = end;
			_textStart = start;

			// Assign the start state.
			_state = ProcessText;
			_text.Length = 0;

			while ( _index < _end )
			{
				int before = _index;
				_state( _source[ _index ] );
				// A state that leaves the index where it was still moves the scan on by one
				// character, so the loop always ends.
				if ( _index == before )
				{
					_index++;
				}
			}

			// A backslash hard at the very end of the piece is literal.
			if ( _state == new ProcessCharDelegate( ProcessEscape ) )
			{
				if ( _text.Length == 0 )
				{
					// The lone backslash is the last character of the piece, so a run that starts
					// with it begins at end minus one.
					_textStart = _end > 0 ? _end - 1 : 0;
				}
				_text.Append( '\\' );
				_state = ProcessText;
			}

			FlushText();
		}

		// Joins irregular pieces with a newline standing for the hard line break and records the map.
		private void ParseJoined( IList< MarkDownPiece > pieces )
		{
			StringBuilder joined = new StringBuilder();
			List< int > map = new List< int >();
			string save = _source;
			int limit = _limit;

			for ( int loop = 0; loop < pieces.Count; loop++ )
			{
				MarkDownPiece piece = pieces[ loop ];
				if ( loop > 0 )
				{
					joined.Append( '\n' );
					// The joining newline maps to the end of the piece before it, so a break
					// element points at that line end in the source.
					map.Add( pieces[ loop - 1 ].End );
				}
				for ( int index = piece.Start; index < piece.End && index < save.Length; index++ )
				{
					joined.Append( save[ index ] );
					map.Add( index );
				}
			}

			_source = joined.ToString();
			_limit = _source.Length;
			_map = map.ToArray();
			ParseRange( 0, _source.Length );
			_source = save;
			_limit = limit;
		}

		/*
		 * Named Process states. Each one receives the character under the index and advances the index
		 * itself; the scanner steps over one character whenever a state leaves the index unchanged.
		 */

		// Breaks a line: a hard break after two or more spaces, otherwise a soft break.
		private void BreakLine( bool hard )
		{
			if ( !hard )
			{
				int spaces = 0;
				while ( _text.Length > spaces && _text[ _text.Length - 1 - spaces ] == ' ' )
				{
					spaces++;
				}
				if ( spaces >= 2 )
				{
					// The trailing spaces that made the break hard are dropped from the text.
					_text.Length -= spaces;
					hard = true;
				}
			}

			FlushText();
			// The break has zero width at the newline position.
			Add( Break( hard ? TagID.HardBreak : TagID.SoftBreak, _index, _index ) );
		}

		// Looks for a bare email address, bounded on its left by a breaking character.
		private bool TryBareEmail()
		{
			int index = _index;

			if ( index > 0 )
			{
				char before0 = _source[ index - 1 ];
				if ( MarkDownChars.IsAlnum( before0 ) || before0 == '_' || before0 == '-' || before0 == '.' || before0 == '+' || before0 == '@' )
				{
					return false;
				}
			}
			if ( index >= _end || !IsEmailLocal( _source[ index ] ) )
			{
				return false;
			}

			// Scanning starts after the first character, which has already been checked as a local
			// part character.
			int at = index + 1;
			while ( at < _end && IsEmailLocal( _source[ at ] ) )
			{
				at++;
			}
			if ( at == index || at >= _end || _source[ at ] != '@' )
			{
				return false;
			}
			at++;

			// Domain labels of letters, digits, hyphens and dots, last label non empty, containing a dot.
			int lastDot = -1;
			int labelLength = 0;
			while ( at < _end && ( MarkDownChars.IsAlnum( _source[ at ] ) || _source[ at ] == '-' || _source[ at ] == '.' ) )
			{
				if ( _source[ at ] == '.' )
				{
					if ( labelLength == 0 )
					{
						return false;
					}
					lastDot = at;
					labelLength = 0;
				}
				else
				{
					labelLength++;
				}
				at++;
			}
			if ( lastDot < 0 || labelLength == 0 )
			{
				return false;
			}

			string address = _source.Substring( index, at - index );
			FlushText();
			// The link text is the address as written, and the destination adds the mailto:
			// scheme.
			Add( WithText( LinkNode( false, address, "mailto:" + address, string.Empty, index, at ), address ) );
			_index = at;
			_textStart = _index;
			return true;
		}

		// Tests whether a character belongs to the local part of an email address.
		private static bool IsEmailLocal( char c )
		{
			if ( MarkDownChars.IsAlnum( c ) )
			{
				return true;
			}
			return c == '.' || c == '!' || c == '#' || c == '$' || c == '%' || c == '&' || c == '\'' || c == '*' || c == '+' || c == '/' || c == '=' || c == '?' || c == '^' || c == '_' || c == '`' || c == '{' || c == '|' || c == '}' || c == '~' || c == '-';
		}

		// Plain text state. Handles delimiters, code spans, angle brackets, entities, the WikiLink open
		// bracket and the GFM extension autolinks, and copies any other character to the buffer.
		private bool ProcessText( char cProcess )
		{
			if ( cProcess == '\n' )
			{
				BreakLine( false );
				_index++;
				return true;
			}

			if ( cProcess == '\\' )
			{
				_state = ProcessEscape;
				_index++;
				return true;
			}

			if ( cProcess != '*' && cProcess != '_' && cProcess != '~' && cProcess != '`' && TryBareEmail() )
			{
				return true;
			}

			if ( cProcess == '`' )
			{
				if ( TryCode() )
				{
					return true;
				}
				int count = Run( _index, '`' );
				if ( _text.Length == 0 )
				{
					_textStart = _index;
				}
				_text.Append( '`', count );
				_index += count;
				return true;
			}

			if ( cProcess == '<' )
			{
				if ( TryAngle() )
				{
					return true;
				}
			}
			else
			if ( cProcess == '&' )
			{
				if ( TryEntity() )
				{
					return true;
				}
			}
			else
			if ( cProcess == '*' || cProcess == '_' || cProcess == '~' )
			{
				TakeDelim( cProcess );
				return true;
			}
			else
			if ( cProcess == '[' )
			{
				if ( TryWiki() )
				{
					return true;
				}
				FlushText();
				Add( Delim( '[', _index, _index + 1, 1, false, true ) );
				_index++;
				_textStart = _index;
				return true;
			}
			else
			if ( cProcess == ']' )
			{
				FlushText();
				LookForLink();
				_index++;
				_textStart = _index;
				return true;
			}
			else
			if ( cProcess == '!' && _index + 1 < _end && _source[ _index + 1 ] == '[' )
			{
				FlushText();
				Node image = Delim( '!', _index, _index + 2, 1, false, true );
				// The image opener spans two characters but has Count 1. Its text is set to the
				// full "![" so it still renders literally if no link forms.
				image.Text = "![";
				Add( image );
				_index += 2;
				_textStart = _index;
				return true;
			}
			else
			if ( TryExtended() )
			{
				return true;
			}

			if ( _text.Length == 0 )
			{
				_textStart = _index;
			}
			_text.Append( cProcess );
			_index++;
			return true;
		}

		// Character state entered on a backslash. Keeps an escaped punctuation character literal and
		// reports a line ending so a hard break is recorded.
		private bool ProcessEscape( char cProcess )
		{

			// Revert to the default state.
			_state = ProcessText;
			if ( cProcess == '\n' )
			{
				BreakLine( true );
				_index++;
				return true;
			}

			if ( _text.Length == 0 )
			{
				// The text run starts at the backslash, so its range includes the escape.
				_textStart = _index - 1;
			}

			// Anything but ASCII punctuation keeps its backslash.
			if ( MarkDownChars.IsPunct( cProcess ) && cProcess < 128 )
			{
				_text.Append( cProcess );
			}
			else
			{
				_text.Append( '\\' );
				_text.Append( cProcess );
			}

			_index++;
			return true;
		}

		// A code span is a backtick run closed by an equal run. Line breaks inside become spaces, a single
		// space pair at both ends is removed and any all space content is preserved.
		private bool TryCode()
		{
			int start = _index;
			int run = Run( _index, '`' );
			int scan = start + run;
			while ( scan < _end )
			{
				if ( _source[ scan ] == '`' )
				{
					int close = Run( scan, '`' );
					if ( close == run )
					{
						FlushText();
						int from = start + run;
						int to = scan;
						// Line breaks inside a code span become spaces before the trim, so a span
						// over two lines reads as one.
						string body = _source.Substring( from, to - from ).Replace( '\n', ' ' );
						body = TrimCode( body );
						Add( Leaf( TagID.CodeSpan, body, start, scan + close ) );
						_index = scan + close;
						_textStart = _index;
						return true;
					}
					scan += close;
				}
				else
				{
					scan++;
				}
			}
			return false;
		}

		// Removes one space from either end of a code span body, except content made only of spaces.
		private static string TrimCode( string body )
		{
			if ( body.Length < 2 )
			{
				return body;
			}
			if ( body[ 0 ] != ' ' || body[ body.Length - 1 ] != ' ' )
			{
				return body;
			}
			// For example, " a " becomes "a", while "  " is returned unchanged because it is only
			// spaces.
			for ( int loop = 0; loop < body.Length; loop++ )
			{
				if ( body[ loop ] != ' ' )
				{
					return body.Substring( 1, body.Length - 2 );
				}
			}
			return body;
		}

		// Tries an angle bracket autolink first, then raw HTML.
		private bool TryAngle()
		{
			int end;
			if ( TryAutolink( out end, out string destination ) )
			{
				// The label is the text between the angle brackets. Start plus one skips "<", and
				// end minus two drops ">".
				string label = _source.Substring( _index + 1, end - _index - 2 );
				FlushText();
				Add( WithText( LinkNode( false, label, destination, string.Empty, _index, end ), label ) );
				_index = end;
				_textStart = _index;
				return true;
			}
			if ( TryHtml( out end, out string markup ) )
			{
				FlushText();
				Add( Leaf( TagID.HTMLOpen, markup, _index, end ) );
				_index = end;
				_textStart = _index;
				return true;
			}
			return false;
		}

		// Looks for an absolute URI or email autolink and rejects whitespace.
		private bool TryAutolink( out int end, out string destination )
		{
			end = _index;
			destination = string.Empty;
			int at = _index + 1;
			if ( at >= _end )
			{
				return false;
			}

			if ( MarkDownChars.IsAsciiLetter( _source[ at ] ) )
			{
				int schemeLength = 1;
				at++;
				while ( at < _end && schemeLength < 32 && IsScheme( _source[ at ] ) )
				{
					schemeLength++;
					at++;
				}
				if ( schemeLength >= 2 && at < _end && _source[ at ] == ':' )
				{
					at++;
					while ( at < _end && _source[ at ] != '>' && _source[ at ] != ' ' && _source[ at ] != '\n' && _source[ at ] != '<' )
					{
						at++;
					}
					// There must be at least one character after the colon. For example, "<ab:c>"
					// qualifies but "<ab:>" does not.
					if ( at < _end && _source[ at ] == '>' && at > _index + schemeLength + 2 )
					{
						destination = _source.Substring( _index + 1, at - _index - 1 );
						end = at + 1;
						return true;
					}
				}
			}

			if ( TryEmail( out end ) )
			{
				destination = "mailto:" + _source.Substring( _index + 1, end - _index - 2 );
				return true;
			}
			return false;
		}

		// Probes an email autolink segment up to its closing angle bracket.
		private bool TryEmail( out int end )
		{
			end = _index;
			int at = _index + 1;
			int atSign = -1;
			while ( at < _end && _source[ at ] != '>' && _source[ at ] != ' ' && _source[ at ] != '<' && _source[ at ] != '\n' )
			{
				if ( _source[ at ] == '@' )
				{
					if ( atSign >= 0 )
					{
						return false;
					}
					atSign = at;
				}
				at++;
			}
			// The at sign must not come first, so the local part is never empty.
			if ( atSign <= _index + 1 || at >= _end || _source[ at ] != '>' )
			{
				return false;
			}

			// The domain must contain a dot, not just user@host.
			bool dot = false;
			for ( int loop = atSign + 1; loop < at; loop++ )
			{
				if ( _source[ loop ] == '.' )
				{
					dot = true;
				}
			}
			if ( !dot )
			{
				return false;
			}
			end = at + 1;
			return true;
		}

		// Tests a URI scheme character.
		private static bool IsScheme( char c )
		{
			if ( MarkDownChars.IsAsciiLetter( c ) || MarkDownChars.IsDigit( c ) )
			{
				return true;
			}
			return c == '+' || c == '.' || c == '-';
		}

		// Tries raw HTML: a comment, CDATA, instruction, declaration or a complete open or close tag.
		private bool TryHtml( out int end, out string markup )
		{
			end = _index;
			markup = string.Empty;
			int at = _index + 1;
			if ( at >= _end )
			{
				return false;
			}

			if ( _source[ at ] == '!' )
			{
				if ( Starts( "<!--" ) )
				{
					return TakeUntil( "-->", out end, out markup );
				}
				if ( Starts( "<![CDATA[" ) )
				{
					return TakeUntil( "]]>", out end, out markup );
				}
				// A declaration such as "<!DOCTYPE" needs an uppercase ASCII letter after "<!".
				if ( at + 1 < _end && _source[ at + 1 ] >= 'A' && _source[ at + 1 ] <= 'Z' )
				{
					return TakeUntil( ">", out end, out markup );
				}
				return false;
			}

			if ( _source[ at ] == '?' )
			{
				return TakeUntil( "?>", out end, out markup );
			}

			if ( _source[ at ] == '/' )
			{
				at++;
			}
			if ( at >= _end || !MarkDownChars.IsAsciiLetter( _source[ at ] ) )
			{
				return false;
			}
			at++;
			while ( at < _end && ( MarkDownChars.IsAlnum( _source[ at ] ) || _source[ at ] == '-' ) )
			{
				at++;
			}

			if ( !SkipTagRest( ref at ) )
			{
				return false;
			}
			if ( at >= _end || _source[ at ] != '>' )
			{
				return false;
			}
			end = at + 1;
			markup = _source.Substring( _index, end - _index );
			return true;
		}

		// Skips the tag body up to the closing angle bracket, allowing quoted attribute values.
		private bool SkipTagRest( ref int index )
		{
			while ( index < _end )
			{
				char c = _source[ index ];
				if ( c == '>' )
				{
					return true;
				}
				if ( c == '\n' )
				{
					return false;
				}
				if ( c == '"' || c == '\'' )
				{
					index++;
					while ( index < _end && _source[ index ] != c && _source[ index ] != '\n' )
					{
						index++;
					}
					if ( index >= _end || _source[ index ] != c )
					{
						return false;
					}
					index++;
					continue;
				}
				index++;
			}
			return false;
		}

		// Tests whether the markup prefix starts at the current index.
		private bool Starts( string value )
		{
			if ( _index + value.Length > _end )
			{
				return false;
			}
			for ( int loop = 0; loop < value.Length; loop++ )
			{
				if ( _source[ _index + loop ] != value[ loop ] )
				{
					return false;
				}
			}
			return true;
		}

		// Takes the markup up to and including a closing sequence inside the current piece.
		private bool TakeUntil( string closer, out int end, out string markup )
		{
			end = _index;
			markup = string.Empty;
			// The closing sequence is searched for only inside the current piece, starting after
			// the "<".
			int found = _source.IndexOf( closer, _index + 1, _end - _index - 1, System.StringComparison.Ordinal );
			if ( found < 0 )
			{
				return false;
			}
			end = found + closer.Length;
			markup = _source.Substring( _index, end - _index );
			return true;
		}

		// Decodes one character or named reference so it renders as text.
		private bool TryEntity()
		{
			int semicolon = -1;
			// An entity is searched for within 31 characters after the ampersand. A space, another
			// ampersand or an angle bracket ends the search.
			for ( int index = _index + 1; index < _end && index < _index + 32; index++ )
			{
				if ( _source[ index ] == ';' )
				{
					semicolon = index;
					break;
				}
				if ( _source[ index ] == ' ' || _source[ index ] == '&' || _source[ index ] == '<' )
				{
					break;
				}
			}
			if ( semicolon < 0 )
			{
				return false;
			}

			string raw = _source.Substring( _index, semicolon - _index + 1 );
			string decoded;
			if ( IsNullEntity( raw ) )
			{
				decoded = "\uFFFD";
			}
			else
			{
				decoded = HTMLText.HtmlDecode( raw );
			}
			// If decoding leaves the text unchanged it was not a known reference, and the
			// ampersand stays literal.
			if ( decoded == raw )
			{
				return false;
			}

			if ( _text.Length == 0 )
			{
				_textStart = _index;
			}
			_text.Append( decoded );
			_index = semicolon + 1;
			return true;
		}

		// Tests a null character reference, which CommonMark maps to U+FFFD.
		private static bool IsNullEntity( string raw )
		{
			if ( raw.Length < 4 || raw[ 1 ] != '#' )
			{
				return false;
			}
			string number = raw.Substring( 2, raw.Length - 3 );
			if ( number.Length > 0 && ( number[ 0 ] == 'x' || number[ 0 ] == 'X' ) )
			{
				number = number.Substring( 1 );
			}
			// "&#0;", "&#00;" and "&#x0;" all count as a null reference. "&#;" does not, because
			// its number is empty.
			return number.Length > 0 && number.Trim( '0' ).Length == 0;
		}

		/*
		 * GFM extension autolinks: bare URLs and www addresses. Only the www., http://, https://,
		 * mailto: and xmpp: prefixes start one, and only after a breaking character.
		 */

		// Tries a GFM extension autolink at the current position.
		private bool TryExtended()
		{
			if ( !ExtendedStart( _index ) )
			{
				return false;
			}

			int index = _index;
			int end;
			string destination;
			if ( !ScanUrl( index, out end, out destination ) )
			{
				return false;
			}

			string label = _source.Substring( index, end - index );
			FlushText();
			Add( WithText( LinkNode( false, label, destination, string.Empty, index, end ), label ) );
			_index = end;
			_textStart = _index;
			return true;
		}

		// Tests a possible extension autolink start point.
		private bool ExtendedStart( int index )
		{
			if ( index >= _end )
			{
				return false;
			}

			char c = _source[ index ];
			if ( c != 'w' && c != 'h' && c != 'm' && c != 'x' )
			{
				return false;
			}

			if ( index > 0 ) {
				char before = index == 0 ? '\0' : _source[ index - 1 ];
				if ( index > 0 )
				{
					if ( MarkDownChars.IsAlnum( before ) || before == '_' || before == '/' )
					{
						return false;
					}
				}
			}

			return true;
		}

		// Reads an extension URL to its final usable character and builds the destination.
		private bool ScanUrl( int start, out int end, out string href )
		{
			end = start;
			href = string.Empty;

			string head = Slice( start, System.Math.Min( _end, start + 8 ) ).ToLowerInvariant();
			if ( head.StartsWith( "www.", System.StringComparison.Ordinal ) )
			{
				if ( start + 4 >= _end || !MarkDownChars.IsAlnum( _source[ start + 4 ] ) )
				{
					return false;
				}
				href = "http://";
			}
			else
			if ( !head.StartsWith( "http://", System.StringComparison.Ordinal ) &&
				!head.StartsWith( "https://", System.StringComparison.Ordinal ) &&
				!head.StartsWith( "mailto:", System.StringComparison.Ordinal ) &&
				!head.StartsWith( "xmpp:", System.StringComparison.Ordinal ) )
			{
				return false;
			}

			int at = start;
			int depth = 0;
			while ( at < _end )
			{
				char c = _source[ at ];
				if ( c == ' ' || c == '\n' || c == '<' || c == '>' )
				{
					break;
				}
				if ( c == '(' )
				{
					depth++;
				}
				else
				if ( c == ')' )
				{
					if ( depth == 0 )
					{
						break;
					}
					depth--;
				}
				at++;
			}

			// Trailing punctuation is not part of the URL.
			while ( at > start && IsTrail( _source[ at - 1 ] ) )
			{
				at--;
			}

			// A closing parenthesis is dropped when it has no match inside the URL.
			while ( at > start && _source[ at - 1 ] == ')' && !Balanced( start, at ) )
			{
				at--;
			}

			if ( at <= start )
			{
				return false;
			}
			if ( head.StartsWith( "www.", System.StringComparison.Ordinal ) &&
				_source.IndexOf( '.', start + 4, at - start - 4 ) < 0 )
			{
				return false;
			}

			href = href + _source.Substring( start, at - start );
			end = at;
			return end > start;
		}

		// Tests whether the inline parentheses inside a span balance to zero.
		private bool Balanced( int start, int end )
		{
			int depth = 0;
			for ( int index = start; index < end; index++ )
			{
				if ( _source[ index ] == '(' )
				{
					depth++;
				}
				else
				if ( _source[ index ] == ')' )
				{
					depth--;
					if ( depth < 0 )
					{
						return false;
					}
				}
			}
			return depth == 0;
		}

		// Tests a trailing punctuation character trimmed from an extension URL.
		private static bool IsTrail( char c )
		{
			return c == '?' || c == '!' || c == '.' || c == ',' || c == ':' || c == '*' || c == '_' || c == '~' || c == '\'' || c == '"';
		}

		// Tries a WikiLink: a non empty body between double brackets on one line. A body without a pipe
		// must hold a space, no inline markers and must not name a reference link.
		private bool TryWiki()
		{
			// "[[[" is rejected, so a triple bracket falls back to ordinary bracket handling.
			if ( _index + 2 >= _end || _source[ _index + 1 ] != '[' || _source[ _index + 2 ] == '[' )
			{
				return false;
			}
			int start = _index + 2;
			// The body must close with "]]" on the same line, before any newline or opening
			// bracket.
			for ( int index = start; index + 1 < _end && _source[ index ] != '\n' && _source[ index ] != '['; index++ )
			{
				if ( _source[ index ] == ']' && _source[ index + 1 ] == ']' )
				{
					string body = _source.Substring( start, index - start );
					if ( !IsWiki( body ) )
					{
						return false;
					}
					FlushText();

					// The optional name sits after a pipe, the target before it.
					string label;
					string attributes;
					int pipe = body.IndexOf( '|' );
					if ( pipe >= 0 )
					{
						label = body.Substring( 0, pipe );
						attributes = body.Substring( pipe + 1 );
					}
					else
					{
						label = body;
						attributes = string.Empty;
					}
					// The element range covers both double bracket pairs. The target is kept in
					// Text and the name after the pipe in Title.
					Node node = Leaf( TagID.WikiLink, label, _index, index + 2 );
					node.Title = attributes;
					Add( node );
					_index = index + 2;
					_textStart = _index;
					return true;
				}
			}
			return false;
		}

		// Tests whether a WikiLink body is usable rather than reference style or inline markup.
		private bool IsWiki( string body )
		{
			if ( body.Length == 0 )
			{
				return false;
			}
			if ( body.IndexOf( '|' ) >= 0 )
			{
				return true;
			}
			if ( body.IndexOf( ' ' ) < 0 )
			{
				return false;
			}
			for ( int loop = 0; loop < body.Length; loop++ )
			{
				char c = body[ loop ];
				if ( c == '*' || c == '_' || c == '`' || c == '~' || c == '\\' || c == '[' || c == ']' )
				{
					return false;
				}
			}
			string destination, title;
			// A body that names a defined reference link is left to be read as a reference link.
			if ( _links != null && _links.TryGet( body, out destination, out title ) )
			{
				return false;
			}
			return true;
		}

		// Records an emphasis run of a specific marker character as a delimiter node, working
		// out the GFM left and right flanking rules for it.
		private void TakeDelim( char marker )
		{
			FlushText();

			int run = Run( _index, marker );
			// A newline stands in for the edge of the piece when there is no character before or
			// after the run.
			char before = _index > 0 ? _source[ _index - 1 ] : '\n';
			char after = _index + run < _end ? _source[ _index + run ] : '\n';

			bool left = FlankLeft( before, after );
			bool right = FlankRight( before, after );
			bool canOpen;
			bool canClose;
			if ( marker == '_' )
			{
				// An underscore opens inside a word only when the run is also right flanking and
				// follows punctuation. This keeps snake_case words literal.
				canOpen = left && ( !right || MarkDownChars.IsPunct( before ) );
				canClose = right && ( !left || MarkDownChars.IsPunct( after ) );
			}
			else
			{
				canOpen = left;
				canClose = right;
			}

			Add( Delim( marker, _index, _index + run, run, canOpen, canClose ) );
			_index += run;
			_textStart = _index;
		}

		// Tests whether a delimiter run is left flanking per the GFM definition.
		private static bool FlankLeft( char before, char after )
		{
			if ( MarkDownChars.IsWhite( after ) )
			{
				return false;
			}
			if ( !MarkDownChars.IsPunct( after ) )
			{
				return true;
			}
			return MarkDownChars.IsWhite( before ) || MarkDownChars.IsPunct( before );
		}

		// Tests whether a delimiter run is right flanking per the GFM definition.
		private static bool FlankRight( char before, char after )
		{
			if ( MarkDownChars.IsWhite( before ) )
			{
				return false;
			}
			if ( !MarkDownChars.IsPunct( before ) )
			{
				return true;
			}
			return MarkDownChars.IsWhite( after ) || MarkDownChars.IsPunct( after );
		}

		// Counts a run of the same character starting at index.
		private int Run( int index, char marker )
		{
			int count = 0;
			while ( index + count < _end && _source[ index + count ] == marker )
			{
				count++;
			}
			return count;
		}

		// Resolves the nearest active opener for the closing bracket just consumed, either degrading to
		// text or forming an inline link or a reference link.
		private void LookForLink()
		{
			Node bracket = FindBracket();
			if ( bracket == null || !bracket.Active )
			{
				// A closing bracket with no open opener stays as literal text.
				Add( Leaf( TagID.Text, "]", _index, _index + 1 ) );
				return;
			}

			bool image = bracket.Delim == '!';
			int after;
			string destination;
			string title;
			string label;
			string raw = _source.Substring( bracket.End, _index - bracket.End );
			if ( !_allowLinks || !TryDestination( out after, out destination, out title, out label, raw ) )
			{
				// The opener is marked so it is never matched again. Its node keeps the "[" text,
				// so the bracket is rendered literally.
				bracket.Active = false;
				Add( Leaf( TagID.Text, "]", _index, _index + 1 ) );
				return;
			}

			// Emphasis inside the label is resolved before the boundaries move.
			ProcessEmphasis( bracket );

			Node link = LinkNode( image, raw, destination, title, bracket.Start, after );
			MoveChildren( bracket.Next, null, link );
			Unlink( bracket );
			Add( link );

			// Images may hold links and sit inside them, so only a link deactivates the earlier
			// link openers.
			if ( !image )
			{
				DeactivateBrackets();
			}
			// The caller in ProcessText adds one to the index after LookForLink returns, so
			// setting it one short makes scanning resume exactly at the first character after the
			// link.
			_index = after - 1;
		}

		// Reads an inline link destination and title or a reference link label starting at the position
		// after a closing bracket.
		private bool TryDestination( out int after, out string destination, out string title, out string label, string raw )
		{
			after = _index + 1;
			destination = string.Empty;
			title = string.Empty;
			label = raw;

			// Inline form: (destination title).
			int position = _index + 1;
			// The destination is read up to _limit, not _end. In a joined parse both are the
			// length of the joined text.
			if ( position < _limit && _source[ position ] == '(' )
			{
				if ( TryInlineDest( position + 1, out after, out destination, out title ) )
				{
					return true;
				}
			}

			// Reference form: [label] or a shortcut referring to the bracket text.
			if ( position + 1 < _limit && _source[ position ] == '[' )
			{
				// The search for the closing bracket runs over the whole source and is then cut at
				// _limit. The label may be at most 1000 characters from the opening bracket.
				int close = _source.IndexOf( ']', position + 1 );
				if ( close >= _limit )
				{
					close = -1;
				}
				if ( close >= 0 && close < position + 1000 )
				{
					string lookup = _source.Substring( position + 1, close - position - 1 );
					if ( lookup.Length == 0 )
					{
						// An empty label, as in "[text][]", is a collapsed reference that looks up
						// the bracket text itself.
						lookup = raw;
					}
					// When a second bracket pair is present, its label is the only one tried. The
					// shortcut form below is not reached.
					after = close + 1;
					return _links != null && _links.TryGet( lookup, out destination, out title );
				}
			}

			// Shortcut reference: the bracket text alone is used as the key into the link map.
			after = _index + 1;
			return _links != null && _links.TryGet( PlainLabel( raw ), out destination, out title );
		}

		// Reads everything after the opening parenthesis of an inline link, returning the index after the
		// closing parenthesis and the destination and optional quoted title.
		private bool TryInlineDest( int index, out int after, out string destination, out string title )
		{
			after = index;
			destination = string.Empty;
			title = string.Empty;

			index = SkipSpace( index );
			if ( index >= _limit )
			{
				return false;
			}

			if ( !MarkDownDestination.Read( _source, index, _limit, true, out index, out destination ) )
			{
				return false;
			}

			index = SkipSpace( index );
			// A title may be delimited by double quotes, single quotes or parentheses. An opening
			// parenthesis is closed by ")".
			if ( index < _limit && ( _source[ index ] == '"' || _source[ index ] == '\'' || _source[ index ] == '(' ) )
			{
				char quote = _source[ index ] == '(' ? ')' : _source[ index ];
				int start = index + 1;
				index++;
				while ( index < _limit && _source[ index ] != quote )
				{
					// A backslash skips the next character, so an escaped quote does not end the
					// title.
					if ( _source[ index ] == '\\' && index + 1 < _limit )
					{
						index += 2;
						continue;
					}
					if ( _source[ index ] == '\n' )
					{
						return false;
					}
					index++;
				}
				if ( index >= _limit || _source[ index ] != quote )
				{
					return false;
				}
				title = MarkDownDestination.Unescape( _source.Substring( start, index - start ) );
				index++;
				index = SkipSpace( index );
			}

			if ( index >= _limit || _source[ index ] != ')' )
			{
				return false;
			}
			after = index + 1;
			return true;
		}

		// Skips spaces and line breaks while reading an inline link destination and title.
		private int SkipSpace( int index )
		{
			while ( index < _limit && ( _source[ index ] == ' ' || _source[ index ] == '\n' ) )
			{
				index++;
			}
			return index;
		}

		// Returns the label as the reference lookup key.
		private static string PlainLabel( string raw )
		{
			return raw ?? string.Empty;
		}

		// Runs the emphasis pass across the delimiter nodes between bottom and the end of the list,
		// applying the CommonMark rule of three to each opener and closer pair.
		private void ProcessEmphasis( Node bottom )
		{
			// With no bottom node the pass covers the whole list. With a bottom node only the
			// nodes after it are covered.
			Node scan = bottom == null ? _head : bottom.Next;
			while ( scan != null )
			{
				if ( !scan.CanClose || ( scan.Delim != '*' && scan.Delim != '_' && scan.Delim != '~' ) || scan.Count == 0 )
				{
					scan = scan.Next;
					continue;
				}

				// Search back from the closer for a matching opener above the bottom boundary.
				Node opener = scan.Prev;
				bool matched = false;
				int use = 0;
				while ( opener != null && !object.ReferenceEquals( opener, bottom ) )
				{
					// The opener must use the same marker, still have characters left and pass the
					// rule of three.
					if ( opener.CanOpen && opener.Delim == scan.Delim && opener.Count > 0 && !Skipped( opener, scan ) )
					{
						if ( scan.Delim == '~' )
						{
							use = TildeUse( opener.Count, scan.Count );
						}
						else
						{
							// Two characters are taken only when both runs have at least two,
							// which gives Strong. Otherwise one character is taken, which gives
							// Emphasis.
							use = opener.Count >= 2 && scan.Count >= 2 ? 2 : 1;
						}
						if ( use > 0 )
						{
							matched = true;
							break;
						}
					}
					opener = opener.Prev;
				}

				if ( !matched )
				{
					scan = scan.Next;
					continue;
				}

				Node after = scan.Next;
				Wrap( opener, scan, use );
				// If the closer still has characters left it is scanned again, so "***a***" can
				// match Strong and then Emphasis against the same closer.
				if ( scan.Count == 0 )
				{
					// A closer that has been used up is removed by Wrap, so scanning goes on from
					// the node that followed it.
					scan = after;
				}
			}
		}

		// Chooses how many tildes a strike pair consumes, none for runs longer than two.
		private static int TildeUse( int open, int close )
		{
			// Tilde runs of three or more never pair, so "~~~a~~~" stays literal.
			if ( open > 2 || close > 2 || open < 1 || close < 1 )
			{
				return 0;
			}
			if ( open >= 2 && close >= 2 )
			{
				return 2;
			}
			return 1;
		}

		// Tests the CommonMark 'multiple of three' exclusion: a pair that is both open and close enclosing
		// such a run is not taken as a match.
		private static bool Skipped( Node opener, Node closer )
		{
			if ( closer.Delim == '~' )
			{
				return false;
			}
			if ( !closer.CanOpen && !opener.CanClose )
			{
				return false;
			}
			if ( ( opener.Count + closer.Count ) % 3 != 0 )
			{
				return false;
			}
			// A pair that could be either opener or closer is skipped when the lengths add up to a
			// multiple of three, unless both lengths are multiples of three. For example, counts 1
			// and 2 are skipped, but counts 3 and 3 match.
			return opener.Count % 3 == 0 && closer.Count % 3 == 0 ? false : closer.CanOpen || opener.CanClose;
		}

		// Wraps the nodes between opener and closer in a new span node, shrinking both delimiter runs.
		private void Wrap( Node opener, Node closer, int use )
		{

			// The span owns the delimiter characters consumed.
			TagID tag;
			if ( opener.Delim == '~' )
			{
				tag = TagID.Strike;
			}
			else
			{
				tag = use == 2 ? TagID.Strong : TagID.Emphasis;
			}
			int start = opener.End - use;
			int end = closer.Start + use;
			Node span = new Node();
			span.Tag = tag;
			span.Start = start;
			span.End = end;
			span.Count = use;
			Node node = opener.Next;
			while ( node != null && !object.ReferenceEquals( node, closer ) )
			{
				Node next = node.Next;
				Unlink( node );
				AppendChild( span, node );
				node = next;
			}

			opener.Count -= use;
			opener.End -= use;
			// The opener keeps its leftmost characters and the closer its rightmost ones. For
			// example, an opener "***" and a closer "**" with use 2 leave an opener "*" whose End
			// has moved back by 2, and the closer is removed.
			opener.Text = opener.Text.Substring( 0, opener.Count );
			closer.Count -= use;
			closer.Start += use;
			closer.Text = closer.Text.Substring( use );
			InsertAfter( opener, span );
			if ( opener.Count == 0 )
			{
				Unlink( opener );
			}
			if ( closer.Count == 0 )
			{
				Unlink( closer );
			}
		}

		// Unlinks a run of sibling nodes starting at from, up to but not including until,
		// appending each one as a child of parent.
		private void MoveChildren( Node from, Node until, Node parent )
		{
			while ( from != null && !object.ReferenceEquals( from, until ) )
			{
				Node next = from.Next;
				Unlink( from );
				AppendChild( parent, from );
				from = next;
			}
		}

		// Concatenates the plain text of a run of sibling nodes, used for image alt text.
		private string PlainBetween( Node from )
		{
			StringBuilder builder = new StringBuilder();
			while ( from != null )
			{
				AppendPlain( from, builder );
				from = from.Next;
			}
			return builder.ToString();
		}

		// Appends the plain text value of a sub tree so image alt text loses its markup.
		private static void AppendPlain( Node node, StringBuilder builder )
		{
			if ( node.Tag == TagID.Text || node.Tag == TagID.CodeSpan )
			{
				builder.Append( node.Text );
				return;
			}
			if ( node.Tag == TagID.SoftBreak || node.Tag == TagID.HardBreak )
			{
				builder.Append( ' ' );
				return;
			}
			if ( node.First != null )
			{
				for ( Node child = node.First; child != null; child = child.Next )
				{
					AppendPlain( child, builder );
				}
			}
		}

		/*
		 * The link stack. Brackets are pushed onto the node list like any other pending text, which keeps
		 * their order and means a closing bracket reads the nodes after the nearest unmatched opener with
		 * no second scan.
		 */

		// Walks the list from the tail backwards to the nearest unmatched link or image opener.
		private Node FindBracket()
		{
			for ( Node node = _tail; node != null; node = node.Prev )
			{
				if ( ( node.Delim == '[' || node.Delim == '!' ) && node.Active )
				{
					return node;
				}
			}
			return null;
		}

		// Deactivates every pending link opener once a link has formed, so links do not nest.
		private void DeactivateBrackets()
		{
			for ( Node node = _head; node != null; node = node.Next )
			{
				if ( node.Delim == '[' )
				{
					node.Active = false;
				}
			}
		}

		// Flushes the buffered text as a single text node, ending the current run.
		private void FlushText()
		{
			if ( _text.Length == 0 )
			{
				return;
			}
			Add( Leaf( TagID.Text, _text.ToString(), _textStart, _index ) );
			_text.Length = 0;
			_textStart = _index;
		}

		// Converts the node tree into output elements, appending plain text as it is reached.
		private void Walk( Node node, List< MarkDownElement > output, StringBuilder plain )
		{
			while ( node != null )
			{
				if ( node.Tag == TagID.Emphasis || node.Tag == TagID.Strong || node.Tag == TagID.Strike )
				{
					// The open element covers the opening marker characters, Start to Start +
					// Count, and the close element covers the closing ones, so the marker
					// positions stay in the source positions.
					output.Add( Open( node.Tag, At( node.Start ), At( node.Start + node.Count ) ) );
					Walk( node.First, output, plain );
					output.Add( Close( node.Tag, At( node.End - node.Count ), At( node.End ) ) );
				}
				else
				if ( node.Tag == TagID.Link )
				{
					MarkDownElementOpen link = new MarkDownElementOpen( StructureType.TagOpen, TagID.Link, At( node.Start ), At( node.End ) );
					link.SetParameter( "href", MarkDownUrl.Encode( node.Href ) );
					link.SetParameter( "title", node.Title ?? string.Empty );
					link.SetParameter( "label", node.Info ?? string.Empty );
					output.Add( link );
					Walk( node.First, output, plain );
					// The link close element has zero width at the link end. The whole link syntax
					// is carried by the open element's range.
					output.Add( Close( TagID.Link, At( node.End ), At( node.End ) ) );
				}
				else
				if ( node.Tag == TagID.Image )
				{
					MarkDownElementOpen image = new MarkDownElementOpen( StructureType.TagSingle, TagID.Image, At( node.Start ), At( node.End ) );
					image.SetParameter( "src", MarkDownUrl.Encode( node.Href ) );
					// The alt text is the plain text of the children, with markup removed and
					// breaks turned into spaces.
					image.SetParameter( "alt", PlainBetween( node.First ) );
					image.SetParameter( "text", node.Info ?? string.Empty );
					if ( !string.IsNullOrEmpty( node.Title ) )
					{
						image.SetParameter( "title", node.Title );
					}
					output.Add( image );
					if ( plain != null )
					{
						plain.Append( image.Parameter( "alt" ) );
					}
				}
				else
				if ( node.Tag == TagID.WikiLink )
				{
					MarkDownElementOpen wiki = new MarkDownElementOpen( StructureType.TagSingle, TagID.WikiLink, At( node.Start ), At( node.End ) );
					wiki.SetParameter( "target", node.Text ?? string.Empty );
					if ( !string.IsNullOrEmpty( node.Title ) )
					{
						wiki.SetParameter( "name", node.Title );
					}
					output.Add( wiki );
				}
				else
				if ( node.Tag == TagID.CodeSpan )
				{
					MarkDownElementOpen code = new MarkDownElementOpen( StructureType.TagSingle, TagID.CodeSpan, At( node.Start ), At( node.End ) );
					code.SetParameter( "text", node.Text ?? string.Empty );
					output.Add( code );
					if ( plain != null )
					{
						plain.Append( node.Text );
					}
				}
				else
				if ( node.Tag == TagID.HTMLOpen )
				{
					output.Add( new MarkDownElementHTMLOpen( StructureType.HTMLSingle, WelmeLio.Core.WEB.Markup.HTML.Constant.TagID.Unknown, node.Text ?? string.Empty, At( node.Start ), At( node.End ) ) );
				}
				else
				if ( node.Tag == TagID.SoftBreak || node.Tag == TagID.HardBreak )
				{
					output.Add( new MarkDownElementOpen( StructureType.TagSingle, node.Tag, At( node.Start ), At( node.End ) ) );
					if ( plain != null )
					{
						plain.Append( ' ' );
					}
				}
				else
				if ( node.Text != null && node.Text.Length > 0 )
				{
					output.Add( new MarkDownElementText( node.Text, At( node.Start ), At( node.End ) ) );
					if ( plain != null )
					{
						plain.Append( node.Text );
					}
				}
				else
				if ( node.First != null )
				{
					Walk( node.First, output, plain );
				}
				node = node.Next;
			}
		}

		// Merges adjacent text elements, which the scanner keeps separate only because unmatched delimiter
		// characters reverted on their own may leave two runs side by side.
		private static void Coalesce( List< MarkDownElement > output, int from )
		{
			if ( output == null )
			{
				return;
			}
			int index = from;
			while ( index + 1 < output.Count )
			{
				MarkDownElementText first = output[ index ] as MarkDownElementText;
				MarkDownElementText second = output[ index + 1 ] as MarkDownElementText;
				if ( first != null && second != null )
				{
					output[ index ] = new MarkDownElementText( first.Text + second.Text, first.Start, second.End );
					// Without moving the index, the merged element is compared with the next one,
					// so a whole chain of text elements collapses into one.
					output.RemoveAt( index + 1 );
					continue;
				}
				index++;
			}
		}

		// Maps a scanner position into a source position, passing it straight through when nothing has
		// been joined from separate lines.
		private int At( int index )
		{
			if ( _map == null )
			{
				return index;
			}
			if ( _map.Length == 0 )
			{
				return 0;
			}
			if ( index < 0 )
			{
				index = 0;
			}
			if ( index >= _map.Length )
			{
				// A position past the last mapped character maps to one past the last source
				// character, so an exclusive end at the close of joined text stays valid.
				return _map[ _map.Length - 1 ] + 1;
			}
			return _map[ index ];
		}

		// Slices a substring of the source text, clamped to its length.
		private string Slice( int start, int end )
		{
			if ( end > _source.Length )
			{
				end = _source.Length;
			}
			return start < 0 || end <= start ? string.Empty : _source.Substring( start, end - start );
		}

		/*
		 * Node list construction. Nodes are appended in document order and restructured in place as they
		 * are matched, so the list itself is the parse state for everything still pending.
		 */

		// Appends a node at the tail of the list.
		private void Add( Node node )
		{
			node.Prev = _tail;
			if ( _tail != null )
			{
				_tail.Next = node;
			}
			else
			{
				_head = node;
			}
			_tail = node;
		}

		// Removes a node from the list, patching its neighbours and either end.
		private void Unlink( Node node )
		{
			if ( node.Prev != null )
			{
				node.Prev.Next = node.Next;
			}
			else
			if ( object.ReferenceEquals( _head, node ) )
			{
				_head = node.Next;
			}
			if ( node.Next != null )
			{
				node.Next.Prev = node.Prev;
			}
			else
			if ( object.ReferenceEquals( _tail, node ) )
			{
				_tail = node.Prev;
			}
			node.Prev = null;
			node.Next = null;
		}

		// Inserts a node into the list directly after another node.
		private void InsertAfter( Node after, Node node )
		{
			node.Prev = after;
			node.Next = after.Next;
			if ( after.Next != null )
			{
				after.Next.Prev = node;
			}
			else
			{
				_tail = node;
			}
			after.Next = node;
		}

		// Appends a node as the last child of a link or span node.
		private static void AppendChild( Node parent, Node child )
		{
			child.Prev = parent.Last;
			child.Next = null;
			if ( parent.Last != null )
			{
				parent.Last.Next = child;
			}
			else
			{
				parent.First = child;
			}
			parent.Last = child;
		}

		// Creates a node carrying inline content: a text run or a piece of markup.
		private static Node Leaf( TagID tag, string text, int start, int end )
		{
			Node node = new Node();
			node.Tag = tag;
			node.Text = text ?? string.Empty;
			node.Start = start;
			node.End = end;
			return node;
		}

		// Creates a zero width break node, hard or soft.
		private static Node Break( TagID tag, int start, int end )
		{
			return Leaf( tag, string.Empty, start, end );
		}

		// Creates a pending delimiter node holding a run of emphasis, strike or bracket characters.
		private static Node Delim( char marker, int start, int end, int count, bool canOpen, bool canClose )
		{
			// A delimiter is a text node that holds its marker characters, so one left unmatched
			// renders as literal text.
			Node node = Leaf( TagID.Text, new string( marker, count ), start, end );
			node.Delim = marker;
			node.Count = count;
			node.CanOpen = canOpen;
			node.CanClose = canClose;
			node.Active = true;
			return node;
		}

		// Adds literal text as a child of a link node, spanning the whole link.
		private static Node WithText( Node node, string text )
		{
			// The label child takes the range of the whole link because autolinks have no separate
			// label range.
			AppendChild( node, Leaf( TagID.Text, text ?? string.Empty, node.Start, node.End ) );
			return node;
		}

		// Creates a link or image node carrying its label, destination and optional title.
		private static Node LinkNode( bool image, string label, string destination, string title, int start, int end )
		{
			Node node = new Node();
			node.Tag = image ? TagID.Image : TagID.Link;
			node.Info = label ?? string.Empty;
			node.Href = destination ?? string.Empty;
			node.Title = title ?? string.Empty;
			node.Start = start;
			node.End = end;
			return node;
		}

		// Creates an open element for emphasis, strong or strike.
		private static MarkDownElement Open( TagID tag, int start, int end )
		{
			return new MarkDownElementOpen( StructureType.TagOpen, tag, start, end );
		}

		// Creates the matching close element.
		private static MarkDownElement Close( TagID tag, int start, int end )
		{
			return new MarkDownElementClose( tag, start, end );
		}

	}

}
