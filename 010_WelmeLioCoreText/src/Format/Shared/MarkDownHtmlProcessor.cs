/*
 * Turns a stream of markdown parser events into HTML element events for an HTML processor. OnBegin
 * resets the per-run state and creates the HTMLParser that is handed to the outlet and used to
 * disperse every generated element; OnEnd hands that same parser to the outlet and then drops it,
 * so OnBegin has to come before any OnElement. Write maps each markdown element to zero or more
 * HTML open, text, single or close elements and sends them through Emit, which can stamp the first
 * open element with the source element's id. Fields carry code-block and table state across calls
 * because opens and closes arrive as separate events.
 */
namespace WelmeLio.Core.Text.Format.Shared
{
	using WelmeLio.Core.WEB.Markup.HTML.Elements;
	using WelmeLio.Core.WEB.Markup.HTML.Interface;
	using WelmeLio.Core.WEB.Markup.HTML.Parsing;
	using WelmeLio.Core.Text.Format.MarkDown.Elements;
	using WelmeLio.Core.Text.Format.MarkDown.Interface;
	using WelmeLio.Core.Text.Format.MarkDown.Mapper;
	using WelmeLio.Core.Text.Format.MarkDown.Parsing;
	using WelmeLio.Core.Text.Format.Shared.Mapper;
	using HTMLTagID = WelmeLio.Core.WEB.Markup.HTML.Constant.TagID;
	using MarkDownTagID = WelmeLio.Core.Text.Format.MarkDown.Constant.TagID;

	// receive MarkDown parser events and emit HTML outlet events for every markdown element.
	public class MarkDownHtmlProcessor: IMarkDownProcessor
	{
		/// <summary>
		/// Outlet for the generated events; when it is null, OnElement drops every element, while
		/// OnBegin and OnEnd still run their own steps.
		/// </summary>
		private readonly IHTMLProcessor _output;
		private readonly bool _emitTokenId;
		private readonly bool _parseHtml;
		private HTMLParser _htmlParser;
		/// <summary>
		/// The markdown element now being written and whether one of its HTML open elements already
		/// got its id; Write resets both for each element.
		/// </summary>
		private MarkDownElement _identify;
		private bool _identified;
		/// <summary>
		/// _inCode is true between a CodeBlock open and its close; _codeLine becomes true after the
		/// block's first text, so each later text is preceded by a newline, e.g. texts "a" and "b"
		/// give "a", "\n", "b".
		/// </summary>
		private bool _inCode;
		private bool _codeLine;
		/// <summary>
		/// _headerRow picks th over td for cells; _inBody records whether the current table has
		/// opened its tbody yet.
		/// </summary>
		private bool _headerRow;
		private bool _inBody;

		public MarkDownHtmlProcessor(IHTMLProcessor output): this(output, false)
		{}

		public MarkDownHtmlProcessor(IHTMLProcessor output, bool emitTokenId): this(output, emitTokenId, false)
		{}

		// parseHtml re-parses the captured raw html into real HTML events so the HTML survives the round
		// trip (otherwise the outlet would escape it as literal text).
		public MarkDownHtmlProcessor(IHTMLProcessor output, bool emitTokenId, bool parseHtml)
		{
			_output = output;
			_emitTokenId = emitTokenId;
			_parseHtml = parseHtml;
		}
		
		public void OnBegin(IMarkDownParser parser)
		{
			Reset();
			// Created after Reset so each run gets a fresh parser; Emit and OnEnd both rely on it.
			_htmlParser = new HTMLParser();

			if(_output != null)
			{
				_output.OnBegin(_htmlParser);
			}
		}

		public void OnEnd(IMarkDownParser parser)
		{
			if(_output != null)
			{
				_output.OnEnd(_htmlParser);
			}

			// Cleared so the next run has to go through OnBegin again.
			_htmlParser = null;
		}

		public void OnElement(IMarkDownParser parser, MarkDownElement element)
		{
			if(_output == null || element == null)
			{
				return;
			}

			Write(element, _htmlParser, _output);
		}

