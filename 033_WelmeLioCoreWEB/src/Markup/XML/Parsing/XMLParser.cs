/*
 * Streams parsed elements to an IXMLProcessor, calling the processor method for each element's
 * structure. A stack of open tags is kept as parsing goes, so each close tag is linked to its open
 * element when the close tag is created. The stack is popped when the close tag is post-processed.
 * Overloads that take a list of processors wrap it in a ProcessorRelay. A busy flag makes calls
 * made during a run return at once without doing anything.
 */
using System;
using System.Collections.Generic;
using System.IO;
using WelmeLio.Core.WEB.Markup.ML.Elements;
using WelmeLio.Core.WEB.Markup.ML.Parser;
using WelmeLio.Core.WEB.Markup.XML.Elements;
using WelmeLio.Core.WEB.Markup.XML.Interface;
using WelmeLio.Core.WEB.Markup.XML.PipeLine;

namespace WelmeLio.Core.WEB.Markup.XML.Parsing
{
	/// <summary>
	/// XML Parser
	/// The XML Parser takes in parsed XmlElements and uses a StackElement to keep track of any open XmlTags so that any close tags 
	/// can generate the copies or nodes that these represent in real time. This means that we can simomtaneously process and
	/// create a representation of the DOM, for any processor that may take advantage of it.
	/// 
	/// Some examples of DOM processors is for example the XMLFormatter, whcih since we know the structure, we can convert this structure
	/// to a well formed form.
	/// </summary>
	public class XMLParser : MarkUpParser<XMLElement>, IXMLParserStream, IXMLParser
	{
		// Locks
		private bool m_bProcessing;


		// Variables
		private readonly StackElement m_tagStack;

		/// <summary>
		/// The one tag stack is reused across runs and cleared at the start and end of each.
		/// </summary>
		public XMLParser()
		{
			m_tagStack = new StackElement();
		}

		public IElementStack TagStack { get { return m_tagStack; } }

		public void ProcessSource(String strXML, IXMLProcessor htmlProcessor)
		{
			ProcessSource(strXML, htmlProcessor, null);
		}

		public void ProcessSource(String strXML, IXMLProcessor htmlProcessor, Func<bool> funcRunning)
		{
			using (var textReader = new StringReader(strXML))
			{
				this.ProcessSource(textReader, htmlProcessor, funcRunning);
			}
		}

		public void ProcessSource(TextReader textReader, IXMLProcessor htmlProcessor)
		{
			ProcessSource(textReader, htmlProcessor, null);
		}

		/// <summary>
		/// ProcessSource brackets the run with OnBegin and OnEnd, and OnEnd is skipped if an
		/// exception escapes, though the finally block still clears state.
		/// </summary>
		public void ProcessSource(TextReader textReader, IXMLProcessor htmlProcessor, Func<bool> funcRunning)
		{
			// A nested call made during a run, for example from inside a processor callback,
			// returns here silently.
			if (m_bProcessing)
			{
				return;
			}

			try
			{
				_ProcessInitialise();
				htmlProcessor.OnBegin(this);
				DisperseElements(this, _ProcessSource(textReader), htmlProcessor, funcRunning);
				htmlProcessor.OnEnd(this);
			}

			// Clear for next usage
			finally
			{
				_ProcessFinalise();
			}
		}

		public void ProcessSnippet(String strXML, IXMLProcessor htmlProcessor)
		{
			ProcessSnippet(strXML, htmlProcessor, null);
		}

		public void ProcessSnippet(String strXML, IXMLProcessor htmlProcessor, Func<bool> funcRunning)
		{
			using (var textReader = new StringReader(strXML))
			{
				this.ProcessSnippet(textReader, htmlProcessor, funcRunning);
			}
		}

		public void ProcessSnippet(TextReader textReader, IXMLProcessor htmlProcessor)
		{
			ProcessSnippet(textReader, htmlProcessor, null);
		}

		/// <summary>
		/// Unlike ProcessSource, this calls neither OnBegin nor OnEnd, so a processor's state is
		/// not reset first or flushed afterwards.
		/// </summary>
		public void ProcessSnippet(TextReader textReader, IXMLProcessor htmlProcessor, Func<bool> funcRunning)
		{
			if (m_bProcessing)
			{
				return;
			}

			try
			{
				_ProcessInitialise();
				DisperseElements(this, _ProcessSource(textReader), htmlProcessor, funcRunning);
			}

			// Clear for next usage
			finally
			{
				_ProcessFinalise();
			}
		}

		public static void DisperseElements(IXMLParser htmlParser, IEnumerable<XMLElement> enumElements, IXMLProcessor htmlProcessor, Func<bool> funcRunning)
		{
			// The running check is made before each element, so a false result stops the run
			// before that element is passed on; a null check processes everything.
			if (funcRunning != null)
			{
				foreach (var xmlElement in enumElements)
				{
					if (!funcRunning())
					{
						return;
					}
					DisperseElement(htmlParser, xmlElement, htmlProcessor);
				}
			}
			else
			{
				foreach (var xmlElement in enumElements)
				{
					DisperseElement(htmlParser, xmlElement, htmlProcessor);
				}
			}
		}

