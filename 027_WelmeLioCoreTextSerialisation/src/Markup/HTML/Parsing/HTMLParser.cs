/*
 * Turns the generic markup scanner's element stream into callbacks on one or more HTML processors.
 * Elements are built as typed open, close and text elements. Open tags that expect a close are
 * kept on a stack, and each close tag is paired with its open tag from that stack. After each
 * element the scanner is switched into raw mode for script and style bodies, and whitespace
 * compaction is turned off while a tag with formatted inner text is open.
 */
using System;
using System.Collections.Generic;
using System.IO;

using WelmeLio.Core.Text.Serialisation.Markup.HTML.Common;
using WelmeLio.Core.Text.Serialisation.Markup.HTML.Elements;
using WelmeLio.Core.Text.Serialisation.Markup.HTML.Interface;
using WelmeLio.Core.Text.Serialisation.Markup.HTML.Meta.Attatched;
using WelmeLio.Core.Text.Serialisation.Markup.ML.Elements;
using WelmeLio.Core.Text.Serialisation.Markup.ML.Parser;
using WelmeLio.Core.Text.Serialisation.Shared;

namespace WelmeLio.Core.Text.Serialisation.Markup.HTML.Parsing
{
	public class HTMLParser : MarkUpParser<HTMLElement>, IHTMLParserStream, IHTMLParser
	{
		//	Construction
		public HTMLParser()
		{
			_tagStack = new StackElement();
			_tagIDCache = new EnumCache<TagID>( TagID.Unknown);
		}

		//	Properties
		public IElementStack TagStack { get { return _tagStack; } }

		public FactStore MetaData
		{
			get {return _factStore ?? (_factStore = new FactStore());}
		}

		//	Methods
		public string GetUnknowTags()
		{
			return _tagIDCache.GetUnkownTags();
		}

		//	IHTMLParser
		public void ProcessSource(string strHTML, IHTMLProcessor htmlProcessor)
		{
			ProcessSource(strHTML, htmlProcessor, null);
		}
		public void ProcessSource(string strHTML, IHTMLProcessor htmlProcessor, Func<bool> funcRunning)
		{
			using (StringReader stringReader = new StringReader(strHTML))
				ProcessSource(stringReader, htmlProcessor, funcRunning);
		}
		public void ProcessSource(TextReader textReader, IHTMLProcessor htmlProcessor)
		{
			ProcessSource(textReader, htmlProcessor, null);
		}
		public void ProcessSource(TextReader textReader, IHTMLProcessor htmlProcessor, Func<bool> funcRunning)
		{
			// A call made while another is running, for example from inside a processor callback,
			// returns without calling any handler.
			if (_bProcessing)
				return;

			try
			{
				_bProcessing = true;

				htmlProcessor.OnBegin(this);

				// Elements come lazily, so the base runs PostProcessElement for an element only
				// when the next one is requested. During OnCloseTag the tag stack therefore still
				// holds the matching open tag.
				foreach (HTMLElement element in ProcessSource(textReader))
				{
					// The next element has already been scanned and pre-processed when this check
					// runs, so a stop leaves that element undelivered; OnEnd is still called after
					// the break.
					if (funcRunning != null && !funcRunning())
						break;

					switch (element.Structure)
					{
						case StructureType.TagOpen:
							htmlProcessor.OnOpenTag(this, (HTMLElementOpen)element, false);
							break;
						case StructureType.TagSingle:
							htmlProcessor.OnOpenTag(this, (HTMLElementOpen)element, true);
							break;
						case StructureType.Text:
							htmlProcessor.OnTextBlock(this, (HTMLElementText)element);
							break;
						case StructureType.TagClose:
							htmlProcessor.OnCloseTag(this, (HTMLElementClose)element);
							break;
						case StructureType.Xml:
						case StructureType.Directive:
							htmlProcessor.OnDirective(this, (HTMLElementText)element);
							break;
						case StructureType.Comment:
							htmlProcessor.OnComment(this, (HTMLElementText)element);
							break;
					}
				}

				// Not reached if a handler or the scanner throws, though the finally block still
				// clears the busy flag.
				htmlProcessor.OnEnd(this);
			}
			finally
			{
				_bProcessing = false;
			}
		}
		public void ProcessSource(string strHTML, IEnumerable<IHTMLProcessor> enumProcessors)
		{
			// A list of processors is wrapped in a ProcessorRelay and takes the single-processor
			// path.
			ProcessSource(strHTML, new ProcessorRelay(enumProcessors), null);
		}
		public void ProcessSource(string strHTML, IEnumerable<IHTMLProcessor> enumProcessors, Func<bool> funcRunning)
		{
			using (StringReader stringReader = new StringReader(strHTML))
				ProcessSource(stringReader, new ProcessorRelay(enumProcessors), funcRunning);
		}
		public void ProcessSource(TextReader textReader, IEnumerable<IHTMLProcessor> enumProcessors)
		{
			ProcessSource(textReader, new ProcessorRelay(enumProcessors), null);
		}
		public void ProcessSource(TextReader textReader, IEnumerable<IHTMLProcessor> enumProcessors, Func<bool> funcRunning)
		{
			ProcessSource(textReader, new ProcessorRelay(enumProcessors), funcRunning);
		}

