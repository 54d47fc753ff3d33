/*
 * Relays each parser callback to a sequence of processors. The constructor adds each processor's
 * seven handler methods to one multicast delegate per event, and each On method invokes that
 * delegate only when at least one handler was attached. Handlers run in the order the processors
 * were enumerated. With an empty sequence every delegate stays null, so every call does nothing.
 * The sequence is read once at construction, so later changes to it are not seen.
 */
using System;
using System.Collections.Generic;
using WelmeLio.Core.WEB.Markup.HTML.Interface;
using WelmeLio.Core.WEB.Markup.HTML.Elements;

namespace WelmeLio.Core.WEB.Markup.HTML.PipeLine
{
	/////////////////////////////////////////////////////////////////////////////
	public class ProcessorRelay : IHTMLProcessor
	{
		/////////////////////////////////////////////////////////////////////////
		public ProcessorRelay(IEnumerable<IHTMLProcessor> enumProcessors)
		{
			// Attach the delegates to route through...
			foreach (IHTMLProcessor itfProcessor in enumProcessors)
			{
				// Each += appends to the delegate's invocation list, so for processors A then B,
				// OnBegin calls A.OnBegin and then B.OnBegin; if A's handler throws, B's does not
				// run.
				_delOnBegin += itfProcessor.OnBegin;
				_delOnOpenTag += itfProcessor.OnOpenTag;
				_delOnCloseTag += itfProcessor.OnCloseTag;
				_delOnDirective += itfProcessor.OnDirective;
				_delOnComment += itfProcessor.OnComment;
				_delOnText += itfProcessor.OnTextBlock;
				_delOnEnd += itfProcessor.OnEnd;
			}
		}

		/////////////////////////////////////////////////////////////////////////
		public void OnBegin(IHTMLParser htmlParser)
		{
			// Delegate the begin...
			if (_delOnBegin != null)
				_delOnBegin.Invoke(htmlParser);
		}

		/// <summary>
		/// Like OnBegin, the null check covers a relay built from an empty sequence.
		/// </summary>
		public void OnEnd(IHTMLParser htmlParser)
		{
			// Delegate the end...
			if (_delOnEnd != null)
				_delOnEnd.Invoke(htmlParser);
		}


		/////////////////////////////////////////////////////////////////////////
		public void OnOpenTag(IHTMLParser htmlParser, HTMLElementOpen elementOpen, bool bSingle)
		{
			// Delegate the tag...
			if (_delOnOpenTag != null)
				_delOnOpenTag.Invoke(htmlParser, elementOpen, bSingle);
		}

		/////////////////////////////////////////////////////////////////////////
		public void OnTextBlock(IHTMLParser htmlParser, HTMLElementText elementText)
		{
			// Delegate the text...
			if (_delOnText != null)
				_delOnText.Invoke(htmlParser, elementText);
		}

		/////////////////////////////////////////////////////////////////////////
		public void OnCloseTag(IHTMLParser htmlParser, HTMLElementClose elementClose)
		{
			// Delegate the tag...
			if (_delOnCloseTag != null)
				_delOnCloseTag.Invoke(htmlParser, elementClose);
		}

		/////////////////////////////////////////////////////////////////////////
		public void OnDirective(IHTMLParser htmlParser, HTMLElementText elementText)
		{
			// Delegate the text...
			if (_delOnDirective != null)
				_delOnDirective.Invoke(htmlParser, elementText);
		}

		/////////////////////////////////////////////////////////////////////////
		public void OnComment(IHTMLParser htmlParser, HTMLElementText elementText)
		{
			// Delegate the text...
			if (_delOnComment != null)
				_delOnComment.Invoke(htmlParser, elementText);
		}


		/////////////////////////////////////////////////////////////////////////
		private readonly Action<IHTMLParser> _delOnBegin;
		/// <summary>
		/// These readonly fields can only be assigned in the constructor, so the set of routed
		/// handlers is fixed once the relay is built.
		/// </summary>
		private readonly Action<IHTMLParser, HTMLElementOpen, bool> _delOnOpenTag;
		private readonly Action<IHTMLParser, HTMLElementClose> _delOnCloseTag;
		/// <summary>
		/// These three share one signature but are kept as separate fields, so directive, comment
		/// and text callbacks each reach only their own handlers.
		/// </summary>
		private readonly Action<IHTMLParser, HTMLElementText> _delOnDirective,
		                                                      _delOnComment,
		                                                      _delOnText;
		private readonly Action<IHTMLParser> _delOnEnd;
	}
}
