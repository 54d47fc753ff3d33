/*
 * Open or self-closing tag element. Its attribute text is held as Content and parsed into a
 * ParameterBag only when first asked for. It writes itself as "<name attrs>" or "<name attrs/>",
 * and CreateClose builds the close element that points back at it.
 */
using System;
using System.Text;
using WelmeLio.Core.WEB.Common;
using WelmeLio.Core.WEB.Extensions;
using WelmeLio.Core.WEB.Markup.ML.Elements;

namespace WelmeLio.Core.WEB.Markup.XML.Elements
{
	public class XMLElementOpen : XMLElement
	{
		ParameterBag _elementParams;

		public XMLElementOpen(StructureType structTag, String tagID) :
			base(structTag, tagID, String.Empty)
		{
		}

		internal XMLElementOpen(StructureType structTag, String tagID, String strContent) :
			base(structTag, tagID, strContent)
		{
		}

		XMLElementOpen(XMLElementOpen elementCopy) : base(elementCopy)
		{
			if (elementCopy._elementParams != null)
			{
				// Copies the bag rather than sharing it, so edits to a clone's parameters stay in
				// the clone.
				_elementParams = new ParameterBag(elementCopy._elementParams);
			}
		}
		
		public ParameterBag ParsedParamters
		{
			get
			{
				// Parsed once and then cached, so once the bag exists, later markup is written
				// from the bag and not from Content.
				if (_elementParams == null)
				{
					_elementParams = new ParameterBag();
					_elementParams.SetFromHTMLParams(this.Content);
				}
				return _elementParams;
			}
		}

		public bool IsSingle
		{
			get
			{
				return Structure == StructureType.TagSingle;
			}
		}

		public int CloseSize
		{
			get
			{
				// The length of "</" + name + ">", so a tag named div gives 3 + 3 = 6, and a
				// self-closing tag gives 0.
				return IsSingle ? 0 : (Name.Length + 3);
			}
		}

		public override XMLElement Clone()
		{
			return new XMLElementOpen(this);
		}

		public XMLElementClose CreateClose()
		{
			return new XMLElementClose(StructureType.TagClose, Name, this);
		}

		protected override void AppendMarkUp(StringBuilder stringBuilder)
		{
			stringBuilder.Append("<");
			stringBuilder.Append(Name);
			if (HaveParameters() )
			{
				stringBuilder.Append(" ");
				ParsedParamters.CompileToHTMLParams(stringBuilder);
			}
			if (IsSingle)
			{
				stringBuilder.Append("/");
			}
			stringBuilder.Append(">");
		}

		bool HaveParameters()
		{
			if (_elementParams == null)
			{
				// Before the bag is built, any non-empty Content counts as parameters, so writing
				// markup doesn't force a parse when there is nothing to parse.
				return !string.IsNullOrEmpty(Content);
			}
			return _elementParams.Count != 0;
		}
	}
}
