/*
 * Parses Markdown text into a stream of elements for one or more processors, in two phases. Run
 * cuts the source into lines and feeds each one to IncorporateLine. IncorporateLine matches the
 * line against the open blocks through Continue, starts new blocks through TryStart and its
 * helpers, and appends text ranges to the deepest open block. Finalize closes blocks and moves
 * link reference definitions out of paragraphs into the shared link map. After the last line every
 * open block is closed, and EmitBlock walks the finished tree, handing leaf text to the inline
 * parser and numbering each element in Emit. The tree and the scanner fields are instance state,
 * so one parser instance handles one source at a time.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using WelmeLio.Core.Text.Format.MarkDown.Constant;
using WelmeLio.Core.Text.Format.MarkDown.Elements;
using WelmeLio.Core.Text.Format.MarkDown.Interface;
using WelmeLio.Core.Text.Format.MarkDown.Mapper;
using WelmeLio.Core.Text.Format.MarkDown.PipeLine;
using HTMLTagID = WelmeLio.Core.WEB.Markup.HTML.Constant.TagID;

namespace WelmeLio.Core.Text.Format.MarkDown.Parsing
{
	/// <summary>Block parser for CommonMark with the GFM table, task list and tag filter extensions.
	/// Lines are first gathered into a block tree; the tree is then streamed to the processors, with
	/// inline content handed to <see cref="MarkDownInlines"/>.</summary>
	/// <remarks>Element start/end values are offsets in the source. Open elements of container blocks
	/// cover the block marker (for example "> " or "- "), close elements the closing fence if any.</remarks>
	public class MarkDownParser : IMarkDownParser
	{
		/// <summary>
		/// Paragraph, Code, Html and Table gather lines (see AcceptsLines). Heading and Thematic
		/// end with the line that started them, and Document is only ever the root.
		/// </summary>
		private enum Kind { Document, Quote, List, Item, Paragraph, Heading, Code, Html, Thematic, Table }

		// A node of the block tree. Lines holds the source ranges of the text lines of leaf blocks.
		private sealed class Block
		{
			/// <summary>
			/// Not fixed: a setext underline turns a Paragraph block into a Heading in place.
			/// </summary>
			public Kind Kind;
			public Block Parent;
			public readonly List< Block > Children = new List< Block >();
			public readonly List< MarkDownPiece > Lines = new List< MarkDownPiece >();
			/// <summary>
			/// Cleared by Finalize; IncorporateLine only descends into a last child that is still
			/// open.
			/// </summary>
			public bool Open = true;
			/// <summary>
			/// Read by EndsWithBlankLine when IsTight decides whether a list is loose.
			/// </summary>
			public bool LastLineBlank;
			/// <summary>
			/// Start is where the block's marker or first text begins, and ContentStart is where
			/// the content after the marker begins.
			/// </summary>
			public int Start;
			public int ContentStart;
			public int End;
			/// <summary>
			/// Stays -1 unless there is a closing fence, a run of closing hashes or a setext
			/// underline; EmitBlock then ends the content at the last line instead.
			/// </summary>
			public int CloseStart = -1;
			// Headings, fenced code, html blocks.
			public int Level;
			public bool Fenced;
			public char FenceChar;
			public int FenceLength;
			/// <summary>
			/// Columns of indentation before the opening fence; up to that many spaces are stripped
			/// from each content line. A fence indented 2 with a line indented 3 keeps 1 space.
			/// </summary>
			public int FenceOffset;
			public string Info = string.Empty;
			/// <summary>
			/// Set from 1 to 7, the index of the opening pattern in _reHtmlOpen that matched.
			/// </summary>
			public int HtmlKind;
			// Lists and items.
			public bool Ordered;
			/// <summary>
			/// The bullet character for bullet lists, and '.' or ')' for ordered ones. TryListItem
			/// compares it to decide whether an item joins the open list.
			/// </summary>
			public char Marker;
			/// <summary>
			/// The number of the first item; it is set only when the list is created.
			/// </summary>
			public int Number;
			/// <summary>
			/// Offset is the indentation before the marker and Padding the marker width plus its
			/// spacing. For "  - a", Offset 2 and Padding 2 mean continuation lines need 4 columns.
			/// </summary>
			public int Offset;
			public int Padding;
			/// <summary>
			/// Null for a plain item, " " for "[ ]" and "x" for "[x]" or "[X]".
			/// </summary>
			public string Check;
			public bool Tight = true;
			/// <summary>
			/// One entry per head cell: "left", "right", "center" or empty.
			/// </summary>
			public string[] Aligns;

			public Block Last { get { return Children.Count == 0 ? null : Children[ Children.Count - 1 ]; } }
		}

		/// <summary>
		/// Matches 1 to 6 hashes followed by whitespace or the line end, so "#5" and "#######" are
		/// not headings.
		/// </summary>
		private static readonly Regex _reAtx = new Regex( @"^#{1,6}(?:[ \t]+|$)" );
		/// <summary>
		/// A backtick fence may not have a backtick later on the same line; a tilde fence has no
		/// such limit.
		/// </summary>
		private static readonly Regex _reFence = new Regex( @"^(?:`{3,}(?!.*`)|~{3,})" );
		/// <summary>
		/// Only whitespace may follow a closing fence. Continue also requires it to be at least as
		/// long as the opening fence.
		/// </summary>
		private static readonly Regex _reClosingFence = new Regex( @"^(?:`{3,}|~{3,})(?=[ \t]*$)" );
		private static readonly Regex _reSetext = new Regex( @"^(?:=+|-+)[ \t]*$" );
		/// <summary>
		/// Three or more of one character with spaces or tabs between them; callers trim trailing
		/// whitespace first.
		/// </summary>
		private static readonly Regex _reThematic = new Regex( @"^(?:(?:\*[ \t]*){3,}|(?:_[ \t]*){3,}|(?:-[ \t]*){3,})$" );
		private static readonly Regex _reBullet = new Regex( @"^[*+-]" );
		/// <summary>
		/// At most nine digits, so int.Parse yields at most 999,999,999 and cannot overflow.
		/// </summary>
		private static readonly Regex _reOrdered = new Regex( @"^(\d{1,9})([.)])" );
		/// <summary>
		/// The lookahead needs whitespace after the bracket, so "[x]" alone on a line is not a
		/// task.
		/// </summary>
		private static readonly Regex _reTask = new Regex( @"^\[([ xX])\](?=[ \t])" );
		/// <summary>
		/// Each cell holds dashes with optional colons at its edges; the pipes at the start and end
		/// are optional.
		/// </summary>
		private static readonly Regex _reDelimiterRow = new Regex( @"^\|?[ \t]*:?-+:?[ \t]*(?:\|[ \t]*:?-+:?[ \t]*)*\|?[ \t]*$" );
		/// <summary>
		/// Only the '&lt;' is consumed thanks to the lookahead. The name must be followed by
		/// whitespace, '/', '&gt;' or the end, so "&lt;scripts" is left alone.
		/// </summary>
		private static readonly Regex _reTagFilter = new Regex( @"<(?=/?(?:title|textarea|style|xmp|iframe|noembed|noframes|script|plaintext)(?:[\s/>]|$))", RegexOptions.IgnoreCase );

		/// <summary>
		/// Index 0 is null so that the kind number indexes the array directly. Order matters
		/// because HtmlStart takes the first match, so "&lt;pre&gt;" is kind 1 and not kind 7. Kind
		/// 7 is any complete opening or closing tag standing alone on its line.
		/// </summary>
		private static readonly Regex[] _reHtmlOpen =
		{
			null,
			new Regex( @"^<(?:script|pre|textarea|style)(?:\s|>|$)", RegexOptions.IgnoreCase ),
			new Regex( @"^<!--" ),
			new Regex( @"^<[?]" ),
			new Regex( @"^<![A-Za-z]" ),
			new Regex( @"^<!\[CDATA\[" ),
			new Regex( @"^<[/]?(?:address|article|aside|base|basefont|blockquote|body|caption|center|col|colgroup|dd|details|dialog|dir|div|dl|dt|fieldset|figcaption|figure|footer|form|frame|frameset|h[123456]|head|header|hr|html|iframe|legend|li|link|main|menu|menuitem|nav|noframes|ol|optgroup|option|p|param|search|section|summary|table|tbody|td|tfoot|th|thead|title|tr|track|ul)(?:\s|[/]?[>]|$)", RegexOptions.IgnoreCase ),
			new Regex( @"^(?:<[A-Za-z][A-Za-z0-9-]*(?:\s+[a-zA-Z_:][a-zA-Z0-9_.:-]*(?:\s*=\s*(?:[^""'=<>`\x00-\x20]+|'[^']*'|""[^""]*""))?)*\s*/?>|</[A-Za-z][A-Za-z0-9-]*\s*>)[ \t]*$" )
		};

		/// <summary>
		/// Closing patterns exist for kinds 1 to 5 only; Continue ends kinds 6 and 7 at a blank
		/// line.
		/// </summary>
		private static readonly Regex[] _reHtmlClose =
		{
			null,
			new Regex( @"</(?:script|pre|textarea|style)>", RegexOptions.IgnoreCase ),
			new Regex( @"-->" ),
			new Regex( @"\?>" ),
			new Regex( @">" ),
			new Regex( @"\]\]>" )
		};

		private readonly MarkDownInlines _inlines = new MarkDownInlines();
		private readonly MarkDownLinkMap _links = new MarkDownLinkMap();
		/// <summary>
		/// A reused buffer: the inline parser fills it and EmitInlines drains it.
		/// </summary>
		private readonly List< MarkDownElement > _pending = new List< MarkDownElement >();

		private string _source = string.Empty;
		/// <summary>
		/// Holds the current line start while scanning and the current block start while emitting;
		/// it is set to the source length only when emitting completes.
		/// </summary>
		private int _sourcePosition;
		private int _elementCount;
		/// <summary>
		/// Reset each run and pre-incremented in Emit, so the first element gets id 1.
		/// </summary>
		private ulong _nextId;
		private IMarkDownProcessor _processor;
		private Func< bool > _funcRunning;
		/// <summary>
		/// Latched: once the running callback returns false, Stopped no longer calls it.
		/// </summary>
		private bool _stopped;

		// Line scanner state: the line range, the scan position and its column, and the first
		// non-space character after it.
		private Block _document;
		/// <summary>
		/// The deepest open block, where AddChild attaches new blocks and AddLine appends lines.
		/// </summary>
		private Block _tip;
		/// <summary>
		/// The line range of the current line, without its line break.
		/// </summary>
		private int _lineStart;
		private int _lineEnd;
		private int _offset;
		private int _column;
		private int _nextNonspace;
		private int _nextNonspaceColumn;
		/// <summary>
		/// Columns between _column and the next non-space; 4 or more means indented code.
		/// </summary>
		private int _indent;
		private bool _blank;
		/// <summary>
		/// True once CloseUnmatched has run for this line, or when every open block matched it.
		/// </summary>
		private bool _allClosed;
		/// <summary>
		/// The deepest block that the current line continued; CloseUnmatched finalizes everything
		/// below it.
		/// </summary>
		private Block _lastMatched;

		#region IMarkDownParser

		public int SourcePosition { get { return _sourcePosition; } }

		public int ElementCount { get { return _elementCount; } }

		public void ProcessSource( string strSource, IMarkDownProcessor processor )
		{
			ProcessSource( strSource, processor, null );
		}

		/// <summary>
		/// A null source is parsed as empty text. With a null processor, elements are still
		/// numbered and counted but go nowhere.
		/// </summary>
		public void ProcessSource( string strSource, IMarkDownProcessor processor, Func< bool > funcRunning )
		{
			_source = strSource ?? string.Empty;
			_processor = processor;
			_funcRunning = funcRunning;
			Run();
		}

		public void ProcessSource( TextReader textReader, IMarkDownProcessor processor )
		{
			ProcessSource( textReader, processor, null );
		}

		public void ProcessSource( TextReader textReader, IMarkDownProcessor processor, Func< bool > funcRunning )
		{
			// The whole reader is read into memory first, because the block scanner indexes the
			// source string directly.
			ProcessSource( textReader == null ? string.Empty : textReader.ReadToEnd(), processor, funcRunning );
		}

		public void ProcessSource( string strSource, IEnumerable< IMarkDownProcessor > processors )
		{
			// ProcessorRelay lets one parse feed several processors.
			ProcessSource( strSource, new ProcessorRelay( processors ), null );
		}

		public void ProcessSource( string strSource, IEnumerable< IMarkDownProcessor > processors, Func< bool > funcRunning )
		{
			ProcessSource( strSource, new ProcessorRelay( processors ), funcRunning );
		}

		public void ProcessSource( TextReader textReader, IEnumerable< IMarkDownProcessor > processors )
		{
			ProcessSource( textReader, new ProcessorRelay( processors ), null );
		}

		public void ProcessSource( TextReader textReader, IEnumerable< IMarkDownProcessor > processors, Func< bool > funcRunning )
		{
			ProcessSource( textReader, new ProcessorRelay( processors ), funcRunning );
		}

		#endregion

		/// <summary>GFM tag filter: the opening bracket of title, textarea, style, xmp, iframe, noembed,
		/// noframes, script and plaintext tags is written as an entity so the tag shows as text.</summary>
		public static string FilterHtml( string markup )
		{
			if ( string.IsNullOrEmpty( markup ) )
			{
				return markup;
			}
			// "<script>" becomes "&lt;script>", and "</style>" becomes "&lt;/style>".
			return _reTagFilter.Replace( markup, "&lt;" );
		}

		/// <summary>
		/// OnBegin and OnEnd are called even when the run stops early, but the tree is emitted only
		/// if the run was not stopped.
		/// </summary>
		private void Run()
		{
			_sourcePosition = 0;
			_elementCount = 0;
			_nextId = 0;
			_stopped = false;
			_links.Clear();

			// The document block is never finalized until the end, so it always remains the root
			// of the open chain.
			_document = new Block { Kind = Kind.Document, Start = 0 };
			_tip = _document;

			if ( _processor != null )
			{
				_processor.OnBegin( this );
			}

			// A line ends at "\r", "\n" or "\r\n", so "a\r\nb" gives the lines "a" and "b". A
			// final line break starts no extra empty line.
			int position = 0;
			while ( position < _source.Length && !Stopped() )
			{
				_lineStart = position;
				_lineEnd = position;
				while ( _lineEnd < _source.Length && _source[ _lineEnd ] != '\n' && _source[ _lineEnd ] != '\r' )
				{
					_lineEnd++;
				}
				position = _lineEnd;
				if ( position < _source.Length && _source[ position ] == '\r' )
				{
					position++;
				}
				if ( position < _source.Length && _source[ position ] == '\n' )
				{
					position++;
				}
				_sourcePosition = _lineStart;
				IncorporateLine();
			}

			// Finalize moves _tip to the parent, and the document's parent is null, which ends the
			// loop.
			while ( _tip != null )
			{
				Finalize( _tip, _source.Length );
			}

			if ( !_stopped )
			{
				EmitBlock( _document );
				_sourcePosition = _source.Length;
			}

			if ( _processor != null )
			{
				_processor.OnEnd( this );
			}
		}

		private bool Stopped()
		{
			if ( !_stopped && _funcRunning != null && !_funcRunning() )
			{
				_stopped = true;
			}
			return _stopped;
		}

		#region Line scanning

		/// <summary>
		/// Positions at or past the line end read as '\n', so checks like "space, tab or end" treat
		/// the line end like a newline.
		/// </summary>
		private char Peek( int index )
		{
			return index < _lineEnd ? _source[ index ] : '\n';
		}

		/// <summary>
		/// Tabs advance to the next stop of 4. From column 2, a tab adds 4 - 2 % 4 = 2 and reaches
		/// column 4.
		/// </summary>
		private void FindNextNonspace()
		{
			int index = _offset;
			int column = _column;
			while ( index < _lineEnd && ( _source[ index ] == ' ' || _source[ index ] == '\t' ) )
			{
				column += _source[ index ] == '\t' ? 4 - ( column % 4 ) : 1;
				index++;
			}
			_nextNonspace = index;
			_nextNonspaceColumn = column;
			_indent = column - _column;
			_blank = index >= _lineEnd;
		}

		// Moves forward by columns; a tab only partly needed is consumed whole.
		private void Advance( int columns )
		{
			while ( columns > 0 && _offset < _lineEnd )
			{
				// From column 1, Advance(1) over a tab takes width 3, so _column becomes 4 and
				// columns goes to -2; the tab is consumed whole.
				int width = _source[ _offset ] == '\t' ? 4 - ( _column % 4 ) : 1;
				_column += width;
				columns -= width;
				_offset++;
			}
		}

		private void AdvanceNextNonspace()
		{
			_offset = _nextNonspace;
			_column = _nextNonspaceColumn;
		}

		private string Rest( int from )
		{
			return from < _lineEnd ? _source.Substring( from, _lineEnd - from ) : string.Empty;
		}

		/// <summary>
		/// Follows the open chain first, then tries to open new blocks, and finally places the
		/// line's text. The first step that consumes the whole line (a closing fence, or a lazy
		/// continuation) returns early.
		/// </summary>
		private void IncorporateLine()
		{
			_offset = _lineStart;
			_column = 0;
			Block container = _document;
			Block oldTip = _tip;
			bool allMatched = true;

			// Each open last child must be continued by the line; the walk stops at the first
			// block that is not.
			while ( container.Last != null && container.Last.Open )
			{
				container = container.Last;
				FindNextNonspace();
				int result = Continue( container );
				// A closing fence has consumed the line and already finalized the code block.
				if ( result == 2 )
				{
					return;
				}
				if ( result == 1 )
				{
					// The block that failed is left open for now; CloseUnmatched closes it only if
					// something new starts or the line ends up outside it.
					container = container.Parent;
					allMatched = false;
					break;
				}
			}

			_allClosed = container == oldTip;
			_lastMatched = container;

			// Code, html and table blocks take the rest of the line as text, so no new blocks may
			// start inside them.
			bool matchedLeaf = container.Kind != Kind.Paragraph && AcceptsLines( container.Kind );
			while ( !matchedLeaf )
			{
				FindNextNonspace();
				int result = TryStart( container );
				if ( result == 0 )
				{
					AdvanceNextNonspace();
					break;
				}
				// Each started block becomes the new container, so "> - a" opens a quote, then a
				// list and an item.
				container = _tip;
				if ( result == 2 )
				{
					matchedLeaf = true;
				}
			}

			// Starting a block runs CloseUnmatched, which sets _allClosed. So this applies only
			// when nothing new started and the deepest matched block was not the open paragraph.
			if ( !_allClosed && !_blank && _tip.Kind == Kind.Paragraph )
			{
				// Lazy continuation line.
				AddLine();
				return;
			}

			CloseUnmatched();
			if ( _blank && container.Last != null )
			{
				// The last child of the container is marked, which lets IsTight see a blank line
				// that closed an item's child.
				container.Last.LastLineBlank = true;
			}

			// Blank lines inside quotes or fenced code, and the blank first line of an item
			// started on this line, do not count as blank for looseness.
			bool lastLineBlank = _blank
				&& !( container.Kind == Kind.Quote
					|| ( container.Kind == Kind.Code && container.Fenced )
					|| ( container.Kind == Kind.Item && container.Children.Count == 0 && container.Start >= _lineStart ) );
			for ( Block up = container; up != null; up = up.Parent )
			{
				up.LastLineBlank = lastLineBlank;
			}

			// After CloseUnmatched, _tip is the container, so AddLine appends to it.
			if ( AcceptsLines( container.Kind ) )
			{
				AddLine();
				// A one-line comment like "<!-- x -->" opens and closes on the same line because
				// the closing pattern is tested on the line that was just added.
				if ( container.Kind == Kind.Html && container.HtmlKind >= 1 && container.HtmlKind <= 5
					&& _reHtmlClose[ container.HtmlKind ].IsMatch( Rest( _offset ) ) )
				{
					Finalize( container, _lineEnd );
				}
			}
			else
			if ( _offset < _lineEnd && !_blank )
			{
				// Leading spaces are skipped, so the paragraph starts at its first character.
				AdvanceNextNonspace();
				AddChild( Kind.Paragraph, _offset );
				AddLine();
			}
		}

		private static bool AcceptsLines( Kind kind )
		{
			// Heading lines are set up by TryStart itself, so headings are not listed here.
			return kind == Kind.Paragraph || kind == Kind.Code || kind == Kind.Html || kind == Kind.Table;
		}

		// 0 the block continues, 1 it does not, 2 the line was used up (closing fence).
		private int Continue( Block block )
		{
			switch ( block.Kind )
			{
				// Consumes the '>' and at most one following space or tab.
				case Kind.Quote:
					if ( _indent < 4 && Peek( _nextNonspace ) == '>' )
					{
						AdvanceNextNonspace();
						Advance( 1 );
						if ( Peek( _offset ) == ' ' || Peek( _offset ) == '\t' )
						{
							Advance( 1 );
						}
						return 0;
					}
					return 1;

				// A blank line ends an item that has no content yet, so an item may not begin with
				// two blank lines.
				case Kind.Item:
					if ( _blank )
					{
						if ( block.Children.Count == 0 )
						{
							return 1;
						}
						AdvanceNextNonspace();
						return 0;
					}
					// The content must be indented past the marker's width; Advance removes
					// exactly that many columns.
					if ( _indent >= block.Offset + block.Padding )
					{
						Advance( block.Offset + block.Padding );
						return 0;
					}
					return 1;

				case Kind.Code:
					if ( block.Fenced )
					{
						// The closing-fence regex runs only when the first non-space character is
						// the fence character, and only fences at least as long as the opener
						// qualify. For example, "````" closes "```", while "``" does not.
						Match close = _indent < 4 && Peek( _nextNonspace ) == block.FenceChar ? _reClosingFence.Match( Rest( _nextNonspace ) ) : null;
						if ( close != null && close.Success && close.Length >= block.FenceLength )
						{
							block.CloseStart = _nextNonspace;
							Finalize( block, _lineEnd );
							return 2;
						}
						// Strips at most FenceOffset spaces or tabs and stops at the first other
						// character.
						int skip = block.FenceOffset;
						while ( skip > 0 && ( Peek( _offset ) == ' ' || Peek( _offset ) == '\t' ) )
						{
							Advance( 1 );
							skip--;
						}
						return 0;
					}
					if ( _indent >= 4 )
					{
						Advance( 4 );
						return 0;
					}
					// Blank lines stay inside indented code; Finalize later drops those at the
					// end.
					if ( _blank )
					{
						AdvanceNextNonspace();
						return 0;
					}
					return 1;

				case Kind.Html:
					// Kinds 1 to 5 continue until their closing pattern is seen in
					// IncorporateLine.
					return _blank && ( block.HtmlKind == 6 || block.HtmlKind == 7 ) ? 1 : 0;

				case Kind.Paragraph:
					return _blank ? 1 : 0;

				// A table row is any line that is not blank and does not open a quote, ATX
				// heading, fence, thematic break or HTML block.
				case Kind.Table:
					return _blank || StartsBlock() ? 1 : 0;

				// Both are single-line blocks, so the next line always closes them.
				case Kind.Heading:
				case Kind.Thematic:
					return 1;
			}
			return 0;
		}

		// True when the line opens a block that ends a table.
		private bool StartsBlock()
		{
			// Indented lines cannot open these blocks, so they stay table rows.
			if ( _indent >= 4 )
			{
				return false;
			}
			string rest = Rest( _nextNonspace );
			char first = Peek( _nextNonspace );
			return first == '>' || _reAtx.IsMatch( rest ) || _reFence.IsMatch( rest ) || _reThematic.IsMatch( rest )
				|| ( first == '<' && HtmlStart( rest, false ) > 0 );
		}

		// 0 nothing started, 1 a container started, 2 a leaf started.
		private int TryStart( Block container )
		{
			// The order of checks sets the priority. A setext underline is tried before a thematic
			// break, so "---" under text makes a heading, and a delimiter row is tried before
			// both.
			bool indented = _indent >= 4;
			string rest = Rest( _nextNonspace );
			char first = Peek( _nextNonspace );

			if ( !indented && first == '>' )
			{
				int start = _nextNonspace;
				AdvanceNextNonspace();
				Advance( 1 );
				if ( Peek( _offset ) == ' ' || Peek( _offset ) == '\t' )
				{
					Advance( 1 );
				}
				// Open blocks that the line did not continue are closed before the new block is
				// attached.
				CloseUnmatched();
				AddChild( Kind.Quote, start ).ContentStart = _offset;
				return 1;
			}

			if ( !indented && first == '#' )
			{
				// Given "## Title ##", the match is "## ", Level is 2, and the closing "##" is
				// dropped.
				Match atx = _reAtx.Match( rest );
				if ( atx.Success )
				{
					int start = _nextNonspace;
					AdvanceNextNonspace();
					Advance( atx.Length );
					CloseUnmatched();
					Block heading = AddChild( Kind.Heading, start );
					heading.Level = atx.Value.Trim().Length;
					heading.ContentStart = _offset;
					// A closing run of '#' preceded by a space (or making up the whole content) is dropped.
					int end = _lineEnd;
					while ( end > _offset && ( _source[ end - 1 ] == ' ' || _source[ end - 1 ] == '\t' ) ) end--;
					int hashes = end;
					while ( hashes > _offset && _source[ hashes - 1 ] == '#' ) hashes--;
					// "# foo#" keeps its '#' because it follows a letter. In "### ###", the hashes
					// make up the whole content, so they are dropped and the heading is empty.
					if ( hashes < end && ( hashes == _offset || _source[ hashes - 1 ] == ' ' || _source[ hashes - 1 ] == '\t' ) )
					{
						heading.CloseStart = hashes;
						end = hashes;
						while ( end > _offset && ( _source[ end - 1 ] == ' ' || _source[ end - 1 ] == '\t' ) ) end--;
					}
					// Math.Max keeps the range from going negative when the content is empty.
					heading.Lines.Add( new MarkDownPiece { Start = _offset, End = Math.Max( _offset, end ) } );
					// Moving to the line end makes the later AddLine add nothing. The heading
					// stays open and is closed by the next line through Continue.
					_offset = _lineEnd;
					return 2;
				}
			}

			if ( !indented && ( first == '`' || first == '~' ) )
			{
				Match fence = _reFence.Match( rest );
				if ( fence.Success )
				{
					int start = _nextNonspace;
					// The relative indentation is kept so Continue can strip it from the content
					// lines.
					int fenceOffset = _indent;
					CloseUnmatched();
					Block code = AddChild( Kind.Code, start );
					code.Fenced = true;
					code.FenceChar = fence.Value[ 0 ];
					code.FenceLength = fence.Length;
					code.FenceOffset = fenceOffset;
					// The info string is whatever follows the fence, trimmed and with backslash
					// escapes resolved.
					code.Info = MarkDownDestination.Unescape( rest.Substring( fence.Length ).Trim() );
					code.ContentStart = _lineEnd;
					// IncorporateLine still adds an empty piece for the fence line; Finalize
					// removes it as the first line.
					_offset = _lineEnd;
					return 2;
				}
			}

			if ( !indented && first == '<' )
			{
				// Inside a paragraph, kind 7 is refused, so a lone tag there stays paragraph text.
				int kind = HtmlStart( rest, container.Kind == Kind.Paragraph );
				if ( kind > 0 )
				{
					CloseUnmatched();
					// The block starts at _offset rather than at the first non-space, so the
					// markup keeps its leading indentation.
					AddChild( Kind.Html, _offset ).HtmlKind = kind;
					return 2;
				}
			}

			// A table can only replace the last line of a paragraph; see TryTable.
			if ( !indented && container.Kind == Kind.Paragraph && TryTable( container, rest ) )
			{
				return 2;
			}

			if ( !indented && container.Kind == Kind.Paragraph && ( first == '=' || first == '-' ) && _reSetext.IsMatch( rest ) )
			{
				CloseUnmatched();
				// Reference definitions are removed first. If nothing else remains, the underline
				// is not a heading and falls through, so "---" becomes a thematic break.
				ReadReferences( container );
				if ( container.Lines.Count > 0 )
				{
					container.Kind = Kind.Heading;
					container.Level = first == '=' ? 1 : 2;
					container.CloseStart = _nextNonspace;
					_offset = _lineEnd;
					Finalize( container, _lineEnd );
					return 2;
				}
			}

			// The rule is finalized at once because nothing can follow it on the line.
			if ( !indented && ( first == '*' || first == '_' || first == '-' ) && _reThematic.IsMatch( rest.TrimEnd( ' ', '\t' ) ) )
			{
				int start = _nextNonspace;
				CloseUnmatched();
				Block rule = AddChild( Kind.Thematic, start );
				_offset = _lineEnd;
				Finalize( rule, _lineEnd );
				return 2;
			}

			// When the deepest matched container is a list, a marker indented 4 or more columns
			// can still start an item in it.
			if ( ( !indented || container.Kind == Kind.List ) && TryListItem( container, rest ) )
			{
				return 1;
			}

			// Indented code cannot interrupt a paragraph, so such a line becomes lazy text
			// instead.
			if ( indented && _tip.Kind != Kind.Paragraph && !_blank )
			{
				Advance( 4 );
				CloseUnmatched();
				AddChild( Kind.Code, _lineStart ).ContentStart = _offset;
				return 2;
			}

			return 0;
		}

		private static int HtmlStart( string rest, bool inParagraph )
		{
			// Kinds are tried from 1 to 7, and the first match wins.
			for ( int kind = 1; kind <= 7; kind++ )
			{
				if ( _reHtmlOpen[ kind ].IsMatch( rest ) && ( kind < 7 || !inParagraph ) )
				{
					return kind;
				}
			}
			return 0;
		}

		/// <summary>
		/// Reads one list marker and positions _offset at the item content. It opens a list only
		/// when the open one differs in type or marker, so "-" then "*" makes two lists.
		/// </summary>
		private bool TryListItem( Block container, string rest )
		{
			bool ordered;
			char marker;
			int number = 0;
			int width;
			Match match = _reBullet.Match( rest );
			if ( match.Success )
			{
				ordered = false;
				marker = match.Value[ 0 ];
				width = 1;
			}
			else
			{
				match = _reOrdered.Match( rest );
				// Inside a paragraph, only an ordered item numbered 1 may start a list, so "2. x"
				// in running text stays text.
				if ( !match.Success || ( container.Kind == Kind.Paragraph && match.Groups[ 1 ].Value != "1" ) )
				{
					return false;
				}
				ordered = true;
				marker = match.Groups[ 2 ].Value[ 0 ];
				number = int.Parse( match.Groups[ 1 ].Value );
				width = match.Length;
			}

			// The marker must be followed by a space, a tab or the line end.
			char after = Peek( _nextNonspace + width );
			// Peek returns '\n' at the line end, so an item with nothing after its marker passes
			// this check.
			if ( after != ' ' && after != '\t' && after != '\n' )
			{
				return false;
			}
			// An empty item cannot interrupt a paragraph.
			if ( container.Kind == Kind.Paragraph && Rest( _nextNonspace + width ).Trim().Length == 0 )
			{
				return false;
			}

			int start = _nextNonspace;
			// The item's Offset is the indentation before the marker, measured from the column
			// where the container matching stopped.
			int offset = _indent;
			AdvanceNextNonspace();
			Advance( width );
			int markerColumn = _column;
			int markerOffset = _offset;
			int spaces = 0;
			// Counts up to 5 columns of spacing after the marker. A tab may jump several columns
			// at once.
			while ( spaces < 5 && ( Peek( _offset ) == ' ' || Peek( _offset ) == '\t' ) )
			{
				Advance( 1 );
				spaces = _column - markerColumn;
			}
			bool blankItem = _offset >= _lineEnd;
			int padding;
			// "-     code" has 5 spaces, so padding is 2 and the remaining 4 spaces make the item
			// open with indented code. "1.  x" has 2 spaces, so padding is 2 + 2 = 4.
			if ( spaces >= 5 || spaces < 1 || blankItem )
			{
				// Indented code or an empty item: the content starts one column after the marker.
				padding = width + 1;
				_offset = markerOffset;
				_column = markerColumn;
				if ( Peek( _offset ) == ' ' || Peek( _offset ) == '\t' )
				{
					Advance( 1 );
				}
			}
			else
			{
				padding = width + spaces;
			}

			string check = null;
			// The task box must come right after the marker's spacing; the box and one space after
			// it are consumed, so ContentStart points past them.
			Match task = _reTask.Match( Rest( _offset ) );
			if ( task.Success )
			{
				check = task.Groups[ 1 ].Value == " " ? " " : "x";
				Advance( task.Length );
				if ( Peek( _offset ) == ' ' || Peek( _offset ) == '\t' )
				{
					Advance( 1 );
				}
			}

			CloseUnmatched();
			if ( _tip.Kind != Kind.List || _tip.Ordered != ordered || _tip.Marker != marker )
			{
				Block list = AddChild( Kind.List, start );
				list.Ordered = ordered;
				list.Marker = marker;
				list.Number = number;
			}
			Block item = AddChild( Kind.Item, start );
			item.Offset = offset;
			item.Padding = padding;
			item.Check = check;
			item.ContentStart = _offset;
			return true;
		}

		// A paragraph whose last line has as many cells as this delimiter row becomes a table head.
		private bool TryTable( Block paragraph, string rest )
		{
			// The delimiter row is compared with the paragraph's last line. For example, "a | b"
			// over "--- | :-:" has two cells on each line and becomes a table whose second column
			// is centred.
			string row = rest.TrimEnd( ' ', '\t' );
			if ( paragraph.Lines.Count == 0 || !_reDelimiterRow.IsMatch( row ) )
			{
				return false;
			}
			MarkDownPiece head = paragraph.Lines[ paragraph.Lines.Count - 1 ];
			string headText = _source.Substring( head.Start, head.End - head.Start );
			// At least one of the two lines must contain a pipe, so a dash line under plain text
			// is not a table.
			if ( row.IndexOf( '|' ) < 0 && headText.IndexOf( '|' ) < 0 )
			{
				return false;
			}
			List< MarkDownPiece > delimiters = SplitCells( _nextNonspace, _nextNonspace + row.Length );
			if ( SplitCells( head.Start, head.End ).Count != delimiters.Count )
			{
				return false;
			}

			CloseUnmatched();
			// The head line moves from the paragraph to the table. Any earlier paragraph lines
			// stay a paragraph ending where the head begins.
			paragraph.Lines.RemoveAt( paragraph.Lines.Count - 1 );
			Block parent = paragraph.Parent;
			if ( paragraph.Lines.Count > 0 )
			{
				Finalize( paragraph, head.Start );
			}
			else
			{
				// An emptied paragraph is detached by hand instead of finalized, so no empty
				// paragraph is emitted.
				parent.Children.Remove( paragraph );
				_tip = parent;
			}

			Block table = AddChild( Kind.Table, head.Start );
			table.Aligns = new string[ delimiters.Count ];
			for ( int index = 0; index < delimiters.Count; index++ )
			{
				string cell = _source.Substring( delimiters[ index ].Start, delimiters[ index ].End - delimiters[ index ].Start );
				bool left = cell.StartsWith( ":" );
				bool right = cell.EndsWith( ":" );
				// Colons choose the alignment: ":-:" gives center, ":--" left, "--:" right, and
				// "---" empty.
				table.Aligns[ index ] = left && right ? "center" : left ? "left" : right ? "right" : string.Empty;
			}
			table.Lines.Add( head );
			table.ContentStart = _nextNonspace;
			// The empty piece IncorporateLine then adds becomes row 1, which Finalize removes as
			// the delimiter row.
			_offset = _lineEnd;
			return true;
		}

		// The cell ranges of a table row, trimmed, with outer pipes dropped and "\|" kept in the cell.
		private List< MarkDownPiece > SplitCells( int start, int end )
		{
			// "| a | b\|c |" gives two cells, "a" and "b\|c". The outer pipes are dropped, and the
			// escaped pipe does not split.
			List< MarkDownPiece > cells = new List< MarkDownPiece >();
			while ( start < end && ( _source[ start ] == ' ' || _source[ start ] == '\t' ) ) start++;
			while ( end > start && ( _source[ end - 1 ] == ' ' || _source[ end - 1 ] == '\t' ) ) end--;
			if ( start < end && _source[ start ] == '|' ) start++;
			// A trailing pipe is kept when it is escaped, so it stays part of the last cell.
			if ( end > start && _source[ end - 1 ] == '|' && ( end - 2 < start || _source[ end - 2 ] != '\\' ) ) end--;

			int cellStart = start;
			for ( int index = start; index <= end; index++ )
			{
				// A pipe right at the start, left after the outer pipe was dropped, yields an
				// empty first cell, so "||a|" gives the cells "" and "a".
				if ( index == end || ( _source[ index ] == '|' && ( index == start || _source[ index - 1 ] != '\\' ) ) )
				{
					int from = cellStart;
					int to = index;
					while ( from < to && ( _source[ from ] == ' ' || _source[ from ] == '\t' ) ) from++;
					while ( to > from && ( _source[ to - 1 ] == ' ' || _source[ to - 1 ] == '\t' ) ) to--;
					cells.Add( new MarkDownPiece { Start = from, End = to } );
					cellStart = index + 1;
				}
			}
			return cells;
		}

		#endregion

		#region Block tree

		/// <summary>
		/// Finalizes open blocks until one can hold the new kind. A paragraph added while a list is
		/// the tip therefore closes the list, and in turn any item or leaf below it.
		/// </summary>
		private Block AddChild( Kind kind, int start )
		{
			while ( !CanContain( _tip.Kind, kind ) )
			{
				Finalize( _tip, _lineStart );
			}
			Block block = new Block { Kind = kind, Parent = _tip, Start = start, ContentStart = start, End = start };
			_tip.Children.Add( block );
			_tip = block;
			return block;
		}

		/// <summary>
		/// Leaves can contain nothing, and only lists may contain items.
		/// </summary>
		private static bool CanContain( Kind parent, Kind child )
		{
			switch ( parent )
			{
				case Kind.Document:
				case Kind.Quote:
				case Kind.Item:
					return child != Kind.Item;
				case Kind.List:
					return child == Kind.Item;
			}
			return false;
		}

		private void AddLine()
		{
			// The piece covers everything from the scan position, so a container's indentation is
			// not part of it.
			_tip.Lines.Add( new MarkDownPiece { Start = _offset, End = _lineEnd } );
		}

		/// <summary>
		/// Runs at most once per line; later calls do nothing until IncorporateLine sets _allClosed
		/// again.
		/// </summary>
		private void CloseUnmatched()
		{
			if ( !_allClosed )
			{
				while ( _tip != _lastMatched )
				{
					Block parent = _tip.Parent;
					Finalize( _tip, _lineStart );
					_tip = parent;
				}
				_allClosed = true;
			}
		}

		/// <summary>
		/// Closes one block and moves _tip to its parent. Callers that close a chain rely on this
		/// step.
		/// </summary>
		private void Finalize( Block block, int end )
		{
			Block parent = block.Parent;
			block.Open = false;
			// End is trimmed back over line breaks, and Math.Max keeps it at or after Start.
			block.End = Math.Max( block.Start, TrimLineEnd( end ) );

			switch ( block.Kind )
			{
				case Kind.Paragraph:
					// A paragraph made up only of reference definitions ends with no lines and is
					// removed from its parent.
					ReadReferences( block );
					if ( block.Lines.Count == 0 && parent != null )
					{
						parent.Children.Remove( block );
					}
					break;

				case Kind.Code:
					if ( block.Fenced )
					{
						// The opening fence line holds no content.
						if ( block.Lines.Count > 0 ) block.Lines.RemoveAt( 0 );
					}
					else
					{
						// Blank lines at the end of an indented code block are not part of it.
						while ( block.Lines.Count > 0 && IsBlank( block.Lines[ block.Lines.Count - 1 ] ) )
						{
							block.Lines.RemoveAt( block.Lines.Count - 1 );
						}
						if ( block.Lines.Count > 0 )
						{
							// End moves back to the last kept line, so the trailing blank lines
							// are outside the block's range.
							block.End = block.Lines[ block.Lines.Count - 1 ].End;
						}
					}
					break;

				case Kind.List:
					block.Tight = IsTight( block );
					break;

				case Kind.Table:
					// The delimiter row, read when the table started, is not a row.
					if ( block.Lines.Count > 1 ) block.Lines.RemoveAt( 1 );
					if ( block.Lines.Count > 0 )
					{
						block.End = Math.Max( block.Start, block.Lines[ block.Lines.Count - 1 ].End );
					}
					break;
			}

			_tip = parent;
		}

		// A line end offset passed in as the start of the next line is moved back over the line break.
		private int TrimLineEnd( int end )
		{
			// Closing "a\n\nb" at the blank line passes 2, which is _lineStart, and comes back as
			// 1, right after 'a'. Consecutive breaks are all skipped.
			if ( end > _source.Length ) end = _source.Length;
			if ( end > 0 && end <= _source.Length && ( end == _source.Length || end == _lineStart ) )
			{
				while ( end > 0 && ( _source[ end - 1 ] == '\n' || _source[ end - 1 ] == '\r' ) ) end--;
			}
			return end;
		}

		private bool IsBlank( MarkDownPiece piece )
		{
			// An empty piece counts as blank.
			for ( int index = piece.Start; index < piece.End; index++ )
			{
				if ( _source[ index ] != ' ' && _source[ index ] != '\t' ) return false;
			}
			return true;
		}

		/// <summary>
		/// Follows the last child down only through lists and items, so a blank line deep in nested
		/// lists still counts.
		/// </summary>
		private static bool EndsWithBlankLine( Block block )
		{
			while ( block != null )
			{
				if ( block.LastLineBlank ) return true;
				if ( block.Kind != Kind.List && block.Kind != Kind.Item ) return false;
				block = block.Last;
			}
			return false;
		}

		/// <summary>
		/// "- a\n\n- b" is loose because item a ends with a blank line. A blank line after the last
		/// child of the last item does not make the list loose.
		/// </summary>
		private static bool IsTight( Block list )
		{
			for ( int index = 0; index < list.Children.Count; index++ )
			{
				Block item = list.Children[ index ];
				bool lastItem = index == list.Children.Count - 1;
				if ( EndsWithBlankLine( item ) && !lastItem ) return false;
				for ( int sub = 0; sub < item.Children.Count; sub++ )
				{
					bool lastSub = sub == item.Children.Count - 1;
					if ( EndsWithBlankLine( item.Children[ sub ] ) && ( !lastItem || !lastSub ) ) return false;
				}
			}
			return true;
		}

		// Takes link reference definitions ([label]: destination "title") off the start of a paragraph.
		private void ReadReferences( Block paragraph )
		{
			// The lines are joined again after each definition, so several definitions in a row
			// are all taken.
			while ( paragraph.Lines.Count > 0 )
			{
				StringBuilder joined = new StringBuilder();
				List< int > lineEnds = new List< int >();
				foreach ( MarkDownPiece line in paragraph.Lines )
				{
					joined.Append( _source, line.Start, line.End - line.Start ).Append( '\n' );
					lineEnds.Add( joined.Length );
				}
				string text = joined.ToString();
				int used = ReadReference( text );
				if ( used <= 0 )
				{
					return;
				}
				// Lines whose end falls within the used characters are dropped. With "[a]:
				// /u\ntext\n", used is 8, the line ends are 8 and 13, and one line goes.
				int lines = 0;
				while ( lines < lineEnds.Count && lineEnds[ lines ] <= used ) lines++;
				paragraph.Lines.RemoveRange( 0, lines );
			}
		}

		// Returns the characters used by one definition at the start of text (ending on a line end), or 0.
		private int ReadReference( string text )
		{
			// Up to three leading spaces are allowed before '['.
			int index = 0;
			while ( index < text.Length && index < 3 && text[ index ] == ' ' ) index++;
			if ( index >= text.Length || text[ index ] != '[' ) return 0;

			// A backslash skips the next character, so "\]" and "\[" do not end or break the
			// label.
			int labelStart = ++index;
			while ( index < text.Length && text[ index ] != ']' )
			{
				if ( text[ index ] == '[' ) return 0;
				if ( text[ index ] == '\\' ) index++;
				index++;
			}
			// A label longer than 999 characters, or one that never closes, is not a definition.
			if ( index >= text.Length || index - labelStart > 999 ) return 0;
			string label = text.Substring( labelStart, index - labelStart );
			if ( label.Trim().Length == 0 ) return 0;
			index++;
			if ( index >= text.Length || text[ index ] != ':' ) return 0;
			// The destination may be on the next line, since one line break is allowed here.
			index = SkipSpace( text, index + 1, true );

			int after;
			string destination;
			// MarkDownDestination.Read parses the destination; an empty destination (after equals
			// index) is rejected.
			if ( !MarkDownDestination.Read( text, index, text.Length, false, out after, out destination ) || after == index ) return 0;
			int end = SkipSpace( text, after, false );
			// -1 means the destination line has more text, which is allowed only if a valid title
			// takes it up.
			int lineEnd = end < text.Length && text[ end ] == '\n' ? end + 1 : -1;

			string title = string.Empty;
			// A title must be separated from the destination by whitespace and may start on the
			// next line.
			int titleStart = SkipSpace( text, after, true );
			if ( titleStart > after && titleStart < text.Length && ( text[ titleStart ] == '"' || text[ titleStart ] == '\'' || text[ titleStart ] == '(' ) )
			{
				char close = text[ titleStart ] == '(' ? ')' : text[ titleStart ];
				int scan = titleStart + 1;
				// Stops at a blank line, which ends the title scan unclosed.
				while ( scan < text.Length && text[ scan ] != close )
				{
					if ( text[ scan ] == '\\' ) scan++;
					else if ( text[ scan ] == '\n' && scan + 1 < text.Length && text[ scan + 1 ] == '\n' ) break;
					scan++;
				}
				// A title with trailing text after it is dropped. The definition then stands on
				// the destination line alone if that line ended cleanly.
				if ( scan < text.Length && text[ scan ] == close )
				{
					int titleEnd = SkipSpace( text, scan + 1, false );
					if ( titleEnd < text.Length && text[ titleEnd ] == '\n' )
					{
						title = MarkDownDestination.Unescape( text.Substring( titleStart + 1, scan - titleStart - 1 ) );
						lineEnd = titleEnd + 1;
					}
				}
			}
			// Without a clean line end the text stays in the paragraph.
			if ( lineEnd < 0 ) return 0;

			_links.Add( label, destination, title );
			return lineEnd;
		}

		/// <summary>
		/// Skips spaces and tabs and, when oneNewLine is set, at most one '\n'.
		/// </summary>
		private static int SkipSpace( string text, int index, bool oneNewLine )
		{
			bool newLine = false;
			while ( index < text.Length )
			{
				char c = text[ index ];
				if ( c == '\n' && oneNewLine && !newLine ) newLine = true;
				else if ( c != ' ' && c != '\t' ) break;
				index++;
			}
			return index;
		}

		#endregion

		#region Output

		/// <summary>
		/// Each block checks the stop callback, so a stop mid-tree emits no further blocks.
		/// </summary>
		private void EmitBlock( Block block )
		{
			if ( Stopped() )
			{
				return;
			}
			_sourcePosition = block.Start;

			switch ( block.Kind )
			{
				case Kind.Document:
					EmitChildren( block, false );
					break;

				case Kind.Quote:
					// The open element spans the "> " marker, from Start to ContentStart.
					Emit( new MarkDownElementOpen( StructureType.TagOpen, TagID.BlockQuote, block.Start, block.ContentStart ) );
					EmitChildren( block, false );
					Emit( new MarkDownElementClose( TagID.BlockQuote, block.End, block.End ) );
					break;

				case Kind.List:
					// If any item has a check box, the list is mapped as a task list.
					bool task = block.Children.Exists( item => item.Check != null );
					TagID listTag = MarkDownTagMapper.List( block.Ordered, task );
					MarkDownElementOpen list = new MarkDownElementOpen( StructureType.TagOpen, listTag, block.Start, block.Start );
					// The Marker parameter holds the start number for ordered lists and the bullet
					// character otherwise.
					list.SetParameter( MarkDownParameter.Marker, block.Ordered ? block.Number.ToString() : block.Marker.ToString() );
					Emit( list );
					foreach ( Block item in block.Children )
					{
						EmitItem( item, block.Tight );
					}
					Emit( new MarkDownElementClose( listTag, block.End, block.End ) );
					break;

				case Kind.Paragraph:
					Emit( new MarkDownElementOpen( StructureType.TagOpen, TagID.Paragraph, block.Start, block.Start ) );
					EmitInlines( block.Lines );
					Emit( new MarkDownElementClose( TagID.Paragraph, block.End, block.End ) );
					break;

				case Kind.Heading:
					TagID heading = MarkDownTagMapper.Heading( block.Level );
					// An empty heading with no lines has its content collapse to ContentStart.
					int contentStart = block.Lines.Count > 0 ? block.Lines[ 0 ].Start : block.ContentStart;
					int contentEnd = block.Lines.Count > 0 ? block.Lines[ block.Lines.Count - 1 ].End : contentStart;
					Emit( new MarkDownElementOpen( StructureType.TagOpen, heading, block.Start, contentStart ) );
					EmitInlines( block.Lines );
					// The close element spans the closing hashes or the setext underline when
					// there is one.
					Emit( new MarkDownElementClose( heading, block.CloseStart >= 0 ? block.CloseStart : contentEnd, block.End ) );
					break;

				case Kind.Thematic:
					Emit( new MarkDownElementOpen( StructureType.TagSingle, TagID.ThematicBreak, block.Start, block.End ) );
					break;

				case Kind.Code:
					MarkDownElementOpen code = new MarkDownElementOpen( StructureType.TagOpen, TagID.CodeBlock, block.Start, block.ContentStart );
					if ( block.Info.Length > 0 )
					{
						code.SetParameter( MarkDownParameter.Info, block.Info );
					}
					Emit( code );
					foreach ( MarkDownPiece line in block.Lines )
					{
						// Code lines are passed on raw, one text element each, without inline
						// parsing.
						Emit( new MarkDownElementText( _source.Substring( line.Start, line.End - line.Start ), line.Start, line.End ) );
					}
					int codeEnd = block.Lines.Count > 0 ? block.Lines[ block.Lines.Count - 1 ].End : block.ContentStart;
					Emit( new MarkDownElementClose( TagID.CodeBlock, block.CloseStart >= 0 ? block.CloseStart : codeEnd, block.End ) );
					break;

				case Kind.Html:
					StringBuilder markup = new StringBuilder();
					foreach ( MarkDownPiece line in block.Lines )
					{
						// The lines are joined with '\n', whatever the line breaks in the source.
						if ( markup.Length > 0 ) markup.Append( '\n' );
						markup.Append( _source, line.Start, line.End - line.Start );
					}
					int htmlEnd = block.Lines.Count > 0 ? block.Lines[ block.Lines.Count - 1 ].End : block.Start;
					MarkDownElementHTMLOpen html = new MarkDownElementHTMLOpen( StructureType.HTMLSingle, HTMLTagID.Unknown, markup.ToString(), block.Start, htmlEnd );
					// The HTML block kind number goes along as a string.
					html.SetHtmlBlock( block.HtmlKind.ToString() );
					Emit( html );
					break;

				case Kind.Table:
					EmitTable( block );
					break;
			}
		}

		/// <summary>
		/// The tight flag applies only to direct children; nested blocks are emitted through
		/// EmitBlock, which always passes false.
		/// </summary>
		private void EmitChildren( Block block, bool tight )
		{
			foreach ( Block child in block.Children )
			{
				if ( tight && child.Kind == Kind.Paragraph )
				{
					// Paragraphs of a tight list item give their text without a paragraph.
					_sourcePosition = child.Start;
					EmitInlines( child.Lines );
				}
				else
				{
					EmitBlock( child );
				}
			}
		}

		private void EmitItem( Block item, bool tight )
		{
			if ( Stopped() )
			{
				return;
			}
			// The tag depends on whether the item has a check box.
			TagID tag = MarkDownTagMapper.Item( item.Check );
			MarkDownElementOpen open = new MarkDownElementOpen( StructureType.TagOpen, tag, item.Start, item.ContentStart );
			if ( item.Check != null )
			{
				open.SetParameter( MarkDownParameter.Check, item.Check );
			}
			Emit( open );
			EmitChildren( item, tight );
			Emit( new MarkDownElementClose( tag, item.End, item.End ) );
		}

		private void EmitTable( Block table )
		{
			Emit( new MarkDownElementOpen( StructureType.TagOpen, TagID.Table, table.Start, table.Start ) );
			// Row 0 is the head; the delimiter row was removed in Finalize.
			for ( int row = 0; row < table.Lines.Count; row++ )
			{
				MarkDownPiece line = table.Lines[ row ];
				TagID rowTag = row == 0 ? TagID.TableHeadRow : TagID.TableRow;
				Emit( new MarkDownElementOpen( StructureType.TagOpen, rowTag, line.Start, line.Start ) );
				List< MarkDownPiece > cells = SplitCells( line.Start, line.End );
				// A row with fewer cells gets empty cells at the line end, and extra cells are
				// left out.
				for ( int column = 0; column < table.Aligns.Length; column++ )
				{
					// Rows are cut or padded to the head's cell count.
					MarkDownPiece cell = column < cells.Count ? cells[ column ] : new MarkDownPiece { Start = line.End, End = line.End };
					MarkDownElementOpen open = new MarkDownElementOpen( StructureType.TagOpen, TagID.TableCell, cell.Start, cell.Start );
					if ( table.Aligns[ column ].Length > 0 )
					{
						open.SetParameter( MarkDownParameter.Align, table.Aligns[ column ] );
					}
					Emit( open );
					// Empty cells are not passed to the inline parser.
					if ( cell.End > cell.Start )
					{
						EmitInlines( new List< MarkDownPiece > { cell } );
					}
					Emit( new MarkDownElementClose( TagID.TableCell, cell.End, cell.End ) );
				}
				Emit( new MarkDownElementClose( rowTag, line.End, line.End ) );
			}
			Emit( new MarkDownElementClose( TagID.Table, table.End, table.End ) );
		}

		/// <summary>
		/// Converts the line ranges into inline elements. The ranges are adjusted on a copy, so the
		/// block's own lines stay unchanged.
		/// </summary>
		private void EmitInlines( List< MarkDownPiece > lines )
		{
			if ( lines.Count == 0 )
			{
				return;
			}
			// Leading spaces of every line and trailing spaces of the last are not content.
			List< MarkDownPiece > pieces = new List< MarkDownPiece >( lines.Count );
			for ( int index = 0; index < lines.Count; index++ )
			{
				MarkDownPiece piece = lines[ index ];
				while ( piece.Start < piece.End && ( _source[ piece.Start ] == ' ' || _source[ piece.Start ] == '\t' ) ) piece.Start++;
				if ( index == lines.Count - 1 )
				{
					while ( piece.End > piece.Start && ( _source[ piece.End - 1 ] == ' ' || _source[ piece.End - 1 ] == '\t' ) ) piece.End--;
				}
				pieces.Add( piece );
			}

			// The inline parser writes into the shared buffer, and each element is then numbered
			// and forwarded in order.
			_pending.Clear();
			_inlines.Parse( _source, pieces, _links, true, _pending, null );
			foreach ( MarkDownElement element in _pending )
			{
				Emit( element );
			}
			_pending.Clear();
		}

		/// <summary>
		/// Every element, block or inline, passes through here, so the ids and ElementCount cover
		/// all of them.
		/// </summary>
		private void Emit( MarkDownElement element )
		{
			element.GiveId( ++_nextId );
			_elementCount++;
			if ( _processor != null )
			{
				_processor.OnElement( this, element );
			}
		}

		#endregion
	}
}
