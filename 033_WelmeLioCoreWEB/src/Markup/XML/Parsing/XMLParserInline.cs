using WelmeLio.Core.WEB.Markup.ML.Elements;
using WelmeLio.Core.WEB.Markup.ML.Parser;
using WelmeLio.Core.WEB.Markup.XML.Elements;

namespace WelmeLio.Core.WEB.Markup.XML.Parsing
{
	/// <summary>
	/// XML Parser
	/// The parser creates a general document tree into which all text block are tokenized and places into a well formed
	/// structure. If the XML being parsed is malformed, then it is possible that the parsing will incompletely process
	/// </summary>
	public class XMLParserInline : MarkUpParser<XMLElement>
	{
		/// <summary>
		/// Parses without a tag stack, so close tags never get an OpenTag and no unwinding happens
		/// on malformed input.
		/// </summary>
		public XMLParserInline()
		{
		}

		/// <summary>
		/// Same mapping as XMLParser.CreateElement except close tags are not linked to their open
		/// tag.
		/// </summary>
		protected override XMLElement CreateElement(StructureType structTag, string strName, string strContent)
		{
			switch (structTag)
			{
				case StructureType.TagOpen:
				case StructureType.TagSingle:
					return new XMLElementOpen(structTag, strName, strContent);
				case StructureType.TagClose:
					return new XMLElementClose(structTag, strName, strContent);
				case StructureType.Xml:
				case StructureType.Directive:
					return new XMLElementText(structTag, strName, strContent);
				default:
					return new XMLElementText(structTag, strContent);
			}
		}

		protected override void PreProcessElement(XMLElement elementProcess)
		{
			// No special treatment
		}

		protected override void PostProcessElement(XMLElement elementProcess)
		{
			if (elementProcess is XMLElementOpen)
			{
			}
		}
	}
}
