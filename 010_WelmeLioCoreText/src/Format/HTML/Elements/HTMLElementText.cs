/*
 * A leaf element holding text, a comment, a directive or an XML processing instruction, which
 * renders itself back to markup according to its structure type.
 */
using WelmeLio.Core.Text.Format.Markup.Elements;
using System.Linq;
using System.Text;

namespace WelmeLio.Core.Text.Format.HTML.Elements
{
	public class HTMLElementText : HTMLElement
	{
		public	HTMLElementText(string strContent) : base(StructureType.Text, strContent)
		{
		}

		public	HTMLElementText(StructureType structTag, string strContent) : base(structTag, strContent)
		{
		}

		internal HTMLElementText(StructureType structTag, string strName, string strContent) : base(structTag,strName,strContent)
		{
		}

		/// <summary>
		/// Private, so within this class only Clone uses it.
		/// </summary>
		private HTMLElementText(HTMLElementText elementCopy) : base(elementCopy)
		{
		}

		public	override HTMLElement	Clone()
		{
			return	new HTMLElementText(this);
		}

		/// <summary>
		/// Writes markup for the four handled structure types; the XML form gets a space before the
		/// content only when content is non-empty, and any other structure appends nothing.
		/// </summary>
		protected	override	void	AppendMarkUp(System.Text.StringBuilder stringBuilder)
		{
			switch(Structure)
			{
				case StructureType.Directive:
					stringBuilder.Append("<!");
					stringBuilder.Append(Content);
					stringBuilder.Append(">");
					break;
				case StructureType.Xml:
					stringBuilder.Append("<?");
					stringBuilder.Append(Name);
					if(!string.IsNullOrEmpty(Content))
					{
						stringBuilder.Append(" ");
						stringBuilder.Append(Content);
					}
					stringBuilder.Append("?>");
					break;
				case StructureType.Comment:
					stringBuilder.Append("<!--");
					stringBuilder.Append(Content);
					stringBuilder.Append("-->");
					break;
				case StructureType.Text:
					stringBuilder.Append(Content);
					break;
			}
		}
	}
}
