/*
 * Turns markup text into a sequence of XML elements while keeping a stack of the tags that are
 * still open. CreateElement builds each element, and a close tag is linked to its open tag by
 * searching that stack by name. PreProcessElement pushes open tags that expect a close, and
 * PostProcessElement unwinds the stack when a matched close tag arrives. Both ProcessSource
 * overloads clear the stack before and after handing the reader to the base parser.
 */
using System.Collections.Generic;
using System.IO;
using WelmeLio.Core.WEB.Markup.ML.Elements;
using WelmeLio.Core.WEB.Markup.ML.Parser;
using WelmeLio.Core.WEB.Markup.XML.Elements;
using WelmeLio.Core.WEB.Markup.XML.Interface;
using WelmeLio.Core.WEB.Markup.XML.PipeLine;

namespace WelmeLio.Core.WEB.Markup.XML.Parsing
{
	public class XMLIterator : MarkUpParser<XMLElement>
	{
		private readonly StackElement _tagStack;

		public XMLIterator()
		{
			this._tagStack = new StackElement();
		}

		/// <summary>
		/// Lets callers read the current nesting through IElementStack, such as the slash-joined
		/// Path of open tag names.
		/// </summary>
		public IElementStack TagStack => this._tagStack;

		public IEnumerable<XMLElement> ProcessSource(string strXML)
		{
			try
			{
				this._ProcessInitialise();
				// The reader is not disposed, as the returned sequence reads it later.
				return this._ProcessSource(new StringReader(strXML));
			}
			finally
			{
				this._ProcessFinalise();
			}
		}

		public IEnumerable<XMLElement> ProcessSource(TextReader textReader)
		{
			try
			{
				this._ProcessInitialise();
				return this._ProcessSource(textReader);
			}
			finally
			{
				this._ProcessFinalise();
			}
		}

		protected override XMLElement CreateElement(StructureType structTag, string strName, string strContent)
		{
			switch (structTag)
			{
				// Create a tag element.
				case StructureType.TagOpen:
				case StructureType.TagSingle:
				{
					return new XMLElementOpen(structTag, strName, strContent);
				}
				case StructureType.TagClose:
				{
					XMLElementClose elementClose = new XMLElementClose(structTag, strName, strContent);
					// Takes the innermost open element with the same name, compared without case.
					// If none is on the stack, or the match is not an XMLElementOpen, OpenTag
					// stays null.
					elementClose.OpenTag = this._tagStack.FindMatching(elementClose.Name) as XMLElementOpen;

					return elementClose;
				}
				case StructureType.Xml:
				case StructureType.Directive:
				{
					return new XMLElementText(structTag, strName, strContent);
				}
				case StructureType.None:
				{
					// Create a content element.
					return new XMLElementText(structTag, strContent);
				}
				default:
					return new XMLElementText(structTag, strContent);
			}
		}

		protected override void PreProcessElement(XMLElement elementProcess)
		{
			if (elementProcess is XMLElementOpen tagOpen)
			{
				// Tag is a start element (Start without end).
				if (tagOpen.IsSingle)
				{
					// Do nothing.
				}
				else
				{
					// Only non-single open tags are pushed, because a single tag never gets a
					// close tag to pop it.
					this._tagStack.Push(elementProcess);
				}
			}
		}

		protected override void PostProcessElement(XMLElement elementProcess)
		{
			if (elementProcess is XMLElementOpen )
				return;

			if (elementProcess is XMLElementClose elementClose)
			{
				// Unwinds from the innermost element with this name upward, dropping any unclosed
				// elements inside it. With a/b/c on the stack, closing b leaves only a.
				if (elementClose.HasOpenTag())
					this._tagStack.PopUnwind(elementClose.Name);
			}
		}

		private void _ProcessInitialise()
		{
			this._tagStack.Clear();
		}

		private void _ProcessFinalise()
		{
			this._tagStack.Clear();
		}
	}
}
