using System.Collections.Generic;
using WelmeLio.Core.Text.Format.XML.Interface;
using WelmeLio.Core.Text.Format.XML.Elements;

namespace WelmeLio.Core.Text.Format.XML.PipeLine
{
	/// <summary>
	/// Fans each parser callback out to every processor given at construction. Handlers are
	/// combined in enumeration order and so run in that order; an exception in one handler stops
	/// the ones after it.
	/// </summary>
	public class ProcessorRelay : IXMLProcessor
	{
		private readonly System.Action<IXMLParser> _delOnBegin;
		private readonly System.Action<IXMLParser, XMLElementOpen, bool> _delOnOpenTag;
		private readonly System.Action<IXMLParser, XMLElementClose> _delOnCloseTag;
		private readonly System.Action<IXMLParser, XMLElementText> _delOnDirective;
		private readonly System.Action<IXMLParser, XMLElementText> _delOnComment;
		private readonly System.Action<IXMLParser, XMLElementText> _delOnText;
		private readonly System.Action<IXMLParser> _delOnEnd;

		public ProcessorRelay(IEnumerable<IXMLProcessor> enumProcessors)
		{
			// The processor list is read once here, so processors added to the source collection
			// later are never called. A null collection throws.
			foreach (IXMLProcessor processEach in enumProcessors)
			{
				this._delOnBegin += processEach.OnBegin;
				this._delOnOpenTag += processEach.OnOpenTag;
				this._delOnCloseTag += processEach.OnCloseTag;
				this._delOnDirective += processEach.OnDirective;
				this._delOnComment += processEach.OnComment;
				this._delOnText += processEach.OnTextBlock;
				this._delOnEnd += processEach.OnEnd;
			}
		}

		public void OnBegin(IXMLParser htmlParser)
		{
			// With no processors, each combined delegate stays null, which is why every relay
			// method checks before invoking.
			if (this._delOnBegin != null)
				this._delOnBegin(htmlParser);
		}

		public void OnEnd(IXMLParser htmlParser)
		{
			if (this._delOnEnd != null)
				this._delOnEnd(htmlParser);
		}

		public void OnOpenTag(IXMLParser htmlParser, XMLElementOpen elementOpen, bool bSingle)
		{
			if (this._delOnOpenTag != null)
				this._delOnOpenTag(htmlParser, elementOpen, bSingle);
		}

		public void OnTextBlock(IXMLParser htmlParser, XMLElementText elementText)
		{
			if (this._delOnText != null)
				this._delOnText(htmlParser, elementText);
		}

		public void OnCloseTag(IXMLParser htmlParser, XMLElementClose elementClose)
		{
			if (this._delOnCloseTag != null)
				this._delOnCloseTag(htmlParser, elementClose);
		}

		public void OnDirective(IXMLParser htmlParser, XMLElementText elementText)
		{
			if (this._delOnDirective != null)
				this._delOnDirective(htmlParser, elementText);
		}

		public void OnComment(IXMLParser htmlParser, XMLElementText elementText)
		{
			if (this._delOnComment != null)
				this._delOnComment(htmlParser, elementText);
		}
	}
}