		public static void DisperseElement(IXMLParser htmlParser, XMLElement elementPage, IXMLProcessor htmlProcessor)
		{
			// Xml and Directive both reach OnDirective, and a structure with no case here is
			// dropped.
			switch (elementPage.Structure)
			{
				case StructureType.TagOpen:
					htmlProcessor.OnOpenTag(htmlParser, (XMLElementOpen)elementPage, false);
					break;
				case StructureType.TagSingle:
					htmlProcessor.OnOpenTag(htmlParser, (XMLElementOpen)elementPage, true);
					break;
				case StructureType.Text:
					htmlProcessor.OnTextBlock(htmlParser, (XMLElementText)elementPage);
					break;
				case StructureType.TagClose:
					htmlProcessor.OnCloseTag(htmlParser, (XMLElementClose)elementPage);
					break;
				case StructureType.Xml:
				case StructureType.Directive:
					htmlProcessor.OnDirective(htmlParser, (XMLElementText)elementPage);
					break;
				case StructureType.Comment:
					htmlProcessor.OnComment(htmlParser, (XMLElementText)elementPage);
					break;
			}
		}

		public void ProcessSource(String strXML, IEnumerable<IXMLProcessor> enumProcessors)
		{
			// A single ProcessorRelay is made for each call and then passed to the
			// single-processor overload.
			ProcessSource(strXML, new ProcessorRelay(enumProcessors), null);
		}

		public void ProcessSource(String strXML, IEnumerable<IXMLProcessor> enumProcessors, Func<bool> funcRunning)
		{
			using (var textReader = new StringReader(strXML))
			{
				this.ProcessSource(textReader, new ProcessorRelay(enumProcessors), funcRunning);
			}
		}

		public void ProcessSource(TextReader textReader, IEnumerable<IXMLProcessor> enumProcessors)
		{
			this.ProcessSource(textReader, new ProcessorRelay(enumProcessors), null);
		}

		public void ProcessSource(TextReader textReader, IEnumerable<IXMLProcessor> enumProcessors, Func<bool> funcRunning)
		{
			ProcessSource(textReader, new ProcessorRelay(enumProcessors), funcRunning);
		}
		
		protected override XMLElement CreateElement(StructureType structTag, String strName, String strContent)
		{
			switch (structTag)
			{
				case StructureType.TagOpen:
				case StructureType.TagSingle:
					return new XMLElementOpen(structTag, strName, strContent);
				case StructureType.TagClose:
					// The content is passed as the third argument, which this XMLElementClose
					// constructor does not store.
					var xmlElementClose = new XMLElementClose(structTag, strName, strContent);
					// The cast goes through object because the stack returns its own element type;
					// the match is looked up by the close tag's name among the open tags pushed so
					// far.
					xmlElementClose.OpenTag = (XMLElementOpen)(object)m_tagStack.FindMatching(xmlElementClose.Name);
					return xmlElementClose;
				case StructureType.Xml:
				case StructureType.Directive:
					return new XMLElementText(structTag, strName, strContent);
				default:
					return new XMLElementText(structTag, strContent);
			}
		}

		protected override void PreProcessElement(XMLElement elementProcess)
		{
			// Stack element to do processor work in real time (See close tag)
			var xmlElementOpen = elementProcess as XMLElementOpen;
			// Self-closing tags are never pushed, since no close tag will pop them.
			if (xmlElementOpen != null && !xmlElementOpen.IsSingle)
			{
				m_tagStack.Push(elementProcess);
			}
		}

		protected override void PostProcessElement(XMLElement elementProcess)
		{
			if (elementProcess is XMLElementOpen)
			{
				// After an open tag, CompactWhiteSpace is set to false.
				CompactWhiteSpace = false;
				return;
			}

			var xmlElementClose = elementProcess as XMLElementClose;
			if (xmlElementClose != null)
			{
				// A close tag with no matching open tag leaves the stack untouched, so a stray
				// close cannot unwind unrelated tags.
				if (xmlElementClose.HasOpenTag())
				{
					m_tagStack.PopUnwind(xmlElementClose.Name);
				}
			}
		}

		private void _ProcessInitialise()
		{
			// The flag is set before the stack is cleared, and it is cleared again in the finally
			// block, so a failed run doesn't leave the parser locked or holding stale tags.
			m_bProcessing = true;

			// Stack based parse out
			m_tagStack.Clear();
		}

		private void _ProcessFinalise()
		{
			m_bProcessing = false;

			// Stack based parse out
			m_tagStack.Clear();
		}
	}
}
