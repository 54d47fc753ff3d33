/*
 * Turns HTML text into a lazily consumed sequence of HTMLElement objects, using the MarkUpParser
 * base for tokenising and overriding its element-creation and pre/post hooks. Each public
 * ProcessSource clears the tag stack before and after the run. CreateElement links a close tag to
 * its matching open tag on that stack. PostProcessElement pops open tags off the stack, switches
 * the base into embedded-block mode for script and style, and turns whitespace compaction off
 * while any tag with formatted inner text is still open.
 */
using System;
using System.Collections.Generic;
using System.IO;
using WelmeLio.Core.Shared;
using WelmeLio.Core.Text.Format.HTML.Common;
using WelmeLio.Core.Text.Format.HTML.Constant;
using WelmeLio.Core.Text.Format.HTML.Elements;
using WelmeLio.Core.Text.Format.HTML.Interface;
using WelmeLio.Core.Text.Format.HTML.PipeLine;
using WelmeLio.Core.Text.Format.Markup.Elements;
using WelmeLio.Core.Text.Format.Markup.Parser;

namespace WelmeLio.Core.Text.Format.HTML.Parsing
{
	public class HTMLIterator : MarkUpParser<HTMLElement>
	{
		public HTMLIterator() : base()
		{
			_tagStack = new StackElement();
			_tagIDCache = new EnumCache<TagID>(TagID.Unknown, HTMLExtra.MAX_TAG_LENGTH);
		}


		public System.Collections.Generic.IEnumerable<HTMLElement> ProcessSource(string strHTML)
		{
			try
			{
				// Start from an empty stack so that close tags cannot match open tags left from
				// earlier input.
				_ProcessInitialise();

				StringReader textReader = new StringReader(strHTML);
				return _ProcessSource(textReader);
			}
			finally
			{
				_ProcessFinalise();
			}
		}

		public System.Collections.Generic.IEnumerable<HTMLElement> ProcessSource(TextReader textReader)
		{
			try
			{
				_ProcessInitialise();

				return _ProcessSource(textReader);
			}
			finally
			{
				_ProcessFinalise();
			}
		}


		public IElementStack TagStack
		{
			get { return _tagStack; }
		}


		protected override HTMLElement CreateElement(StructureType structTag, string strName, string strContent)
		{
			switch (structTag)
			{
				case StructureType.TagOpen:
				case StructureType.TagSingle:
					{
						// Open and self-closing tags share one element type, and the Structure
						// value tells them apart; the cache maps the tag name to a TagID, with
						// TagID.Unknown as its fallback.
						return new HTMLElementOpen(structTag, _tagIDCache.Parse(strName), strName, strContent);
					}

				case StructureType.TagClose:
					{
						HTMLElementClose closeElement = new HTMLElementClose(structTag, _tagIDCache.Parse(strName), strName, strContent);
						// The lookup runs while the matching open tag is still on the stack,
						// because the pop happens later in PostProcessElement; the "as" cast
						// leaves OpenTag null when the lookup returns anything other than an
						// HTMLElementOpen.
						closeElement.OpenTag = _tagStack.FindMatching(closeElement.NameID) as HTMLElementOpen;

						return closeElement;
					}

				case StructureType.Xml:
				case StructureType.Directive:
					{
						// Xml and Directive elements keep their name, while text and comment
						// elements (the fallback below) carry only their content.
						return new HTMLElementText(structTag, strName, strContent);
					}
			}

			return new HTMLElementText(structTag, strContent);
		}

		protected override void PreProcessElement(HTMLElement elementProcess)
		{
			if (elementProcess is HTMLElementOpen)
			{
				// Any open element whose tag can take a close tag is pushed, including one written
				// in self-closing form.
				if (TagFormat.HasClose(elementProcess.NameID)) _tagStack.Push(elementProcess);
			}
		}

		protected override void PostProcessElement(HTMLElement elementProcess)
		{
			if (elementProcess is HTMLElementOpen)
			{
				switch (elementProcess.NameID)
				{
					case TagID.script:
					case TagID.style:
						{
							// The enum name (for example "script") is passed as the name of the
							// block to enter.
							EnterEmbeddedBlock(elementProcess.NameID.ToString());
							break;
						}
				}

				if (TagFormat.FormatedInnerText(elementProcess.NameID))
				{
					CompactWhiteSpace = false;
				}
			}
			else
			{
				HTMLElementClose closeElement = elementProcess as HTMLElementClose;
				if (closeElement != null)
				{
					if (closeElement.HasOpenTag())
					{
						// This removes the matched open tag and every tag opened above it, so
						// unclosed inner tags are dropped as well.
						_tagStack.PopUnwind(closeElement.NameID);
					}

					if (CompactWhiteSpace == false)
					{
						// Compaction is switched back on only when no tag that is still open has
						// formatted inner text, so closing an inner tag inside such a block keeps
						// it off.
						CompactWhiteSpace = (TagStack.Contains(el => TagFormat.FormatedInnerText(el.NameID)) == false);
					}
				}
			}
		}


		private void _ProcessInitialise()
		{
			_tagStack.Clear();
		}

		private void _ProcessFinalise()
		{
			_tagStack.Clear();
		}


		private readonly StackElement _tagStack;
		private readonly EnumCache<TagID> _tagIDCache;
	}
}