		private void Write(MarkDownElement element, HTMLParser htmlParser, IHTMLProcessor output)
		{
			_identify = element;
			_identified = false;

			MarkDownElementOpen markUpOpen = element as MarkDownElementOpen;
			MarkDownElementText markUpText = element as MarkDownElementText;
			MarkDownElementHTMLOpen rawOpen = element as MarkDownElementHTMLOpen;
			MarkDownElementHTMLClose rawClose = element as MarkDownElementHTMLClose;
			MarkDownTagID tag = element.Tag;

			// pass-through raw html stays raw: re-parse the captured html into real html events so it survives the
			// html round trip, or emit the raw text as text so the outlet escapes it visibly.
			if(rawOpen != null)
			{
				// The open's "block" parameter is passed as the kind; only "1" keeps the markup
				// verbatim when not reparsing.
				WriteHtml(rawOpen.Parameter("block"), rawOpen.Markup, htmlParser, output);
				return;
			}

			if(rawClose != null)
			{
				// A raw close has no kind, so its markup is always filtered when not reparsing.
				WriteHtml(string.Empty, rawClose.Markup, htmlParser, output);
				return;
			}

			if(markUpText != null)
			{
				// The newline goes before the text rather than after it, so the last code line has
				// no trailing newline before the closing tags.
				if(_inCode && _codeLine)
				{
					Emit(MarkDownHtmlMap.Text("\n"), htmlParser, output);
				}

				// Empty text emits nothing but still marks the code line as started.
				if(markUpText.Text.Length > 0)
				{
					Emit(MarkDownHtmlMap.Text(markUpText.Text), htmlParser, output);
				}

				if(_inCode)
				{
					_codeLine = true;
				}

				return;
			}

			switch(tag)
			{
				// A soft break stays a plain newline in text; only a hard break becomes br.
				case MarkDownTagID.SoftBreak:
					Emit(MarkDownHtmlMap.Text("\n"), htmlParser, output);
					break;

				case MarkDownTagID.HardBreak:
					Emit(MarkDownHtmlMap.Single(HTMLTagID.br), htmlParser, output);
					break;

				case MarkDownTagID.ThematicBreak:
					Emit(MarkDownHtmlMap.Single(HTMLTagID.hr), htmlParser, output);
					break;

				case MarkDownTagID.CodeSpan:
					Emit(MarkDownHtmlMap.Open(HTMLTagID.code), htmlParser, output);
					// When the element is not an open element, the code span comes out as an empty
					// code element.
					Emit(MarkDownHtmlMap.Text(markUpOpen == null ? string.Empty : markUpOpen.Parameter("text")), htmlParser, output);
					Emit(MarkDownHtmlMap.Close(HTMLTagID.code), htmlParser, output);
					break;

				case MarkDownTagID.WikiLink:
					Emit(MarkDownHtmlMap.Link(markUpOpen == null ? string.Empty : markUpOpen.Parameter("target"), string.Empty), htmlParser, output);
					Emit(MarkDownHtmlMap.Text(WikiText(markUpOpen)), htmlParser, output);
					Emit(MarkDownHtmlMap.Close(HTMLTagID.a), htmlParser, output);
					break;

				case MarkDownTagID.Paragraph:
					Emit(element.IsClose() ? MarkDownHtmlMap.Close(HTMLTagID.p) : MarkDownHtmlMap.Open(HTMLTagID.p), htmlParser, output);
					break;

				case MarkDownTagID.Header1:
				case MarkDownTagID.Header2:
				case MarkDownTagID.Header3:
				case MarkDownTagID.Header4:
				case MarkDownTagID.Header5:
				case MarkDownTagID.Header6:
					Emit(element.IsClose() ? MarkDownHtmlMap.Close(Heading(tag)) : MarkDownHtmlMap.Open(Heading(tag)), htmlParser, output);
					break;

				case MarkDownTagID.BlockQuote:
					Emit(element.IsClose() ? MarkDownHtmlMap.Close(HTMLTagID.blockquote) : MarkDownHtmlMap.Open(HTMLTagID.blockquote), htmlParser, output);
					break;

				// Task lists become plain ul; their checkboxes are added per item below.
				case MarkDownTagID.BulletList:
				case MarkDownTagID.TaskList:
					Emit(element.IsClose() ? MarkDownHtmlMap.Close(HTMLTagID.ul) : MarkDownHtmlMap.Open(HTMLTagID.ul), htmlParser, output);
					break;

				case MarkDownTagID.OrderedList:
					if(element.IsClose())
					{
						Emit(MarkDownHtmlMap.Close(HTMLTagID.ol), htmlParser, output);
					}
					else
					{
						HTMLElementOpen list = MarkDownHtmlMap.Open(HTMLTagID.ol);
						// A start attribute is added only for a non-empty marker other than "1":
						// marker "3" gives ol start="3", while "1" and "" give a bare ol.
						string marker = markUpOpen == null ? string.Empty : markUpOpen.Parameter("marker");

						if(marker.Length > 0 && marker != "1")
						{
							list.ParsedParameters["start"] = marker;
						}

						Emit(list, htmlParser, output);
					}

					break;

				case MarkDownTagID.ListItem:
				case MarkDownTagID.TaskItem:
				case MarkDownTagID.TaskItemDone:
					if(element.IsClose())
					{
						Emit(MarkDownHtmlMap.Close(HTMLTagID.li), htmlParser, output);
					}
					else
					{
						Emit(MarkDownHtmlMap.Open(HTMLTagID.li), htmlParser, output);

						if(tag == MarkDownTagID.TaskItem || tag == MarkDownTagID.TaskItemDone)
						{
							Emit(MarkDownHtmlMap.CheckBox(tag == MarkDownTagID.TaskItemDone), htmlParser, output);
							// separate the checkbox marker from the item text so it doesn't render as part of the text
							Emit(MarkDownHtmlMap.Text(" "), htmlParser, output);
						}
					}

					break;

				case MarkDownTagID.CodeBlock:
					if(element.IsClose())
					{
						_inCode = false;
						_codeLine = false;
						Emit(MarkDownHtmlMap.Close(HTMLTagID.code), htmlParser, output);
						Emit(MarkDownHtmlMap.Close(HTMLTagID.pre), htmlParser, output);
					}
					else
					{
						_inCode = true;
						_codeLine = false;
						Emit(MarkDownHtmlMap.Open(HTMLTagID.pre), htmlParser, output);
						// The code element gets the block's "info" parameter through
						// MarkDownHtmlMap.Code.
						Emit(MarkDownHtmlMap.Code(markUpOpen == null ? string.Empty : markUpOpen.Parameter("info")), htmlParser, output);
					}

					break;

				case MarkDownTagID.Strong:
					Emit(element.IsClose() ? MarkDownHtmlMap.Close(HTMLTagID.strong) : MarkDownHtmlMap.Open(HTMLTagID.strong), htmlParser, output);
					break;

				case MarkDownTagID.Emphasis:
					Emit(element.IsClose() ? MarkDownHtmlMap.Close(HTMLTagID.em) : MarkDownHtmlMap.Open(HTMLTagID.em), htmlParser, output);
					break;

				case MarkDownTagID.Strike:
					Emit(element.IsClose() ? MarkDownHtmlMap.Close(HTMLTagID.del) : MarkDownHtmlMap.Open(HTMLTagID.del), htmlParser, output);
					break;

				// A link arrives as an open, a close, or a single element that is neither; the
				// single form carries its own "label" and emits the a element, its text and its
				// close in one go.
				case MarkDownTagID.Link:
					if(element.IsClose())
					{
						Emit(MarkDownHtmlMap.Close(HTMLTagID.a), htmlParser, output);
					}
					else if(element.IsOpen())
					{
						Emit(MarkDownHtmlMap.Link(markUpOpen == null ? string.Empty : markUpOpen.Parameter("href"), markUpOpen == null ? string.Empty : markUpOpen.Parameter("title")), htmlParser, output);
					}
					else
					{
						Emit(MarkDownHtmlMap.Link(markUpOpen == null ? string.Empty : markUpOpen.Parameter("href"), markUpOpen == null ? string.Empty : markUpOpen.Parameter("title")), htmlParser, output);
						Emit(MarkDownHtmlMap.Text(markUpOpen == null ? string.Empty : markUpOpen.Parameter("label")), htmlParser, output);
						Emit(MarkDownHtmlMap.Close(HTMLTagID.a), htmlParser, output);
					}

					break;

				case MarkDownTagID.Image:
					Emit(MarkDownHtmlMap.Image(markUpOpen == null ? string.Empty : markUpOpen.Parameter("src"), markUpOpen == null ? string.Empty : markUpOpen.Parameter("alt"), markUpOpen == null ? string.Empty : markUpOpen.Parameter("title")), htmlParser, output);
					break;

				case MarkDownTagID.Table:
					if(element.IsClose())
					{
						// tbody is closed only when a body row opened it; both flags are reset on
						// open and close so one table's state cannot carry into the next.
						if(_inBody)
						{
							Emit(MarkDownHtmlMap.Close(HTMLTagID.tbody), htmlParser, output);
						}

						_headerRow = false;
						_inBody = false;
						Emit(MarkDownHtmlMap.Close(HTMLTagID.table), htmlParser, output);
					}
					else
					{
						_headerRow = false;
						_inBody = false;
						Emit(MarkDownHtmlMap.Open(HTMLTagID.table), htmlParser, output);
					}

					break;

				case MarkDownTagID.TableHeadRow:
					if(element.IsClose())
					{
						Emit(MarkDownHtmlMap.Close(HTMLTagID.tr), htmlParser, output);
						Emit(MarkDownHtmlMap.Close(HTMLTagID.thead), htmlParser, output);
						_headerRow = false;
					}
					else
					{
						// Set before the thead and tr opens so the cells of this row render as th.
						_headerRow = true;
						Emit(MarkDownHtmlMap.Open(HTMLTagID.thead), htmlParser, output);
						Emit(MarkDownHtmlMap.Open(HTMLTagID.tr), htmlParser, output);
					}

					break;

				case MarkDownTagID.TableRow:
					if(element.IsClose())
					{
						Emit(MarkDownHtmlMap.Close(HTMLTagID.tr), htmlParser, output);
					}
					else
					{
						// The first body row opens tbody lazily, so a table with only a header row
						// has no tbody.
						if(!_inBody)
						{
							_inBody = true;
							Emit(MarkDownHtmlMap.Open(HTMLTagID.tbody), htmlParser, output);
						}

						Emit(MarkDownHtmlMap.Open(HTMLTagID.tr), htmlParser, output);
					}

					break;

				case MarkDownTagID.TableCell:
					if(element.IsClose())
					{
						// The close tag follows _headerRow at close time, which matches the open
						// as long as rows and cells nest properly.
						Emit(MarkDownHtmlMap.Close(_headerRow ? HTMLTagID.th : HTMLTagID.td), htmlParser, output);
					}
					else
					{
						Emit(MarkDownHtmlMap.Cell(_headerRow, markUpOpen == null ? string.Empty : markUpOpen.Parameter("align")), htmlParser, output);
					}

					break;
			}
		}

