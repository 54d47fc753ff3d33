/*
 * Lets any type expose the XMLElement it holds through one read-only property.
 */
using WelmeLio.Core.WEB.Markup.XML.Elements;

namespace WelmeLio.Core.WEB.Markup.XML.Interface {
	public interface IElementWrapper
	{
		XMLElement					Element										{ get; }
	}
}
