/*
 * Rewrites a stream of HTML parser callbacks into a flat list of Markdown tokens. Open handles
 * each start tag and pushes a frame for elements whose later close must emit a Markdown close
 * token, and Close and CloseMatching pop that stack. Elements with no direct Markdown form switch
 * the processor into capture mode. Every event is then buffered in _events until the subtree
 * balances, and FinishCapture tries the pre, code or table rewrites, otherwise emitting the buffer
 * as one verbatim HTML token. Table cells and verbatim fragments are replayed through a nested
 * processor, formatter or compiler, and OnBegin resets all state and stores the parser those
 * replays receive.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

using WelmeLio.Core.Text.Format.MarkDown.Elements;
using WelmeLio.Core.Text.Format.MarkDown.Mapper;
using WelmeLio.Core.WEB.Markup.HTML.Common;
using WelmeLio.Core.WEB.Markup.HTML.Elements;
using WelmeLio.Core.WEB.Markup.HTML.Formatting;
using WelmeLio.Core.WEB.Markup.HTML.Interface;
using WelmeLio.Core.WEB.Markup.ML.Elements;
using WelmeLio.Core.Text.Format.Shared.Mapper;

using TagID = WelmeLio.Core.WEB.Markup.HTML.Constant.TagID;
using MarkDownTagID = WelmeLio.Core.Text.Format.MarkDown.Constant.TagID;
using MarkDownStructureType = WelmeLio.Core.Text.Format.MarkDown.Constant.StructureType;
using HTMLText = WelmeLio.Core.Text.Serialisation.Markup.HTML.Common.HTMLText;

namespace WelmeLio.Core.Text.Format.Shared
{
	// Stack-based HTML to Markdown token rewriter
	// Subtrees whose meaning Markdown cannot hold stay verbatim HTML tokens
	//   Accepts IHTMLParser input, yields Markdown tokens

	public class HtmlMarkDownProcessor : IHTMLProcessor
	{
		/// <summary>
		/// Parser stored by OnBegin and passed on to every processor that Replay feeds; null after
		/// Reset until OnBegin assigns it.
		/// </summary>
		private IHTMLParser _htmlParser;                      // Parser in progress
		/// <summary>
		/// Output tokens in emit order; Emit numbers each from its position, and FinishLink and
		/// TryReadTaskBox cut tokens back off the tail of this list.
		/// </summary>
		private List<MarkDownElement> _tokens;                // Output tokens
		/// <summary>
		/// Stack of open frames with the innermost last; each frame remembers what its close must
		/// emit.
		/// </summary>
		private List<Frame> _frames;                          // Open structural frames
		/// <summary>
		/// While this is not None, every callback is routed into _events instead of being
		/// rewritten.
		/// </summary>
		private CaptureKind _capture;                         // Active capture mode
		/// <summary>
		/// Count of unclosed non-leaf opens in the captured subtree, the capture root included;
		/// reaching zero ends the capture. For &lt;pre&gt;&lt;b&gt;x&lt;/b&gt;&lt;/pre&gt; it goes
		/// 1, 2, 1, 0.
		/// </summary>
		private int _captureDepth;                            // Depth inside captured subtree
		/// <summary>
		/// Events of the current capture with the root open first; FinishCapture copies and then
		/// clears it.
		/// </summary>
		private List<HTMLElement> _events;                    // Collected capture events

		public HtmlMarkDownProcessor()
		{
			_tokens = new List<MarkDownElement>();
			_frames = new List<Frame>();
			_capture = CaptureKind.None;
			_events = new List<HTMLElement>();
		}
		/// <summary>Markdown tokens held until they are compiled or queried</summary>
		public IEnumerable<MarkDownElement> Tokens { get { return _tokens; } }

		/// <summary>
		/// Reset runs here, so one instance can be reused for several documents; the tokens of the
		/// previous run are cleared.
		/// </summary>
		public void OnBegin( IHTMLParser htmlParser )
		{
			Reset();
			_htmlParser = htmlParser;
		}

		/// <summary>
		/// An unfinished capture is flushed before frames are closed, so its verbatim HTML lands
		/// before the close tokens of the frames that held it. Remaining frames are then closed
		/// innermost first, each giving its close token or its link.
		/// </summary>
		public void OnEnd( IHTMLParser htmlParser )
		{
			if( _capture != CaptureKind.None )
				FinishCapture();               // Parser ended with a subtree still open

			while( _frames.Count > 0 )
				CloseTop();                    // Close whatever the markup left open
		}

		public void OnOpenTag( IHTMLParser htmlParser, HTMLElementOpen elementOpen, bool bSingle )
		{
			if( elementOpen == null )
				return;                        // Nothing to record

			if( _capture != CaptureKind.None )
				CaptureOpen( elementOpen );
			else
				Open( elementOpen );
		}

		public void OnTextBlock( IHTMLParser htmlParser, HTMLElementText elementText )
		{
			if( elementText == null )
				return;

			if( _capture != CaptureKind.None )
				_events.Add( elementText );
			else
				WriteText( elementText );
		}

		public void OnCloseTag( IHTMLParser htmlParser, HTMLElementClose elementClose )
		{
			if( elementClose == null )
				return;

			if( _capture != CaptureKind.None )
				CaptureClose( elementClose );
			else
				Close( elementClose );
		}

		/// <summary>
		/// Directives and comments have no Markdown form, so outside a capture each becomes its own
		/// verbatim HTML token.
		/// </summary>
		public void OnDirective( IHTMLParser htmlParser, HTMLElementText elementText )
		{
			if( elementText == null )
				return;

			if( _capture != CaptureKind.None )
				_events.Add( elementText );
			else
				EmitHtml( elementText );
		}

		public void OnComment( IHTMLParser htmlParser, HTMLElementText elementText )
		{
			if( elementText == null )
				return;

			if( _capture != CaptureKind.None )
				_events.Add( elementText );
			else
				EmitHtml( elementText );
		}

		/// <summary>
		/// Tests run in a fixed order: transparent tags, headings, lists, the named tags in the
		/// switch, strong, emphasis, strike, a task checkbox, and finally capture as HTML. The
		/// first test that matches decides how the element is handled.
		/// </summary>
		private void Open( HTMLElementOpen element )
		{
			TagID tag = element.NameID;

			// Containers with no Markdown role keep their children outside
			if( HtmlMarkDownMap.IsTransparent( tag ) )
			{
				// A leaf transparent element gets no frame because no close will arrive to pop it.
				if( IsLeaf( element ) == false )
					_frames.Add( new Frame( FrameKind.Transparent, MarkDownTagID.None, tag.ToString() ) );

				return;
			}

			// An empty level means the tag is not a heading; the list name below uses the same
			// empty-string test.
			string level = HtmlMarkDownMap.HeadingLevel( tag );

			if( level.Length > 0 )
			{
				OpenPlain( element, FrameKind.Heading, HeadingTag( level ) );
				return;
			}

			string listName = HtmlMarkDownMap.ListName( tag );

			if( listName.Length > 0 )
			{
				OpenPlain( element, FrameKind.List, ListTag( listName ) );
				return;
			}

			switch( tag )
			{
				case TagID.p:
					OpenPlain( element, FrameKind.Paragraph, MarkDownTagID.Paragraph );
					return;

				case TagID.blockquote:
					OpenPlain( element, FrameKind.Quote, MarkDownTagID.BlockQuote );
					return;

				case TagID.li:
					OpenPlain( element, FrameKind.Item, MarkDownTagID.ListItem );
					return;

				// A pre or code with any attribute cannot be rebuilt as Markdown code, so it is
				// captured as plain HTML from the start.
				case TagID.pre:
					BeginCapture( HasAttributes( element ) ? CaptureKind.Html : CaptureKind.Pre, element );
					return;

				case TagID.code:
					BeginCapture( HasAttributes( element ) ? CaptureKind.Html : CaptureKind.Code, element );
					return;

				// Tables are captured whatever their attributes; TryEmitTable decides later
				// whether they fit the Markdown table form.
				case TagID.table:
					BeginCapture( CaptureKind.Table, element );
					return;

				case TagID.a:
					OpenLink( element );
					return;

				case TagID.img:
					OpenImage( element );
					return;

				// A bare br becomes a hard break and a bare hr a thematic break; any attribute
				// keeps the element as HTML.
				case TagID.br:
					if( HasAttributes( element ) )
						BeginCapture( CaptureKind.Html, element );
					else
						Emit( Single( MarkDownTagID.HardBreak ) );
					return;

				case TagID.hr:
					if( HasAttributes( element ) )
						BeginCapture( CaptureKind.Html, element );
					else
						Emit( Single( MarkDownTagID.ThematicBreak ) );
					return;
			}

			if( HtmlMarkDownMap.IsStrong( tag ) )
			{
				OpenPlain( element, FrameKind.Strong, MarkDownTagID.Strong );
				return;
			}

			if( HtmlMarkDownMap.IsEmphasis( tag ) )
			{
				OpenPlain( element, FrameKind.Emphasis, MarkDownTagID.Emphasis );
				return;
			}

			if( HtmlMarkDownMap.IsStrike( tag ) )
			{
				OpenPlain( element, FrameKind.Strike, MarkDownTagID.Strike );
				return;
			}

			// Reached only by tags that no earlier branch claimed; a checkbox that attaches to a
			// list item produces no token of its own.
			if( TryReadTaskBox( element ) )
				return;

			// Anything else is a verbatim HTML subtree
			BeginCapture( CaptureKind.Html, element );
		}

		/// <summary>
		/// Mirrors Open, but only for elements that push a frame; closes of captured or leaf kinds
		/// such as img or br fall through every test and do nothing.
		/// </summary>
		private void Close( HTMLElementClose element )
		{
			TagID tag = element.NameID;

			// Transparent, Heading and List are matched by name; all others by kind
			string level = HtmlMarkDownMap.HeadingLevel( tag );
			// Both lookups run before the transparent test; their empty results mark a tag as
			// neither heading nor list.
			string listName = HtmlMarkDownMap.ListName( tag );

			if( HtmlMarkDownMap.IsTransparent( tag ) )
			{
				CloseMatching( FrameKind.Transparent, tag.ToString() );
				return;
			}

			if( level.Length > 0 )
			{
				CloseMatching( FrameKind.Heading, level );
				return;
			}

			if( listName.Length > 0 )
			{
				CloseMatching( FrameKind.List, listName );
				return;
			}

			switch( tag )
			{
				case TagID.p:
					CloseMatching( FrameKind.Paragraph, null );
					return;

				case TagID.blockquote:
					CloseMatching( FrameKind.Quote, null );
					return;

				case TagID.li:
					CloseMatching( FrameKind.Item, null );
					return;

				case TagID.a:
					CloseMatching( FrameKind.Link, null );
					return;
			}

			if( HtmlMarkDownMap.IsStrong( tag ) )
			{
				CloseMatching( FrameKind.Strong, null );
				return;
			}

			if( HtmlMarkDownMap.IsEmphasis( tag ) )
			{
				CloseMatching( FrameKind.Emphasis, null );
				return;
			}

			if( HtmlMarkDownMap.IsStrike( tag ) )
				CloseMatching( FrameKind.Strike, null );
		}
		// Read a checkbox input as the task checkbox of the item just opened
		private bool TryReadTaskBox( HTMLElementOpen element )
		{
			// The checkbox must directly follow a list item open, with only whitespace text
			// between. For tokens [ListItem open, text " "] and <input type="checkbox" checked>,
			// index steps from 1 to 0, the item gets check "x", and the whitespace token is
			// removed; without checked, the state is a single space.
			if( element.NameID != TagID.input )
				return false;

			if( element.ParsedParameters.ValueEquals( "type", "checkbox" ) == false )
				return false;

			int index = _tokens.Count - 1;

			// Step back over whitespace between the item and the checkbox
			while( index >= 0 )
			{
				MarkDownElementText text = _tokens[ index ] as MarkDownElementText;

				if( text != null && string.IsNullOrWhiteSpace( text.Text ) )
					index--;
				else
					break;
			}

			if( index < 0 )
				return false;

			MarkDownElementOpen item = _tokens[ index ] as MarkDownElementOpen;

			// Any other token before the checkbox, or no token at all, sends the input on to HTML
			// capture in Open.
			if( item == null || MarkDownTagMapper.IsItem( item.Tag ) == false )
				return false;

			// A second checkbox in the same item is captured as HTML instead of overwriting the
			// first state.
			if( item.Parameter( "check" ).Length > 0 )
				return false;                  // Already holds a check state

			string check = element.ParsedParameters.Contains( "checked" ) ? "x" : " ";
			item.SetParameter( "check", check );

			// Removes the skipped whitespace so the item's text follows straight after the check
			// state.
			if( index < _tokens.Count - 1 )
				_tokens.RemoveRange( index + 1, _tokens.Count - (index + 1) );

			return true;
		}

		/// <summary>
		/// A link becomes Markdown only when its attributes are limited to href and title and href
		/// is present; any other attribute or a missing href keeps the whole anchor as HTML.
		/// </summary>
		private void OpenLink( HTMLElementOpen element )
		{
			if( Allows( element, "href", "title" ) == false || element.ParsedParameters.Contains( "href" ) == false )
			{
				BeginCapture( CaptureKind.Html, element );
				return;
			}

			string target = Attribute( element, "href" );
			string title = Attribute( element, "title" );

			// A leaf anchor has no content to collect, so it becomes a link token with an empty
			// label at once.
			if( IsLeaf( element ) )
			{
				Emit( Link( target, title, string.Empty ) );
				return;
			}

			// The title rides in Content and the target in Name; Start marks where the label
			// tokens begin so FinishLink can fold them into the link.
			Frame frame = new Frame( FrameKind.Link, MarkDownTagID.Link, title );
			frame.Name = target;
			frame.Start = _tokens.Count;
			_frames.Add( frame );
		}

		/// <summary>
		/// Only src, alt and title may appear; a missing src or alt becomes an empty parameter,
		/// while title is set only when it is non-empty.
		/// </summary>
		private void OpenImage( HTMLElementOpen element )
		{
			if( Allows( element, "src", "alt", "title" ) == false )
			{
				BeginCapture( CaptureKind.Html, element );
				return;
			}

			string source = Attribute( element, "src" );
			string alt = Attribute( element, "alt" );
			string title = Attribute( element, "title" );

			MarkDownElementOpen image = new MarkDownElementOpen( MarkDownStructureType.TagSingle, MarkDownTagID.Image );
			image.SetParameter( "src", source );
			image.SetParameter( "alt", alt );

			if( title.Length > 0 )
				image.SetParameter( "title", title );

			Emit( image );
		}

		/// <summary>
		/// Used for every kind whose Markdown form carries no attributes, so any attribute at all
		/// forces an HTML capture.
		/// </summary>
		private void OpenPlain( HTMLElementOpen element, FrameKind kind, MarkDownTagID tag )
		{
			if( HasAttributes( element ) )
				BeginCapture( CaptureKind.Html, element );       // Attributes mean no direct form
			else
				OpenPair( kind, tag, element );
		}
		/// <summary>
		/// The open token is emitted at once; a leaf element is closed immediately and gets no
		/// frame, since no close event will follow.
		/// </summary>
		private void OpenPair( FrameKind kind, MarkDownTagID tag, HTMLElementOpen element )
		{
			Emit( OpenElement( tag ) );

			if( IsLeaf( element ) )
			{
				Emit( CloseElement( tag ) );
				return;
			}

			Frame frame = new Frame( kind, tag, string.Empty );

			// Heading and list frames keep their name so only the matching open is closed
			if( MarkDownTagMapper.IsHeading( tag ) )
				frame.Name = MarkDownTagMapper.HeadingLevel( tag ).ToString();

			// Frame names are compared ordinally against the level or list name that Close looks
			// up for the closing tag, so the name decides which open a close pops.
			if( tag == MarkDownTagID.OrderedList )
				frame.Name = "ol";

			if( tag == MarkDownTagID.BulletList || tag == MarkDownTagID.TaskList )
				frame.Name = "ul";

			// List frames store their item marker, which CurrentListMarker reads back; ListMarker
			// is looked up from the frame name set just above.
			if( MarkDownTagMapper.IsList( tag ) )
				frame.Content = HtmlMarkDownMap.ListMarker( frame.Name );

			// Start is recorded for every frame, but only link frames read it.
			frame.Start = _tokens.Count;
			_frames.Add( frame );
		}
		// Emit a close token for the innermost open frame
		private void CloseTop()
		{
			// Popping an empty stack does nothing, so extra calls from OnEnd or CloseMatching have
			// no effect.
			if( _frames.Count == 0 )
				return;

			Frame frame = _frames[ _frames.Count - 1 ];
			_frames.RemoveAt( _frames.Count - 1 );

			// Transparent frames emitted no open token, so they emit no close either.
			if( frame.Kind == FrameKind.Transparent )
				return;

			// A link frame emits no close token; FinishLink replaces the collected label tokens
			// with a single link token.
			if( frame.Kind == FrameKind.Link )
				FinishLink( frame );
			else
				Emit( CloseElement( frame.Tag ) );
		}

		// Close down to and including the nearest frame of the given kind
		private void CloseMatching( FrameKind kind, string name )
		{
			// Searches from the innermost frame outward, and a null name matches any frame of the
			// kind. With frames [Paragraph, Strong, Emphasis], closing p pops Emphasis, then
			// Strong, then Paragraph, emitting three close tokens so the unclosed inline frames
			// close before their paragraph.
			int match = -1;

			for( int index = _frames.Count - 1; index >= 0; index-- )
			{
				if( _frames[ index ].Kind == kind &&
					(name == null || string.Equals( _frames[ index ].Name, name, StringComparison.Ordinal )) )
				{
					match = index;
					break;
				}
			}

			if( match < 0 )
				return;                        // Close without an open; nothing to emit

			while( _frames.Count - 1 > match )
				CloseTop();

			CloseTop();
		}

		/// <summary>
		/// Returns the marker of the innermost open list, or "-" when no list frame is open.
		/// </summary>
		private string CurrentListMarker()
		{
			for( int index = _frames.Count - 1; index >= 0; index-- )
			{
				if( _frames[ index ].Kind == FrameKind.List )
					return _frames[ index ].Content;
			}

			return "-";
		}

		/// <summary>
		/// Text that decodes to empty adds no token; whitespace-only text is kept.
		/// </summary>
		private void WriteText( HTMLElementText element )
		{
			string text = DecodeText( element );

			if( text.Length == 0 )
				return;

			Emit( new MarkDownElementText( text ) );
		}

		/// <summary>
		/// Starts a new capture rooted at the given element. A leaf root finishes at once, so a br
		/// with attributes, for example, becomes a single HTML token without waiting for any close.
		/// </summary>
		private void BeginCapture( CaptureKind kind, HTMLElementOpen element )
		{
			_events.Clear();
			_events.Add( element );
			_capture = kind;

			if( IsLeaf( element ) )
				FinishCapture();
			else
				_captureDepth = 1;
		}

		/// <summary>
		/// Only non-leaf opens raise the depth, because leaf elements bring no close that would
		/// lower it again.
		/// </summary>
		private void CaptureOpen( HTMLElementOpen element )
		{
			_events.Add( element );

			if( IsLeaf( element ) == false )
				_captureDepth++;
		}

		/// <summary>
		/// Any close lowers the depth; when it reaches zero the capture ends and is converted.
		/// </summary>
		private void CaptureClose( HTMLElementClose element )
		{
			_events.Add( element );
			_captureDepth--;

			if( _captureDepth <= 0 )
				FinishCapture();
		}

		/// <summary>
		/// State is cleared and the events copied before any rewriting, because the rewrites emit
		/// tokens and replay into nested processors, and this processor must already be out of
		/// capture mode by then.
		/// </summary>
		private void FinishCapture()
		{
			CaptureKind kind = _capture;
			List<HTMLElement> events = new List<HTMLElement>( _events );
			_capture = CaptureKind.None;
			_captureDepth = 0;
			_events.Clear();

			// A rewrite that fails falls through to the verbatim HTML form, so the captured
			// content is still emitted.
			switch( kind )
			{
				case CaptureKind.Code:
					if( TryEmitCode( events ) )
						return;

					break;

				case CaptureKind.Pre:
					if( TryEmitPre( events ) )
						return;

					break;

				case CaptureKind.Table:
					if( TryEmitTable( events ) )
						return;

					break;
			}

			EmitHtml( events );
		}

		/// <summary>
		/// events[0] is the code open itself. The rest must be text, optionally ending with the
		/// code close; any other element, such as nested markup, returns false. For &lt;code&gt;a
		/// &amp;lt; b&lt;/code&gt; the span text is "a &lt; b".
		/// </summary>
		private bool TryEmitCode( List<HTMLElement> events )
		{
			if( events.Count == 0 )
				return false;

			StringBuilder text = new StringBuilder();

			for( int index = 1; index < events.Count; index++ )
			{
				HTMLElementText leaf = events[ index ] as HTMLElementText;

				if( leaf != null && leaf.Structure == StructureType.Text )
				{
					text.Append( DecodeText( leaf ) );
					continue;
				}

				if( events[ index ] is HTMLElementClose && events[ index ].NameID == TagID.code && index == events.Count - 1 )
					break;

				return false;
			}

			Emit( CodeSpan( text.ToString() ) );
			return true;
		}
		/// <summary>
		/// Accepted shapes are a lone pre, a pre holding only whitespace, a pre with exactly one
		/// code child and optional whitespace around it, or a pre holding only text.
		/// </summary>
		private bool TryEmitPre( List<HTMLElement> events )
		{
			if( events.Count == 0 )
				return false;                          // Empty capture; not a block

			if( events.Count == 1 )
			{
				EmitCodeBlock( string.Empty, string.Empty );
				return true;                           // Lone pre; an empty block
			}

			// end is the index of the closing pre; the scans below stop before it.
			int end = events.Count - 1;

			// A pre element that never closed cannot be rebuilt
			if( (events[ end ] is HTMLElementClose) == false || events[ end ].NameID != TagID.pre )
				return false;

			int index = 1;
			SkipWhitespace( events, ref index, end );

			if( index >= end )
			{
				EmitCodeBlock( string.Empty, string.Empty );
				return true;
			}

			string language;
			string text;
			// Whitespace before the first real child has been skipped, so with loose text the
			// leading whitespace-only events are dropped from the block.
			HTMLElementOpen code = events[ index ] as HTMLElementOpen;

			if( code != null && code.NameID == TagID.code )
			{
				// A code child can carry only a language class
				if( TryCodeLanguage( code, out language ) == false )
					return false;

				index++;

				if( IsLeaf( code ) )
					text = string.Empty;               // An empty code child
				else
				{
					// ReadTextUntil advances index past the code close, so the whitespace skip
					// below starts after it.
					text = ReadTextUntil( events, ref index, TagID.code, end );

					if( text == null )
						return false;                      // Nested markup; keep HTML
				}

				SkipWhitespace( events, ref index, end );

				if( index != end )
					return false;                      // Content other than one code child

				EmitCodeBlock( language, text );
			}
			else
			{
				text = ReadLooseText( events, index, end );

				if( text == null )
					return false;                      // Nested markup; keep HTML

				EmitCodeBlock( string.Empty, text );
			}

			return true;
		}

		/// <summary>
		/// Table tokens are built in a separate list and appended only when the whole table
		/// converts; any unexpected element returns false and leaves _tokens untouched, so the
		/// table falls back to HTML.
		/// </summary>
		private bool TryEmitTable( List<HTMLElement> events )
		{
			if( events.Count == 0 )
				return false;

			if( (events[ 0 ] is HTMLElementOpen) == false || events[ 0 ].NameID != TagID.table )
				return false;

			List<MarkDownElement> built = new List<MarkDownElement>();
			// Rows before any thead or tbody count as body rows.
			string section = "body";
			int index = 1;
			bool closed = false;

			built.Add( OpenElement( MarkDownTagID.Table ) );

			while( index < events.Count )
			{
				HTMLElement current = events[ index ];
				HTMLElementOpen open = current as HTMLElementOpen;

				// Section markup folds away; its rows carry the section name
				if( (current is HTMLElementClose) )
				{
					if( current.NameID == TagID.table )
					{
						built.Add( CloseElement( MarkDownTagID.Table ) );
						index++;
						closed = true;
						break;
					}

					// Closing any section resets to body, so rows after </thead> without a new
					// section open become body rows.
					if( current.NameID == TagID.thead || current.NameID == TagID.tbody || current.NameID == TagID.tfoot )
					{
						section = "body";
						index++;
						continue;
					}

					return false;                      // Close of a non section element
				}

				if( IsWhitespaceElement( current ) )
				{
					index++;
					continue;
				}

				if( open == null )
					return false;

				switch( open.NameID )
				{
					case TagID.thead:
						section = "header";
						index++;
						break;

					case TagID.tbody:
					case TagID.tfoot:
						section = "body";
						index++;
						break;

					case TagID.tr:
						if( TryEmitRow( events, ref index, section, built ) == false )
							return false;

						break;

					default:
						return false;                      // Anything but a section or a row keeps HTML
				}
			}

			// Content after the table close, or a table that never closed, rejects the rewrite.
			if( closed == false || index != events.Count )
				return false;

			_tokens.AddRange( built );
			return true;
		}
		/// <summary>
		/// index enters on the tr open and, on success, leaves just past the tr close. The row tag
		/// follows the section in force: header rows become TableHeadRow, all others TableRow.
		/// </summary>
		private bool TryEmitRow( List<HTMLElement> events, ref int index, string section, List<MarkDownElement> built )
		{
			HTMLElementOpen row = events[ index ] as HTMLElementOpen;

			if( row == null )
				return false;

			index++;
			MarkDownTagID rowTag = section == "header" ? MarkDownTagID.TableHeadRow : MarkDownTagID.TableRow;
			built.Add( OpenElement( rowTag ) );

			while( index < events.Count )
			{
				HTMLElement current = events[ index ];

				if( (current is HTMLElementClose) && current.NameID == TagID.tr )
				{
					built.Add( CloseElement( rowTag ) );
					index++;
					return true;
				}

				if( IsWhitespaceElement( current ) )
				{
					index++;                            // Whitespace between cells
					continue;
				}

				row = current as HTMLElementOpen;

				if( row == null || (row.NameID != TagID.td && row.NameID != TagID.th) )
					return false;                       // Only cells may sit inside a row

				if( TryEmitCell( events, ref index, built ) == false )
					return false;
			}

			return false;                               // Row never closed
		}

		// A cell rewrites its inline content then flattens it into the row
		private bool TryEmitCell( List<HTMLElement> events, ref int index, List<MarkDownElement> built )
		{
			// index enters on the cell open and leaves past its close.
			HTMLElementOpen cell = events[ index ] as HTMLElementOpen;

			if( cell == null )
				return false;

			// A spanning cell has no Markdown form, so the whole table stays HTML
			if( cell.ParsedParameters.Contains( "colspan" ) || cell.ParsedParameters.Contains( "rowspan" ) )
				return false;

			string align;

			// An align value the map does not accept is dropped rather than failing the table.
			if( HtmlMarkDownMap.TryAlign( Attribute( cell, "align" ), out align ) == false )
				align = string.Empty;                   // Keep the cell; drop the hint

			index++;
			List<HTMLElement> children;

			if( IsLeaf( cell ) )
				children = new List<HTMLElement>();     // An empty cell holds nothing
			else if( TrySlice( events, ref index, cell.NameID, out children ) == false )
				return false;                           // Unbalanced markup; keep it as HTML

			List<MarkDownElement> tokens;

			// A nested processor rewrites the cell's children, and the result is then flattened;
			// block output such as a list inside the cell rejects the whole table.
			if( TryFlattenCell( ConvertFragment( children ), out tokens ) == false )
				return false;

			built.Add( CellOpen( align ) );

			for( int tokenIndex = 0; tokenIndex < tokens.Count; tokenIndex++ )
				built.Add( tokens[ tokenIndex ] );

			built.Add( CloseElement( MarkDownTagID.TableCell ) );
			return true;
		}

		// Return the events strictly inside the element that just opened
		private static bool TrySlice( List<HTMLElement> events, ref int index, TagID openTag, out List<HTMLElement> children )
		{
			// Depth counts over the slice: non-leaf opens add one and closes subtract one. For
			// events [td open, b open, text, b close, td close] entered at index 1, depth goes 2,
			// then 1, then 0 at the td close; children are indices 1 to 3 and index ends at 5.
			children = null;
			int start = index;
			int depth = 1;

			while( index < events.Count )
			{
				HTMLElement current = events[ index ];
				HTMLElementOpen open = current as HTMLElementOpen;
				index++;

				if( open != null && IsLeaf( open ) == false )
					depth++;
				else if( current is HTMLElementClose )
				{
					depth--;

					if( depth == 0 )
					{
						if( current.NameID != openTag )
							return false;           // Mismatched close; markup is unbalanced

						// The range leaves out the element's own close, which is why one is
						// subtracted.
						children = events.GetRange( start, (index - start) - 1 );
						return true;
					}
				}
			}

			return false;                               // Element never closed
		}

		// Rewrite an event slice through a nested HTML processor
		private List<MarkDownElement> ConvertFragment( List<HTMLElement> events )
		{
			// The nested processor shares the parser reference but keeps its own tokens and
			// frames, so frames inside the fragment cannot close frames of the outer document.
			HtmlMarkDownProcessor inner = new HtmlMarkDownProcessor();
			inner.OnBegin( _htmlParser );
			Replay( inner, _htmlParser, events );
			inner.OnEnd( _htmlParser );
			return new List<MarkDownElement>( inner.Tokens );
		}

		// Strip the paragraph opens a loose cell yields; fail on block content
		private static bool TryFlattenCell( List<MarkDownElement> tokens, out List<MarkDownElement> flat )
		{
			// For a cell holding <p>a</p><p>b</p>, the tokens are paragraph open, a, paragraph
			// close, paragraph open, b, paragraph close, and the result is a, a single space, b.
			// The space is added only when content follows a paragraph close that came after
			// content, so no leading or trailing space appears.
			flat = new List<MarkDownElement>();
			bool pending = false;
			bool content = false;

			for( int index = 0; index < tokens.Count; index++ )
			{
				MarkDownElement token = tokens[ index ];

				if( token.Tag == MarkDownTagID.Paragraph && token.IsOpen() )
					continue;                       // A loose cell paragraph adds no shape

				if( token.Tag == MarkDownTagID.Paragraph && token.IsClose() )
				{
					if( content )
						pending = true;             // The join between two loose paragraphs
					continue;
				}

				if( IsCellToken( token ) == false )
					return false;                   // Block content cannot live in a cell

				if( pending == true )
				{
					flat.Add( new MarkDownElementText( " " ) );
					pending = false;
				}

				flat.Add( token );
				content = true;
			}

			return true;
		}
		// Test whether a token is allowed to sit inside a table cell
		private static bool IsCellToken( MarkDownElement element )
		{
			if( element == null )
				return false;

			if( element is MarkDownElementText )
				return true;

			if( (element is MarkDownElementHTMLOpen) || (element is MarkDownElementHTMLClose) )
				return true;

			MarkDownTagID tag = element.Tag;

			// The Strong to HardBreak range depends on the order of the MarkDownTagID values;
			// every tag whose value falls inside it is treated as inline.
			if( tag == MarkDownTagID.CodeSpan || (tag >= MarkDownTagID.Strong && tag <= MarkDownTagID.HardBreak) )
				return true;

			return false;
		}

		/// <summary>
		/// The optional language is stored as the info parameter, and each line of the text becomes
		/// its own text token between the open and the close.
		/// </summary>
		private void EmitCodeBlock( string language, string text )
		{
			MarkDownElementOpen open = new MarkDownElementOpen( MarkDownStructureType.TagOpen, MarkDownTagID.CodeBlock );

			if( string.IsNullOrEmpty( language ) == false )
				open.SetParameter( "info", language );

			Emit( open );
			text = text ?? string.Empty;
			// Mixed endings would otherwise leave carriage returns inside each line
			text = text.Replace( "\r\n", "\n" ).Replace( '\r', '\n' );
			// For a\r\nb\n the normalised text is a\nb\n; splitting gives a, b and an empty
			// string, and count drops to 2, so only two text tokens are emitted. An empty text
			// splits to one empty string and count 0, so the block holds no lines.
			string[] lines = text.Split( '\n' );
			int count = lines.Length;

			if( count > 0 && lines[ count - 1 ].Length == 0 )
				count--;                                // One closing newline is markup, not content

			for( int index = 0; index < count; index++ )
				Emit( new MarkDownElementText( lines[ index ] ) );

			Emit( CloseElement( MarkDownTagID.CodeBlock ) );
		}

		/// <summary>
		/// Reads text events from index up to end and returns their decoded join once closeTag
		/// closes, leaving index just past that close. Any other element, or reaching end first,
		/// yields null.
		/// </summary>
		private static string ReadTextUntil( List<HTMLElement> events, ref int index, TagID closeTag, int end )
		{
			StringBuilder text = new StringBuilder();

			while( index < end )
			{
				HTMLElement current = events[ index ];
				index++;

				if( current.Structure == StructureType.Text )
				{
					text.Append( DecodeText( (HTMLElementText)current ) );
					continue;
				}

				if( (current is HTMLElementClose) && current.NameID == closeTag )
					return text.ToString();

				return null;
			}

			return null;                            // The element never closed
		}

		/// <summary>
		/// Unlike ReadTextUntil, this takes index by value and requires every event up to end to be
		/// text.
		/// </summary>
		private static string ReadLooseText( List<HTMLElement> events, int index, int end )

		{
			StringBuilder text = new StringBuilder();

			while( index < end )
			{
				HTMLElement current = events[ index ];

				if( current.Structure != StructureType.Text )
					return null;

				text.Append( DecodeText( (HTMLElementText)current ) );
				index++;
			}

			return text.ToString();
		}

		/// <summary>
		/// Attributes other than class reject the code child; with class alone, the map decides
		/// whether it names a language, and a class the map does not accept also rejects the pre
		/// rewrite.
		/// </summary>
		private static bool TryCodeLanguage( HTMLElementOpen code, out string language )
		{
			language = string.Empty;

			if( code.ParsedParameters.Count == 0 )
				return true;                    // No attributes; no language

			if( Allows( code, "class" ) == false )
				return false;                   // The class attribute carries the language

			return HtmlMarkDownMap.TryLanguage( Attribute( code, "class" ), out language );
		}

		private static void SkipWhitespace( List<HTMLElement> events, ref int index, int end )
		{
			while( index < end && IsWhitespaceElement( events[ index ] ) )
				index++;
		}
		// Rebuild an HTML subtree in canonical form and hold it verbatim
		private void EmitHtml( HTMLElement element )
		{
			// Wraps a lone comment, directive or element so that it goes through the list path
			// below.
			List<HTMLElement> single = new List<HTMLElement>();
			single.Add( element );
			EmitHtml( single );
		}

		/// <summary>
		/// An empty formatted result emits nothing. The HTML token is marked as a block only when
		/// IsHtmlBlock accepts the fragment in the current frame context.
		/// </summary>
		private void EmitHtml( List<HTMLElement> events )
		{
			string text = FormatEvents( events );

			if( text.Length == 0 )
				return;

			MarkDownElementHTMLOpen token = new MarkDownElementHTMLOpen( MarkDownStructureType.HTMLSingle, TagID.Unknown, text );

			if( IsHtmlBlock( events ) )
				token.SetHtmlBlock();

			Emit( token );
		}

		// Compile events back to canonical HTML text
		private string FormatEvents( List<HTMLElement> events )
		{
			// The formatter is used for fragments that start with a non-embedded block element;
			// inline fragments, text, comments and directives go through the compiler.
			bool blockFragment = IsBlockFragment( events );

			using( StringWriter writer = new StringWriter() )
			{
				IHTMLProcessor output;

				// Block fragments go through the formatter, all others through the compiler
				if( blockFragment )
					output = new HTMLFormatter( writer );
				else
					output = new HTMLCompiler( writer );

				output.OnBegin( _htmlParser );
				Replay( output, _htmlParser, events );
				output.OnEnd( _htmlParser );
				// Line endings are normalised so that verbatim HTML uses only LF, matching the
				// code block text.
				return NormaliseLines( writer.ToString() );
			}
		}
		// Decide whether a fragment kept whole is a canonical HTML block
		private bool IsHtmlBlock( List<HTMLElement> events )
		{
			// The frame stack is checked first, so even a block element inside a paragraph stays
			// an inline HTML token.
			if( InsideInline() )
				return false;                  // Inline content never becomes a block

			if( IsBlockFragment( events ) )
				return true;                   // A block element started the subtree

			if( events == null || events.Count == 0 )
				return false;

			// A comment or directive stands as its own block
			return events[ 0 ].Structure == StructureType.Comment || events[ 0 ].Structure == StructureType.Directive;
		}

		// Inline content must ride the paragraph that holds it
		private bool InsideInline()
		{
			// Quote, list, item and transparent frames do not count; only the inline kinds and the
			// paragraph or heading containers make content inline.
			for( int index = _frames.Count - 1; index >= 0; index-- )
			{
				FrameKind kind = _frames[ index ].Kind;

				if( kind == FrameKind.Paragraph || kind == FrameKind.Heading ||
					kind == FrameKind.Strong || kind == FrameKind.Emphasis ||
					kind == FrameKind.Strike || kind == FrameKind.Link )
					return true;
			}

			return false;
		}

		private static bool IsBlockFragment( List<HTMLElement> events )
		{
			if( events == null || events.Count == 0 )
				return false;

			// Only an open tag at the start counts; an embedded tag is never a block, whatever
			// TagFormat.IsBlock says of it.
			HTMLElementOpen open = events[ 0 ] as HTMLElementOpen;

			if( open == null )
				return false;

			if( TagFormat.IsEmbedded( open.NameID ) )
				return false;

			return TagFormat.IsBlock( open.NameID );
		}

		// Feed captured parser events into another processor in document order
		private static void Replay( IHTMLProcessor processor, IHTMLParser parser, List<HTMLElement> events )
		{
			// Each event goes to the callback the parser would have made, and TagSingle is passed
			// with bSingle true.
			for( int index = 0; index < events.Count; index++ )
			{
				HTMLElement element = events[ index ];

				switch( element.Structure )
				{
					// Structures that combine Xml with a tag flag are skipped and reach no
					// callback; plain Xml is replayed as a directive.
					case StructureType.Xml | StructureType.TagOpen:
					case StructureType.Xml | StructureType.TagClose:
					case StructureType.Xml | StructureType.TagOpen | StructureType.TagClose:
						break;
					case StructureType.TagOpen:
						processor.OnOpenTag( parser, (HTMLElementOpen)element, false );
						break;

					case StructureType.TagSingle:
						processor.OnOpenTag( parser, (HTMLElementOpen)element, true );
						break;

					case StructureType.TagClose:
						processor.OnCloseTag( parser, (HTMLElementClose)element );
						break;

					case StructureType.Text:
						processor.OnTextBlock( parser, (HTMLElementText)element );
						break;

					case StructureType.Comment:
						processor.OnComment( parser, (HTMLElementText)element );
						break;

					case StructureType.Xml:
					case StructureType.Directive:
						processor.OnDirective( parser, (HTMLElementText)element );
						break;
				}
			}
		}
		/// <summary>
		/// Null tokens are ignored. The id is the token's one-based position at the moment it is
		/// added, so with three tokens already present the next one gets 4.
		/// </summary>
		private void Emit( MarkDownElement element )
		{
			if( element == null )
				return;

			element.GiveId( (ulong)_tokens.Count + 1 );
			_tokens.Add( element );
		}

		private static MarkDownElement OpenElement( MarkDownTagID tag )
		{
			return new MarkDownElementOpen( MarkDownStructureType.TagOpen, tag );
		}

		private static MarkDownElement CloseElement( MarkDownTagID tag )
		{
			return new MarkDownElementClose( tag );
		}

		private static MarkDownElement Single( MarkDownTagID tag )
		{
			return new MarkDownElementOpen( MarkDownStructureType.TagSingle, tag );
		}

		private static MarkDownElement CellOpen( string align )
		{
			MarkDownElementOpen token = new MarkDownElementOpen( MarkDownStructureType.TagOpen, MarkDownTagID.TableCell );

			if( string.IsNullOrEmpty( align ) == false )
				token.SetParameter( "align", align );

			return token;
		}

		private static MarkDownElement CodeSpan( string text )
		{
			MarkDownElementOpen token = new MarkDownElementOpen( MarkDownStructureType.TagSingle, MarkDownTagID.CodeSpan );
			token.SetParameter( "text", text ?? string.Empty );
			return token;
		}

		private static MarkDownElement Link( string href, string title, string label )
		{
			MarkDownElementOpen token = new MarkDownElementOpen( MarkDownStructureType.TagSingle, MarkDownTagID.Link );
			token.SetParameter( "href", href ?? string.Empty );
			token.SetParameter( "label", label ?? string.Empty );

			if( string.IsNullOrEmpty( title ) == false )
				token.SetParameter( "title", title );

			return token;
		}

		private static MarkDownTagID HeadingTag( string level )
		{
			int value;

			// A level that does not parse as an integer falls back to 1.
			if( int.TryParse( level, out value ) == false )
				value = 1;

			return MarkDownTagMapper.Heading( value );
		}

		private static MarkDownTagID ListTag( string name )
		{
			// Any name other than ol or task maps to a bullet list.
			if( string.Equals( name, "ol", StringComparison.Ordinal ) )
				return MarkDownTagID.OrderedList;

			if( string.Equals( name, "task", StringComparison.Ordinal ) )
				return MarkDownTagID.TaskList;

			return MarkDownTagID.BulletList;
		}

		private void FinishLink( Frame frame )
		{
			// Rebuilds as the label the Markdown text of every token emitted since the link
			// opened. The open and close tokens of Strong, Emphasis and Strike each add their
			// delimiter, so strong open, text x, strong close gives **x**; token kinds not listed
			// add nothing.
			StringBuilder label = new StringBuilder();

			for( int index = frame.Start; index < _tokens.Count; index++ )
			{
				MarkDownElement token = _tokens[ index ];
				MarkDownElementText text = token as MarkDownElementText;
				MarkDownElementOpen image = token as MarkDownElementOpen;

				if( text != null )
					label.Append( text.Text );
				else if( token.Tag == MarkDownTagID.Strong )
					label.Append( "**" );
				else if( token.Tag == MarkDownTagID.Emphasis )
					label.Append( "*" );
				else if( token.Tag == MarkDownTagID.Strike )
					label.Append( "~~" );
				else if( token.Tag == MarkDownTagID.CodeSpan && image != null )
					label.Append( "`" ).Append( image.Parameter( "text" ) ).Append( "`" );
				else if( token.Tag == MarkDownTagID.Image && image != null )
					label.Append( "![" ).Append( image.Parameter( "alt" ) ).Append( "](" ).Append( image.Parameter( "src" ) )
						.Append( image.Parameter( "title" ).Length > 0 ? " \"" + image.Parameter( "title" ) + "\"" : string.Empty ).Append( ")" );
				else if( token is MarkDownElementHTMLOpen )
					label.Append( ((MarkDownElementHTMLOpen)token).Markup );
				else if( token.Tag == MarkDownTagID.SoftBreak )
					label.Append( ' ' );
				else if( token.Tag == MarkDownTagID.HardBreak )
					label.Append( "  \n" );
			}

			string labelText = label.ToString();

			// The label now rides one token with the destination
			if( frame.Start < _tokens.Count )
				_tokens.RemoveRange( frame.Start, _tokens.Count - frame.Start );

			// After the removal, the token count equals Start, so Emit gives the link the id Start
			// plus one, at the place where the label began.
			Emit( Link( frame.Name, frame.Content, labelText ) );
		}

		/// <summary>
		/// The lists are cleared in place rather than replaced, so an enumerable taken earlier from
		/// Tokens sees the cleared list.
		/// </summary>
		private void Reset()
		{
			_htmlParser = null;
			_capture = CaptureKind.None;
			_captureDepth = 0;
			_tokens.Clear();
			_frames.Clear();
			_events.Clear();
		}

		private static bool IsLeaf( HTMLElementOpen element )
		{
			// An element is a leaf if written in single form or if TagFormat says its name takes
			// no close, so <br> without a slash is still a leaf.
			bool single = element.Structure == StructureType.TagSingle;      // Explicit void form

			if( single )
				return true;

			return TagFormat.HasClose( element.NameID ) == false;            // Void name without the marker
		}

		private static bool HasAttributes( HTMLElementOpen element )
		{
			return element.ParsedParameters.Count > 0;
		}

		// Tells whether every attribute name appears in the supplied list
		private static bool Allows( HTMLElementOpen element, params string[] names )
		{
			// An element with no attributes passes, since the loop has nothing to reject; names
			// compare ignoring case.
			foreach( KeyValuePair<string, string> pair in element.ParsedParameters )
			{
				if( Listed( pair.Key, names ) == false )
					return false;
			}

			return true;
		}

		private static bool Listed( string name, string[] names )
		{
			if( names == null )
				return false;                    // Nothing listed; nothing matches

			for( int index = 0; index < names.Length; index++ )
			{
				if( string.Equals( name, names[ index ], StringComparison.OrdinalIgnoreCase ) )
					return true;
			}

			return false;
		}

		private static string Attribute( HTMLElementOpen element, string name )
		{
			// A missing or empty attribute gives the empty string; any other value is
			// HTML-decoded, so &amp; in an href becomes &.
			string value = element.ParsedParameters[ name ];

			if( string.IsNullOrEmpty( value ) )
				return string.Empty;

			return HTMLText.HtmlDecode( value );
		}

		private static string DecodeText( HTMLElementText element )
		{
			if( element == null || string.IsNullOrEmpty( element.Content ) )
				return string.Empty;

			return HTMLText.HtmlDecode( element.Content );
		}

		private static bool IsWhitespaceElement( HTMLElement element )
		{
			// Empty or null text content counts as whitespace, while an element that is not text
			// never does.
			if( element == null || element.Structure != StructureType.Text )
				return false;

			HTMLElementText text = (HTMLElementText)element;

			if( string.IsNullOrEmpty( text.Content ) )
				return true;

			for( int index = 0; index < text.Content.Length; index++ )
			{
				if( char.IsWhiteSpace( text.Content[ index ] ) == false )
					return false;
			}

			return true;
		}

		private static string NormaliseLines( string text )
		{
			if( string.IsNullOrEmpty( text ) )
				return string.Empty;

			return text.Replace( "\r\n", "\n" ).Replace( '\r', '\n' );
		}

		/// <summary>
		/// Html keeps the subtree verbatim; Code, Pre and Table first try their Markdown rewrite
		/// before falling back to HTML.
		/// </summary>
		private enum CaptureKind
		{
			None,
			Html,
			Code,
			Pre,
			Table
		}
		/// <summary>
		/// Transparent frames emit no tokens, Link frames emit one link token when closed, and the
		/// other kinds emit a close token of their Tag.
		/// </summary>
		private enum FrameKind
		{
			Transparent,
			Paragraph,
			Heading,
			Quote,
			List,
			Item,
			Strong,
			Emphasis,
			Strike,
			Link
		}
		/// <summary>
		/// One entry of the open-element stack, holding what its close must produce and how a
		/// closing tag finds it.
		/// </summary>
		private sealed class Frame
		{
			public FrameKind Kind;
			public MarkDownTagID Tag;
			public string Name;                         // Heading level, link target
			public string Content;                      // Link title, list marker
			public int Start;                           // Token index for link frames

			public Frame( FrameKind kind, MarkDownTagID tag, string content )
			{
				Kind = kind;
				Tag = tag;
				Name = string.Empty;
				Content = content ?? string.Empty;

				if( kind == FrameKind.Transparent )
					Name = Content;                 // Transparent frames close by tag name
			}
		}

	}
}
