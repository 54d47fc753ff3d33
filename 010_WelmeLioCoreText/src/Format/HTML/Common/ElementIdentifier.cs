/*
 * Tests whether an HTML open element matches a tag ID plus optional criteria: an attribute name
 * and value, and a position index. Both IsMatch overloads reject null elements and other tags
 * first. The one-argument overload then needs the attribute test to pass. The indexed overload
 * accepts any of three cases: an attribute match, an index match, or no criteria at all. Attribute
 * values are compared ordinally and ignore case.
 */
using WelmeLio.Core.Text.Format.HTML.Constant;
using WelmeLio.Core.Text.Format.HTML.Document.Interface;
using WelmeLio.Core.Text.Format.HTML.Elements;

namespace WelmeLio.Core.Text.Format.HTML.Common
{
	public class ElementIdentifier
		{
		#region Member Data

		private readonly TagID _tagID;
		private int? _elementIndex;
		private string _attributeName;
		private string _attributeValue;

		#endregion

		public ElementIdentifier(TagID tagID)
			{
			_tagID = tagID;
			}

		public ElementIdentifier(ElementIdentifier elementCopy)
			{
			// Copies the tag together with the index and attribute criteria.
			_tagID = elementCopy._tagID;
			_elementIndex = elementCopy._elementIndex;
			_attributeName = elementCopy._attributeName;
			_attributeValue = elementCopy._attributeValue;
			}

		public TagID NameID
			{
			get { return (_tagID); }
			}

		public int? ElementIndex
			{
			get { return _elementIndex; }
			set { _elementIndex = value; }
			}

		public string AttributeName
			{
			get { return _attributeName; }
			set { _attributeName = value; }
			}

		public string AttributeValue
			{
			get { return _attributeValue; }
			set { _attributeValue = value; }
			}

		#region Matching

		public bool IsMatch(HTMLElementOpen htmlElement)
			{
			if (htmlElement == null)
				return false;

			if (htmlElement.NameID != _tagID)
				return false;

			// With no attribute name set, this overload returns false even when the tag matches.
			if (!string.IsNullOrEmpty(_attributeName)
			    && string.Equals(htmlElement.ParsedParameters[_attributeName], _attributeValue, System.StringComparison.OrdinalIgnoreCase))
				return true;

			return false;
			}

		public bool IsMatch(HTMLElementOpen htmlElement, int index)
			{
			if (htmlElement == null)
				return false;

			if (htmlElement.NameID != _tagID)
				return false;

			if (!string.IsNullOrEmpty(_attributeName)
				&& string.Equals(htmlElement.ParsedParameters[_attributeName], _attributeValue, System.StringComparison.OrdinalIgnoreCase))
				return true;

			// The index is the position the caller supplies for this element, compared to the
			// stored one.
			if (_elementIndex != null && _elementIndex.Value == index)
				return true;

			// A tag match alone is enough only when neither criterion is set; an attribute name
			// that failed to match gives false even when the index is null.
			return string.IsNullOrEmpty(_attributeName) && _elementIndex == null;
			}

		#endregion
		}
}
