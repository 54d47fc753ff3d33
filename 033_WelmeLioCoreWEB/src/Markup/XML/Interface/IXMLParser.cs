/*
 * Exposes a parser's element count and its IElementStack of tags, both read-only.
 */
namespace WelmeLio.Core.WEB.Markup.XML.Interface {
	public interface IXMLParser {
		int										ElementCount				{ get; }
		IElementStack							TagStack					{ get; }
	}
}
