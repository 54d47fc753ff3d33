/*
 * Element for any non-tag node: text, the "<?name ...?>" declaration, a "<!...>" directive or a
 * "<!--...-->" comment. The Structure value picks the wrapper written around Content.
 */
using System;
using System.Text;
using WelmeLio.Core.WEB.Markup.ML.Elements;

namespace WelmeLio.Core.WEB.Markup.XML.Elements
{
	public class XMLElementText : XMLElement
	{
		internal XMLElementText(string strContent) :
			base(StructureType.Text, strContent)
		{
		}

		internal XMLElementText(StructureType structTag, string strContent) :
			base(structTag, strContent)
		{
		}

		internal XMLElementText(StructureType structTag, string strName, string strContent) :
			base(structTag, strName, strContent)
		{
		}

		XMLElementText(XMLElementText elementCopy) : base(elementCopy)
		{
		}

		public override XMLElement Clone()
		{
			return new XMLElementText(this);
		}

		protected override void AppendMarkUp(StringBuilder stringBuilder)
		{
			switch (this.Structure)
			{
				case StructureType.Xml:
					stringBuilder.Append("<?");
					stringBuilder.Append(this.Name);
					// With empty content, the declaration is written as "<?name?>" with no
					// trailing space.
					if (!String.IsNullOrEmpty(Content))
					{
						stringBuilder.Append(" ");
						stringBuilder.Append(Content);
					}
					stringBuilder.Append("?>");
					break;
				// Directives write Content alone and ignore Name, so Content "DOCTYPE html" gives
				// "<!DOCTYPE html>".
				case StructureType.Directive:
					stringBuilder.Append("<!");
					stringBuilder.Append(Content);
					stringBuilder.Append(">");
					break;
				case StructureType.Comment:
					stringBuilder.Append("<!--");
					stringBuilder.Append(Content);
					stringBuilder.Append("-->");
					break;
				// Text is written as is, and a Structure with no case here writes nothing.
				case StructureType.Text:
					stringBuilder.Append(Content);
					break;
			}
		}
	}
}