		private static HTMLTagID Heading(MarkDownTagID tag)
		{
			// Any level outside 1 to 6 falls back to h1.
			int level = MarkDownTagMapper.HeadingLevel(tag);

			return level == 1? HTMLTagID.h1: level == 2? HTMLTagID.h2: level == 3? HTMLTagID.h3: level == 4? HTMLTagID.h4: level == 5? HTMLTagID.h5: level == 6? HTMLTagID.h6: HTMLTagID.h1;
		}

		private static string WikiText(MarkDownElementOpen open)
		{
			if(open == null)
			{
				return string.Empty;
			}

			string name = open.Parameter("name");
			string target = open.Parameter("target");

			// The wiki label is the "name" parameter, or the target when the name is empty.
			return name.Length == 0? target: name;
		}

		// re-parse a pass-through raw html chunk into html events. when not reparsing, emit the raw text as text
		// so the outlet escapes it visibly rather than dropping it.
		private void WriteHtml(string kind, string markup, HTMLParser htmlParser, IHTMLProcessor output)
		{
			if(_parseHtml)
			{
				if(string.IsNullOrEmpty(markup))
				{
					return;
				}

				// A separate parser feeds the outlet directly, so these events skip Emit and never
				// receive an md id, and _identified stays unchanged.
				HTMLParser reparser = new HTMLParser();

				reparser.ProcessSnippet(markup, output);
			}
			else
			{
				// a raw block's content (markup) is kept verbatim; other markup is filtered.
				if(kind != "1")
				{
					markup = MarkDownParser.FilterHtml(markup);
				}

				// Null markup is written as empty text.
				Emit(new HTMLElementText(markup ?? string.Empty), htmlParser, output);
			}
		}

