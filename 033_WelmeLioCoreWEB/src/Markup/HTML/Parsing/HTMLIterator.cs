using System.Collections.Generic;
using WelmeLio.Core.WEB.Markup.HTML.Elements;
using WelmeLio.Core.WEB.Markup.HTML.Constant;
using WelmeLio.Core.WEB.Markup.HTML.Common;
using WelmeLio.Core.WEB.Markup.HTML.PipeLine;
using WelmeLio.Core.WEB.Markup.ML.Elements;
using WelmeLio.Core.Text.Serialisation.Shared;

namespace WelmeLio.Core.WEB.Markup.HTML.Parsing
{
	/////////////////////////////////////////////////////////////////////////////
	public class HTMLIterator : WelmeLio.Core.WEB.Markup.ML.Parser.MarkUpParser<HTMLElement>
	{
		/////////////////////////////////////////////////////////////////////////
		public HTMLIterator()
		{
			// set it all up...
			_tagStack = new StackElement();
			// Tag names are mapped through the cache, and names it cannot map become
			// TagID.Unknown.
			_tagIDCache = new EnumCache<TagID>(TagID.Unknown, 25);
		}

		/////////////////////////////////////////////////////////////////////////
		public WelmeLio.Core.WEB.Markup.HTML.Interface.IElementStack TagStack
		{
			// The stack is shared live and changes as each element is processed.
			get { return _tagStack; }
		}


		/////////////////////////////////////////////////////////////////////////
		public IEnumerable<HTMLElement> ProcessSource(string strHTML)
		{
			// The tag stack is cleared both before and after parsing, so no open tags carry over
			// between sources.
			try
			{
				// Setup for processing...
				_ProcessInitialise();

				// Create a string reader; it is not disposed, as the returned sequence reads it later...
				System.IO.StringReader strReader = new System.IO.StringReader(strHTML);

				// Parse the source...
				return _ProcessSource(strReader);
			}
			finally
			{
				// Cleanup after processing...
				_ProcessFinalise();
			}
		}

		/////////////////////////////////////////////////////////////////////////
		public IEnumerable<HTMLElement> ProcessSource(System.IO.TextReader textReader)
		{
			// Performs the same clearing as the string overload, but this overload does not
			// dispose the reader.
			try
			{
				// Setup for processing...
				_ProcessInitialise();

				// Parse the source...
				return _ProcessSource(textReader);
			}
			finally
			{
				// Cleanup after processing...
				_ProcessFinalise();
			}
		}


		/////////////////////////////////////////////////////////////////////////
		protected override HTMLElement CreateElement(StructureType structTag, string strName, string strContent)
		{
			// Depends on the type of identifier we are parsing...
			switch (structTag)
			{
				// Single and open tags share one element type, and structTag tells them apart.
				case StructureType.TagOpen:
				case StructureType.TagSingle:
					{
						// Parse the opening tag...
						return new HTMLElementOpen(structTag, _tagIDCache.Parse(strName), strName, strContent);
					}
				// The close tag is linked to its open tag here, before PostProcessElement unwinds
				// the stack, so the innermost matching open tag is still present.
				case StructureType.TagClose:
					{
						// Create the tag...
						HTMLElementClose elementClose = new HTMLElementClose(structTag, _tagIDCache.Parse(strName), strName, strContent);

						// Check if we have an open close version...
						elementClose.OpenTag = _tagStack.FindMatching(elementClose.NameID) as HTMLElementOpen;

						// return the close element...
						return elementClose;
					}
				// Xml and directive elements keep their name, while other text keeps only its
				// content.
				case StructureType.Xml:
				case StructureType.Directive:
					{
						// Create an xml/directive tag...
						return new HTMLElementText(structTag, strName, strContent);
					}
				// Every other structure type becomes plain text content.
				default:
					{
						// Create a text tag...
						return new HTMLElementText(structTag, strContent);
					}
			}
		}


		/////////////////////////////////////////////////////////////////////////
		protected override void PreProcessElement(HTMLElement elementProcess)
		{
			// We are supporting open tags?
			if (elementProcess is HTMLElementOpen && TagFormat.HasClose(elementProcess.NameID))
			{
				// Track the tag...
				_tagStack.Push(elementProcess);
			}
		}

		/////////////////////////////////////////////////////////////////////////
		protected override void PostProcessElement(HTMLElement elementProcess)
		{
			// Check the type of element...
			if (elementProcess is HTMLElementOpen)
			{
				// Check which type it is...
				switch (elementProcess.NameID)
				{
					// Script and style content is handed to the parser as an embedded block named
					// after the tag.
					case TagID.script:
					case TagID.style:
						EnterEmbeddedBlock(elementProcess.NameID.ToString());
						break;
				}

				// Are we a formatted element...
				if (TagFormat.FormatedInnerText(elementProcess.NameID))
					CompactWhiteSpace = false;
			}
			else if (elementProcess is HTMLElementClose)
			{
				// Get the close tag...
				HTMLElementClose elementClose = (HTMLElementClose)elementProcess;

				// If a close tag, check if we unwind any open version...
				if (elementClose.HasOpenTag())
				{
					// Clear the section of the tracker...
					_tagStack.PopUnwind(elementClose.NameID);
				}

				// only turn compact white space back on, if we are not in any other formatted element...
				if (!CompactWhiteSpace)
				{
					// The stack has already been unwound above, so the closed tag no longer
					// counts; whitespace compaction resumes only when no formatted ancestor
					// remains open.
					CompactWhiteSpace = !TagStack.Contains(el => TagFormat.FormatedInnerText(el.NameID));
				}
			}
		}


		/////////////////////////////////////////////////////////////////////////
		private void _ProcessInitialise()
		{
			// Clear all state...
			_tagStack.Clear();
		}

		/////////////////////////////////////////////////////////////////////////
		private void _ProcessFinalise()
		{
			// Cleanup the tag stack...
			_tagStack.Clear();
		}


		/////////////////////////////////////////////////////////////////////////
		private readonly StackElement _tagStack;
		/// <summary>
		/// Caches the parsing of tag names into TagID values across elements.
		/// </summary>
		private readonly EnumCache<TagID> _tagIDCache;
	}
}
