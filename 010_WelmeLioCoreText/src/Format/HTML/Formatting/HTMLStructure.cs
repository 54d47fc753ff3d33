/*
 * Wraps another processor and inserts the html, head and body tags, plus a basic style in head,
 * that the parsed source leaves out. It records which of those tags the source opens. The first
 * tag or text found outside a source head triggers CheckOpenStructure to emit the missing opens,
 * and OnEnd emits the missing closes. Inserted tags go through this class's own OnOpenTag and
 * OnCloseTag with _bAddingStructure set, so they reach the inner processor without being checked
 * again. For example, a source of only "<p>hi</p>" comes out as html, head, style, head close,
 * body, the paragraph, then the body and html closes.
 */
using WelmeLio.Core.WEB.Markup.HTML.Constant;
using WelmeLio.Core.WEB.Markup.HTML.Elements;
using WelmeLio.Core.WEB.Extensions;
using WelmeLio.Core.WEB.Markup.HTML.Interface;
using WelmeLio.Core.WEB.Markup.ML.Elements;
using System;
using System.Collections.Generic;

namespace WelmeLio.Core.WEB.Markup.HTML.Formatting
{
	public class HTMLStructure :
		IHTMLProcessor
	{
		private readonly IHTMLProcessor _htmlProcessor;

		private readonly Func<string> _funcStyle;

		/// <summary>
		/// Holds html, head, body and style when the source opens them, but not the tags this class
		/// inserts.
		/// </summary>
		private readonly HashSet<TagID> _hsTagsDetected = [];

		/// <summary>
		/// True until the opening structure has been checked once in a run.
		/// </summary>
		private bool _bCheckNeeded;

		/// <summary>
		/// Set while inserting tags, so the recursive callbacks skip detection and style insertion.
		/// </summary>
		private bool _bAddingStructure;

		public HTMLStructure(IHTMLProcessor htmlProcessor, Func<string> funcStyle)
		{
			_htmlProcessor = htmlProcessor;
			_funcStyle = funcStyle;
		}

		public void OnBegin(IHTMLParser htmlParser)
		{
			_bCheckNeeded = true;
			_hsTagsDetected.Clear();
			if(_htmlProcessor != null)
				_htmlProcessor.OnBegin(htmlParser);
		}

		public void OnEnd(IHTMLParser htmlParser)
		{
			if(_bCheckNeeded) {
				CheckOpenStructure(htmlParser);
				_bCheckNeeded = false;
			}
			CheckCloseStructure(htmlParser);
			_hsTagsDetected.Clear();
			if(_htmlProcessor != null)
				_htmlProcessor.OnEnd(htmlParser);
		}

		public void OnOpenTag(IHTMLParser htmlParser, HTMLElementOpen elementOpen, bool bSingle)
		{
			if(!_bAddingStructure && _bCheckNeeded) {
				switch(elementOpen.NameID) {
					case TagID.html:
					case TagID.head:
					case TagID.body:
					case TagID.style: {
						// A source head without an html tag gets the html open tag before it.
						if(elementOpen.NameID == TagID.head && !_hsTagsDetected.Contains(TagID.html) && !_hsTagsDetected.Contains(TagID.head)) {
							_bAddingStructure = true;
							WriteOpen(htmlParser, TagID.html);
							_bAddingStructure = false;
						}
						_hsTagsDetected.Add(elementOpen.NameID);
						break;
					}
					default: {
						// Tags nested in a source head, such as title, do not trigger the check.
						if(!htmlParser.TagStack.Contains(TagID.head)) {
							CheckOpenStructure(htmlParser);
							_bCheckNeeded = false;
						}
						break;
					}
				}
			}
			if(_htmlProcessor != null)
				_htmlProcessor.OnOpenTag(htmlParser, elementOpen, bSingle);
		}

		public void OnTextBlock(IHTMLParser htmlParser, HTMLElementText elementText)
		{
			if(!_bAddingStructure && _bCheckNeeded && !htmlParser.TagStack.Contains(TagID.head)) {
				CheckOpenStructure(htmlParser);
				_bCheckNeeded = false;
			}
			if(_htmlProcessor != null)
				_htmlProcessor.OnTextBlock(htmlParser, elementText);
		}

		public void OnCloseTag(IHTMLParser htmlParser, HTMLElementClose elementClose)
		{
			switch(elementClose.NameID) {
				case TagID.head: {
					// When the source head closes without a style, the basic style goes in before
					// the close is forwarded, so it stays inside head.
					if(!_bAddingStructure && !_hsTagsDetected.Contains(TagID.style) && _hsTagsDetected.Contains(TagID.head)) {
						_bAddingStructure = true;
						this.AddBasicStyle(htmlParser, _funcStyle);
						_bAddingStructure = false;
					}
					break;
				}
			}
			if(_htmlProcessor != null)
				_htmlProcessor.OnCloseTag(htmlParser, elementClose);
		}

		public void OnDirective(IHTMLParser htmlParser, HTMLElementText elementText)
		{
			if(_htmlProcessor != null)
				_htmlProcessor.OnDirective(htmlParser, elementText);
		}

		public void OnComment(IHTMLParser htmlParser, HTMLElementText elementText)
		{
			if(_htmlProcessor != null)
				_htmlProcessor.OnComment(htmlParser, elementText);
		}

		private void CheckOpenStructure(IHTMLParser htmlParser)
		{
			_bAddingStructure = true;
			// When a source head came without html, OnOpenTag already wrote html before it, so it
			// is not opened twice.
			if(!_hsTagsDetected.Contains(TagID.html) && !_hsTagsDetected.Contains(TagID.head))
				WriteOpen(htmlParser, TagID.html);
			if(!_hsTagsDetected.Contains(TagID.head)) {
				WriteOpen(htmlParser, TagID.head);
				// The inserted head closes through OnCloseTag with the guard set, so it gets no
				// second style.
				this.AddBasicStyle(htmlParser, _funcStyle);
				WriteClose(htmlParser, TagID.head);
			}
			if(!_hsTagsDetected.Contains(TagID.body))
				WriteOpen(htmlParser, TagID.body);
			_bAddingStructure = false;
		}

		/// <summary>
		/// Closes only the tags the source did not open, body before html, in the reverse order of
		/// CheckOpenStructure.
		/// </summary>
		private void CheckCloseStructure(IHTMLParser htmlParser)
		{
			_bAddingStructure = true;
			if(!_hsTagsDetected.Contains(TagID.body))
				WriteClose(htmlParser, TagID.body);
			if(!_hsTagsDetected.Contains(TagID.html))
				WriteClose(htmlParser, TagID.html);
			_bAddingStructure = false;
		}

		private void WriteOpen(IHTMLParser htmlParser, TagID tagId)
		{
			HTMLElementOpen elementOpen = new(StructureType.TagOpen, tagId);
			OnOpenTag(htmlParser, elementOpen, false);
		}

		private void WriteClose(IHTMLParser htmlParser, TagID tagId)
		{
			HTMLElementClose elementClose = new(StructureType.TagClose, tagId);
			OnCloseTag(htmlParser, elementClose);
		}
	}
}