		private void Emit(HTMLElement element, HTMLParser htmlParser, IHTMLProcessor output)
		{
			// Identify runs before dispersal so the id attribute is already present when the
			// outlet sees the element.
			Identify(element);

			// Every emitted element goes through the one run-wide parser created in OnBegin.
			HTMLParser.DisperseElement(htmlParser, element, output);
		}

		// record the source markdown element's identity on the first html open element it generates.
		private void Identify(HTMLElement element)
		{
			// Ids are written only when enabled, only once per markdown element, and only when an
			// element is being written.
			if(!_emitTokenId || _identified || _identify == null)
			{
				return;
			}

			HTMLElementOpen open = element as HTMLElementOpen;

			// thead/tbody are internal markup structure, so they can't carry the markup element id (their cells do).
			if(open == null || open.NameID == HTMLTagID.thead || open.NameID == HTMLTagID.tbody)
			{
				return;
			}

			// Builds the id from the element's ID, e.g. ID 7 gives "md-7"; marking it identified
			// keeps later opens from the same markdown element unstamped.
			open.ParsedParameters["id"] = "md-" + _identify.ID.ToString();
			_identified = true;
		}

		private void Reset()
		{
			// _htmlParser is left alone here; OnBegin replaces it right after this call.
			_inCode = false;
			_codeLine = false;
			_headerRow = false;
			_inBody = false;
			_identify = null;
			_identified = false;
		}
	}
}
