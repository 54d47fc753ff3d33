/*
 * Close-tag element written as "</name>", optionally linked to the open tag it closes so callers
 * can check the match with HasOpenTag.
 */
using System;
using System.Text;
using WelmeLio.Core.WEB.Markup.ML.Elements;

namespace WelmeLio.Core.WEB.Markup.XML.Elements
{
	public class XMLElementClose : XMLElement
	{
		private XMLElementOpen _elementOpen;

		internal XMLElementClose(StructureType structTag, String tagID) :
			base(structTag, tagID, String.Empty)
		{
		}

		/// <summary>
		/// The name argument here is not stored, and the content is always empty.
		/// </summary>
		internal XMLElementClose(StructureType structTag, String tagID, String strName) :
			base(structTag, tagID, String.Empty)
		{
		}

		internal XMLElementClose(StructureType structTag, String tagID, XMLElementOpen elementOpen) :
			base(structTag, tagID, String.Empty)
		{
			_elementOpen = elementOpen;
		}

		private XMLElementClose(XMLElementClose elementCopy) : base(elementCopy)
		{
			_elementOpen = elementCopy._elementOpen;
		}

		public XMLElementOpen OpenTag
		{
			get { return _elementOpen; }
			internal set { _elementOpen = value; }
		}

		public override XMLElement Clone()
		{
			return new XMLElementClose(this);
		}
		
		public bool HasOpenTag()
		{
			return _elementOpen != null;
		}

		/// <summary>
		/// Only the name is written and content is ignored, so a close tag named div becomes
		/// "&lt;/div&gt;".
		/// </summary>
		protected override void AppendMarkUp(StringBuilder stringBuilder)
		{
			stringBuilder.Append("</");
			stringBuilder.Append(this.Name);
			stringBuilder.Append(">");
		}
	}
}
