/*
 * Passes every parser event unchanged to the wrapped processor; when that processor is null, each
 * event is ignored and the filter acts as a sink that discards input.
 */
using WelmeLio.Core.WEB.Markup.HTML.Elements;
using WelmeLio.Core.WEB.Markup.HTML.Interface;

namespace WelmeLio.Core.WEB.Markup.HTML.PipeLine
{
	public class FilterEmpty : IHTMLProcessor
	{
		private readonly IHTMLProcessor				_htmlProcessor;

		public FilterEmpty						( IHTMLProcessor htmlProcessor )
		{
			_htmlProcessor = htmlProcessor;
		}
		/// <summary>
		/// Returns the wrapped processor so a caller can reach the next stage of the chain.
		/// </summary>
		public IHTMLProcessor Output
		{
			get { return _htmlProcessor; }
		}
		public void OnBegin						( IHTMLParser htmlParser )
		{
			// Each handler repeats the null check because the constructor accepts a null
			// processor.
			if (_htmlProcessor != null) _htmlProcessor.OnBegin(htmlParser);
		}
		public void OnEnd						( IHTMLParser htmlParser )
		{
			if (_htmlProcessor != null) _htmlProcessor.OnEnd(htmlParser);
		}
		public void OnOpenTag					( IHTMLParser htmlParser, HTMLElementOpen elementOpen, bool bSingle )
		{
			if (_htmlProcessor != null) _htmlProcessor.OnOpenTag(htmlParser, elementOpen, bSingle);
		}
		public void OnTextBlock					( IHTMLParser htmlParser, HTMLElementText elementText )
		{
			if (_htmlProcessor != null) _htmlProcessor.OnTextBlock(htmlParser, elementText);
		}
		public void OnCloseTag					( IHTMLParser htmlParser, HTMLElementClose elementClose )
		{
			if (_htmlProcessor != null) _htmlProcessor.OnCloseTag(htmlParser, elementClose);
		}
		public void OnDirective					( IHTMLParser htmlParser, HTMLElementText elementText )
		{
			if (_htmlProcessor != null) _htmlProcessor.OnDirective(htmlParser, elementText);
		}
		public void OnComment					( IHTMLParser htmlParser, HTMLElementText elementText )
		{
			if (_htmlProcessor != null) _htmlProcessor.OnComment(htmlParser, elementText);
		}
	}
}
