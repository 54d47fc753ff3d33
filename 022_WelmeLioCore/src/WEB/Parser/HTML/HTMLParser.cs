/*
 * Builds HTML Element objects for the MarkUpParser base class and keeps open tags on an
 * ElementStack so close tags can be linked to their openers. Tag names are mapped to TagID through
 * an EnumCache whose fallback is TagID.Unknown; GetUnknowTags reports from that cache.
 * CreateElement links a close element to its matching open element, PreProcessElement pushes open
 * elements that expect a close, and PostProcessElement unwinds the stack by ID for close elements.
 */
using System;

namespace WelmeLio.Core.WEB.Parser.HTML
{
	//----------------------------------
	//----------------------------------
	public class HTMLParser : MarkUpParser<Element>
	{
		readonly ElementStack _tagStack;
		readonly WelmeLio.Core.Common.EnumCache<TagID> _tagIDCache;
		//----------------------------------
		//----------------------------------
		public HTMLParser()
		{
			_tagStack = new ElementStack();
			// TagID.Unknown is the value the cache returns for names it cannot map.
			_tagIDCache = new WelmeLio.Core.Common.EnumCache<TagID> (TagID.Unknown);
		}
		//----------------------------------
		//----------------------------------
		public ElementStack TagStack
		{
			get
			{
				return (_tagStack);
			}
		}
		//----------------------------------
		//----------------------------------
		public String GetUnknowTags()
		{
			return (_tagIDCache.GetUnkownTags());
		}
		//----------------------------------
		// Parser
		//----------------------------------
		protected override Element CreateElement(StructureType structTag, String strName, String strContent)
		{
			switch (structTag)
			{
				case StructureType.TagOpen:
				case StructureType.TagSingle:
					// Open and self-closed tags share ElementOpen; the structure type passed along
					// lets PreProcessElement tell them apart.
					return (new ElementOpen (structTag, _tagIDCache.Parse (strName), strName, strContent));
				case StructureType.TagClose:
				{
					var elementClose = new ElementClose (structTag, _tagIDCache.Parse (strName), strName, strContent);
					// The match is only looked up here; removing it from the stack happens in
					// PostProcessElement.
					elementClose.OpenTag = _tagStack.FindMatching (elementClose.ID);
					return (elementClose);
				}
				case StructureType.Directive:
					// Directives keep their name as well as their content, while the default case
					// below keeps content only.
					return (new ElementText (structTag, strName, strContent));
				default:
					return (new ElementText (structTag, strContent));
			}
		}
		//----------------------------------
		//----------------------------------
		protected override void PreProcessElement(Element elementProcess)
		{
			var elementOpen = elementProcess as ElementOpen;
			// Only elements whose ID expects a close tag are pushed, so void elements and
			// self-closed tags never wait for one.
			if ((elementOpen != null) && (elementOpen.Structure != StructureType.TagSingle) && (HTMLTags.HasCloseTag (elementOpen.ID)))
			{
				_tagStack.Push (elementOpen);
			}
		}
		//----------------------------------
		//----------------------------------
		protected override void PostProcessElement(Element elementProcess)
		{
			var elementClose = elementProcess as ElementClose;
			if ((elementClose != null) && elementClose.HasCloseTag())
			{
				_tagStack.PopUnwind (elementClose.ID);
			}
		}
	}
}
