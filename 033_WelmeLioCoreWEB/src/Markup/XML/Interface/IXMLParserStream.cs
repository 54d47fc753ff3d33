/*
 * Extends IXMLParser with a read-only position into the source being parsed.
 */
namespace WelmeLio.Core.WEB.Markup.XML.Interface {
	public interface IXMLParserStream : IXMLParser
	{
		int										SourcePosition					{ get; }
	}
}
