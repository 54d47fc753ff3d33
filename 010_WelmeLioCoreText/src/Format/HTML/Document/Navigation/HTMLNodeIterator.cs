/*
 * Replays the elements of an existing subtree to IHTMLProcessor callbacks as a parser would,
 * acting as the parser document. While pumping it keeps a stack of open elements that expect a
 * close, and a count of elements seen. Both are exposed to processors during the callbacks.
 */
using System;
using System.Collections.Generic;
using WelmeLio.Core.WEB.Markup.HTML.Common;
using WelmeLio.Core.WEB.Markup.HTML.Document.Interface;
using WelmeLio.Core.WEB.Markup.HTML.Elements;
using WelmeLio.Core.WEB.Markup.HTML.Interface;
using WelmeLio.Core.WEB.Markup.HTML.Meta.Attatched;
using WelmeLio.Core.WEB.Markup.HTML.PipeLine;
using WelmeLio.Core.WEB.Markup.ML.Elements;

namespace WelmeLio.Core.WEB.Markup.HTML.Document.Navigation
	{
	public class HTMLNodeIterator : IHTMLParserDocument
		{
		#region Member Data

		private readonly HTMLNode _nodeRoot;
		private readonly HTMLDocument _htmlDocument;
		private readonly StackElement _tagStack;
		private int _intElementCount;

		#endregion

		public HTMLNodeIterator(HTMLNode nodeRoot)
			{
			_nodeRoot = nodeRoot;
			// Null when the tree's root is not an HTMLDocument.
			_htmlDocument = _nodeRoot.GetRoot() as HTMLDocument;
			_tagStack = new StackElement();
			}

		#region IParserDocument Interface

		public IHTMLNode SourceNode
			{
			get { return _nodeRoot; }
			}

		public HTMLDocument SourceDocument
			{
			get { return _htmlDocument; }
			}

		public int ElementCount
			{
			get { return _intElementCount; }
			}

		public IElementStack TagStack
			{
			get { return _tagStack; }
			}

		public FactStore MetaData
			{
			get { return _htmlDocument.MetaData; }
			}

		#endregion
		#region Pump Processor

		public void PumpProcessor(IHTMLProcessor htmlProcessor, Func<bool> funcRunning)
			{
			// The count restarts on each pump; the tag stack is not cleared.
			_intElementCount = 0;
			foreach (HTMLElement htmlElement in _nodeRoot)
				{
				// Checked before each element; returning false stops the pump, and null runs it to
				// the end.
				if (funcRunning != null && !funcRunning())
					return;

				switch (htmlElement.Structure)
					{
					// XML-flagged open and close elements reach no callback but are still counted.
					case StructureType.Xml | StructureType.TagOpen:
					case StructureType.Xml | StructureType.TagClose:
					case StructureType.Xml | StructureType.TagOpen | StructureType.TagClose:
						break;

					case StructureType.TagOpen:
						// Pushed before OnOpenTag, so the processor sees the element on the stack.
						this.PreProcessElement(htmlElement);
						htmlProcessor.OnOpenTag(this, (HTMLElementOpen)htmlElement, false);
						break;

					case StructureType.TagSingle:
						htmlProcessor.OnOpenTag(this, (HTMLElementOpen)htmlElement, true);
						break;

					case StructureType.Text:
						htmlProcessor.OnTextBlock(this, (HTMLElementText)htmlElement);
						break;

					case StructureType.TagClose:
						htmlProcessor.OnCloseTag(this, (HTMLElementClose)htmlElement);
						// Unwound after OnCloseTag, so the processor still sees the matching open
						// element.
						this.PostProcessElement(htmlElement);
						break;

					case StructureType.Directive:
					case StructureType.Xml:
						htmlProcessor.OnDirective(this, (HTMLElementText)htmlElement);
						break;

					case StructureType.Comment:
						htmlProcessor.OnComment(this, (HTMLElementText)htmlElement);
						break;
					}

				_intElementCount++;
				}
			}

		public void PumpProcessor(IEnumerable<IHTMLProcessor> enumProcessors, Func<bool> funcRunning)
			{
			// Wraps the processors in a ProcessorRelay and pumps them as one.
			this.PumpProcessor(new ProcessorRelay(enumProcessors), funcRunning);
			}

		#endregion
		#region Form pipe interface

		private void PreProcessElement(HTMLElement elementProcess)
			{
			// Only tags with a closing form are pushed, so stack entries can be paired with later
			// closes.
			if (elementProcess is HTMLElementOpen && TagFormat.HasClose(elementProcess.NameID))
				_tagStack.Push(elementProcess);
			}

		private void PostProcessElement(HTMLElement elementProcess)
			{
			HTMLElementClose elementClose = elementProcess as HTMLElementClose;
			// A close with no open tag leaves the stack unchanged.
			if (elementClose != null && elementClose.HasOpenTag())
				_tagStack.PopUnwind(elementClose.NameID);
			}

		#endregion
		}
	}
