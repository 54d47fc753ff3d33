using WelmeLio.Core.WEB.Markup.HTML.Common;
using WelmeLio.Core.WEB.Markup.HTML.Constant;

namespace WelmeLio.Core.WEB.Markup.HTML.Elements
{
    /// <summary>
    ///     A class to identify a HTML element
    /// </summary>
    public class ElementIdentifier
    {
        /// <summary>
        ///     The tag ID to match on
        /// </summary>
        private readonly TagID _tagID;

        /// <summary>
        ///     The element index to match on
        /// </summary>
        private int? _elementIndex;

        /// <summary>
        ///     The attribute name to match on
        /// </summary>
        private string _attributeName;

        /// <summary>
        ///     The attribute value to match on
        /// </summary>
        private string _attributeValue;

        /// <summary>
        ///     Creates a new ElementIdentifier with the given <see cref="TagID" />
        /// </summary>
        /// <param name="tagID">
        ///     The <see cref="TagID" />
        /// </param>
        public ElementIdentifier(TagID tagID)
        {
            // Only the tag ID is fixed at construction; attribute name, attribute value and index
            // start as null and are set through the properties.
            _tagID = tagID;
        }

        /// <summary>
        ///     Copy Constructor
        /// </summary>
        /// <param name="elementCopy">
        ///     The element to copy
        /// </param>
        public ElementIdentifier(ElementIdentifier elementCopy)
        {
            _tagID = elementCopy._tagID;
            _elementIndex = elementCopy._elementIndex;
            _attributeName = elementCopy._attributeName;
            _attributeValue = elementCopy._attributeValue;
        }

        /// <summary>
        ///     Gets the <see cref="TagID" />
        /// </summary>
        public TagID NameID => _tagID;

        /// <summary>
        ///     Gets or sets the index
        /// </summary>
        public int? ElementIndex { get => _elementIndex; set => _elementIndex = value; }

        /// <summary>
        ///     Gets or sets the attribute name
        /// </summary>
        public string AttributeName { get => _attributeName; set => _attributeName = value; }

        /// <summary>
        ///     Gets or sets the attribut value
        /// </summary>
        public string AttributeValue { get => _attributeValue; set => _attributeValue = value; }

        /// <summary>
        ///     A method to match based upon the attributes on the element
        /// </summary>
        /// <param name="htmlElement">
        ///     The element to perform checks on
        /// </param>
        /// <returns>
        ///     *true* if the element is a match, *false* otherwise
        /// </returns>
        public bool IsMatch(HTMLElementOpen htmlElement)
        {
            // null pointer, we need to ensure that we have a valid element
            if (htmlElement == null)
            {
                return false;
            }

            // if the name ID doesn't match, lets return false
            if (htmlElement.NameID != _tagID)
            {
                return false;
            }

            // lets check to see if the attribute is valid
            if (!string.IsNullOrEmpty(_attributeName) && string.Equals(htmlElement.ParsedParameters[_attributeName], _attributeValue, System.StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }

            // Tag matches but no attribute rule was set or the attribute value differed.
            return false;
        }

        /// <summary>
        ///     A method to match based upon the attributes on the element and the current index
        /// </summary>
        /// <param name="htmlElement">
        ///     The element to perform checks on
        /// </param>
        /// <param name="index">
        ///     The current index
        /// </param>
        /// <returns>
        ///     *true* if the element is a match, *false* otherwise
        /// </returns>
        public bool IsMatch(HTMLElementOpen htmlElement, int index)
        {
            // null pointer, we need to ensure that we have a valid element
            if (htmlElement == null)
            {
                return false;
            }

            // if the name ID doesn't match, lets return false
            if (htmlElement.NameID != _tagID)
            {
                return false;
            }

            // lets check to see if the attribute is valid
            if (!string.IsNullOrEmpty(_attributeName) && string.Equals(htmlElement.ParsedParameters[_attributeName], _attributeValue, System.StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }

            // lets check the index
            if (_elementIndex.HasValue && _elementIndex.Value == index)
            {
                return true;
            }

            // we should return true if the name is a match and we have no attribute or index to look for
            return string.IsNullOrEmpty(_attributeName) && !_elementIndex.HasValue;
        }
    }
}
