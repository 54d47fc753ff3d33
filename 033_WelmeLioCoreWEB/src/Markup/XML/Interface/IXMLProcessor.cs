/*
 * Callback contract driven by a parser: begin and end hooks bracket the per-element callbacks.
 * Each callback receives the parser so a handler can read its state.
 */
using WelmeLio.Core.WEB.Markup.XML.Elements;

namespace WelmeLio.Core.WEB.Markup.XML.Interface {
	public interface IXMLProcessor
	{
		void						OnBegin(IXMLParser htmlParser);
		void						OnEnd(IXMLParser htmlParser);
		void						OnOpenTag(IXMLParser htmlParser, XMLElementOpen elementOpen, bool bSingle);
		void						OnTextBlock(IXMLParser htmlParser, XMLElementText elementText);
		void						OnCloseTag(IXMLParser htmlParser, XMLElementClose elementClose);
		/// <summary>
		/// Directives and comments arrive as XMLElementText, the same type as text blocks.
		/// </summary>
		void						OnDirective(IXMLParser htmlParser, XMLElementText elementText);
		void						OnComment(IXMLParser htmlParser, XMLElementText elementText);
	}
}
