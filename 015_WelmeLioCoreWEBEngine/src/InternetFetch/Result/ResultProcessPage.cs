using WelmeLio.Core.WEB.Markup.HTML;

using WelmeLio.Core.WEBEngine.InternetFetch.ResourceRead;

using WelmeLio.Core.WEB.Markup.HTML.Interface;
using WelmeLio.Core.WEB.Common.MIMETypes;
using WelmeLio.Core.WEB.Extensions;
using WelmeLio.Core.WEB.Markup.HTML.Elements;

namespace WelmeLio.Core.WEBEngine.InternetFetch.Result
{
	/// <summary>
	/// Represents a result representing a structured web document
	/// </summary>
	public abstract class ResultProcessPage : ResultFetch, IHTMLProcessor
	{
		/// <summary>
		/// The relay target
		/// </summary>
		private IHTMLProcessor _htmlProcessor;

		/// <summary>
		/// Create result
		/// </summary>
		/// <param name="strURL"></param>
		protected ResultProcessPage(string strURL)
			: base(strURL) { }
		/// <summary>
		/// Create the result
		/// </summary>
		/// <param name="strURL"></param>
		/// <param name="htmlProcessor"></param>
		protected ResultProcessPage(string strURL, IHTMLProcessor htmlProcessor)
			: base(strURL)
		{
			// The relay is optional; a null processor means events stop at this result.
			_htmlProcessor = htmlProcessor;
		}
		/// <summary>
		/// Retrieve the relay link
		/// </summary>
		public IHTMLProcessor Relay
		{
			get { return _htmlProcessor; }
			protected set { _htmlProcessor = value; }
		}
		/// <summary>
		/// The beginning has been discovered
		/// </summary>
		/// <param name="htmlParser"></param>
		protected abstract void OnBegin(IHTMLParser htmlParser);
		/// <summary>
		/// The end of the document has been detected
		/// </summary>
		/// <param name="htmlParser"></param>
		protected abstract void OnEnd(IHTMLParser htmlParser);
		/// <summary>
		/// An open tag has been detected
		/// </summary>
		/// <param name="htmlParser"></param>
		/// <param name="elementOpen"></param>
		/// <param name="bSingle"></param>
		protected abstract void OnOpenTag(IHTMLParser htmlParser, HTMLElementOpen elementOpen, bool bSingle);
		/// <summary>
		/// Raised when a block element has been detected
		/// </summary>
		/// <param name="htmlParser"></param>
		/// <param name="elementText"></param>
		protected abstract void OnTextBlock(IHTMLParser htmlParser, HTMLElementText elementText);
		/// <summary>
		/// A close tag has been detected
		/// </summary>
		/// <param name="htmlParser"></param>
		/// <param name="elementClose"></param>
		protected abstract void OnCloseTag(IHTMLParser htmlParser, HTMLElementClose elementClose);
		/// <summary>
		/// A directive has been detected
		/// </summary>
		/// <param name="htmlParser"></param>
		/// <param name="elementText"></param>
		protected abstract void OnDirective(IHTMLParser htmlParser, HTMLElementText elementText);
		/// <summary>
		/// A comment section has been detected
		/// </summary>
		/// <param name="htmlParser"></param>
		/// <param name="elementText"></param>
		protected abstract void OnComment(IHTMLParser htmlParser, HTMLElementText elementText);
		/// <summary>
		/// The beginning has been discovered
		/// </summary>
		/// <param name="htmlParser"></param>
		void IHTMLProcessor.OnBegin(IHTMLParser htmlParser)
		{
			// Each event goes to this result's own handler first and only then to the relay, so
			// the relay sees any state the handler has changed.
			OnBegin(htmlParser);

			// The relay is read on each event, so a change through the Relay setter during parsing
			// takes effect from the next event.
			if (_htmlProcessor != null)
				_htmlProcessor.OnBegin(htmlParser);
		}
		/// <summary>
		/// The end of the document has been detected
		/// </summary>
		/// <param name="htmlParser"></param>
		void IHTMLProcessor.OnEnd(IHTMLParser htmlParser)
		{
			OnEnd(htmlParser);

			if (_htmlProcessor != null)
				_htmlProcessor.OnEnd(htmlParser);
		}
		/// <summary>
		/// An open tag has been detected
		/// </summary>
		/// <param name="htmlParser"></param>
		/// <param name="elementOpen"></param>
		/// <param name="bSingle"></param>
		void IHTMLProcessor.OnOpenTag(IHTMLParser htmlParser, HTMLElementOpen elementOpen, bool bSingle)
		{
			// bSingle is passed through unchanged, so the relay sees self-closing tags the same
			// way.
			OnOpenTag(htmlParser, elementOpen, bSingle);

			if (_htmlProcessor != null)
				_htmlProcessor.OnOpenTag(htmlParser, elementOpen, bSingle);
		}
		/// <summary>
		/// Raised when a block element has been detected
		/// </summary>
		/// <param name="htmlParser"></param>
		/// <param name="elementText"></param>
		void IHTMLProcessor.OnTextBlock(IHTMLParser htmlParser, HTMLElementText elementText)
		{
			OnTextBlock(htmlParser, elementText);

			if (_htmlProcessor != null)
				_htmlProcessor.OnTextBlock(htmlParser, elementText);
		}
		/// <summary>
		/// A close tag has been detected
		/// </summary>
		/// <param name="htmlParser"></param>
		/// <param name="elementClose"></param>
		void IHTMLProcessor.OnCloseTag(IHTMLParser htmlParser, HTMLElementClose elementClose)
		{
			OnCloseTag(htmlParser, elementClose);

			if (_htmlProcessor != null)
				_htmlProcessor.OnCloseTag(htmlParser, elementClose);
		}
		/// <summary>
		/// A directive has been detected
		/// </summary>
		/// <param name="htmlParser"></param>
		/// <param name="elementText"></param>
		void IHTMLProcessor.OnDirective(IHTMLParser htmlParser, HTMLElementText elementText)
		{
			OnDirective(htmlParser, elementText);

			if (_htmlProcessor != null)
				_htmlProcessor.OnDirective(htmlParser, elementText);
		}
		/// <summary>
		/// A comment section has been detected
		/// </summary>
		/// <param name="htmlParser"></param>
		/// <param name="elementText"></param>
		void IHTMLProcessor.OnComment(IHTMLParser htmlParser, HTMLElementText elementText)
		{
			// If the local handler throws, the relay is not told of this event.
			OnComment(htmlParser, elementText);

			if (_htmlProcessor != null)
				_htmlProcessor.OnComment(htmlParser, elementText);
		}
	}
}