		//	MarkupParser overides
		protected override HTMLElement CreateElement(StructureType structTag, string strName, string strContent)
		{
			switch (structTag)
			{
				case StructureType.TagOpen:
				case StructureType.TagSingle:
					// A self-closed tag is still an HTMLElementOpen and is told apart from an open
					// tag only by its Structure.
					return new HTMLElementOpen(structTag, _tagIDCache.Parse(strName), strName, strContent);

				case StructureType.TagClose:
					{
						HTMLElementClose htmlClose = new HTMLElementClose(structTag, _tagIDCache.Parse(strName), strName, strContent);
						// Looked up before PostProcessElement unwinds the stack, so the open tag
						// is still there to be found.
						htmlClose.OpenTag = (HTMLElementOpen)_tagStack.FindMatching(htmlClose.NameID);
						return htmlClose;
					}

				case StructureType.Xml:
				case StructureType.Directive:
					return new HTMLElementText(structTag, strName, strContent);

				default:
					return new HTMLElementText(structTag, strContent);
			}
		}
		protected override void PreProcessElement(HTMLElement elementProcess)
		{
			// Only tags that TagFormat says have a close tag are pushed, so void tags and
			// self-closed tags never stay on the stack.
			if (elementProcess is HTMLElementOpen && elementProcess.Structure != StructureType.TagSingle && TagFormat.HasClose(elementProcess.NameID))
				_tagStack.Push(elementProcess);
		}
		protected override void PostProcessElement(HTMLElement elementProcess)
		{
			if (elementProcess is HTMLElementOpen)
			{
				TagID tagID = elementProcess.NameID;
				// The enum name is passed as the exit token, so the body up to the close tag is
				// read raw: "<script>if(a<b)</script>" yields the text "if(a<b)" and then a close
				// element.
				if (tagID == TagID.script || tagID == TagID.style)
					EnterEmbeddedBlock(elementProcess.NameID.ToString());

				if (TagFormat.FormatedInnerText(elementProcess.NameID))
					this.CompactWhiteSpace = false;
			}
			else
			{
				HTMLElementClose htmlClose = elementProcess as HTMLElementClose;
				if (htmlClose != null)
				{
					if (htmlClose.HasOpenTag())
						_tagStack.PopUnwind(htmlClose.NameID);

					// Compaction comes back on only once no element left on the stack has
					// formatted inner text, so closing a tag nested inside such a block keeps the
					// whitespace as written.
					if (!CompactWhiteSpace)
						CompactWhiteSpace = !TagStack.Contains(
							(HTMLElement el) => { return TagFormat.FormatedInnerText(el.NameID); });
				}
			}
		}

		//	Operation
		private readonly StackElement _tagStack;
		private readonly EnumCache<TagID> _tagIDCache;

		private FactStore _factStore;

		private bool _bProcessing;
	}
}
