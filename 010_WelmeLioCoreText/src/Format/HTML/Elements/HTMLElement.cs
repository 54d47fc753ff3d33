using System;
using System.Text;
using WelmeLio.Core.WEB.Common;
using WelmeLio.Core.WEB.Extensions;
using WelmeLio.Core.WEB.Markup.HTML.Common;
using WelmeLio.Core.WEB.Markup.HTML.Constant;
using WelmeLio.Core.WEB.Markup.HTML.Document.Interface;
using WelmeLio.Core.WEB.Markup.ML.Elements;

namespace WelmeLio.Core.WEB.Markup.HTML.Elements
{
    /// <summary>
    /// Base class for all HTML elements. Each new element gets a process-wide ID, and copies keep
    /// the ID of their source, so a clone or morph is still identifiable as the same element.
    /// </summary>
    public abstract class HTMLElement : MarkUpElement, IIdentifiable
    {
        private readonly ulong   _ulngID;
        private readonly TagID   _tagID;
        /// <summary>
        /// Shared counter for every instance, guarded in NextID. The first ID handed out is 0.
        /// </summary>
        private static   ulong   s_ulngIDNext;

        public abstract HTMLElement Clone();

        protected abstract void AppendMarkUp(StringBuilder stringBuilder);

        protected HTMLElement(StructureType structTag, string strContent)
            : base(structTag, strContent)
        {
            _ulngID = NextID();
        }

        protected HTMLElement(StructureType structTag, string strName, string strContent)
            : base(structTag, strName, strContent)
        {
            _ulngID = NextID();
        }

        protected HTMLElement(StructureType structTag, TagID tagID, string strName, string strContent)
            : base(structTag, strName, strContent)
        {
            _ulngID = NextID();
            _tagID  = tagID;
        }

        /// <summary>
        /// Used by Morph: the copy keeps the original ID but takes the new tag.
        /// </summary>
        protected HTMLElement(HTMLElement elementCopy, TagID tagID)
            : base(elementCopy)
        {
            _ulngID = elementCopy._ulngID;
            _tagID  = tagID;
        }

        protected HTMLElement(HTMLElement elementCopy)
            : base(elementCopy)
        {
            _ulngID = elementCopy._ulngID;
            _tagID  = elementCopy._tagID;
        }

        public ulong ID { get { return _ulngID; } }

        public TagID NameID { get { return _tagID; } }

        public override String ToString()
        {
            return ToMarkUp();
        }

        public string ToMarkUp()
        {
            StringBuilder stringBuilder = new StringBuilder();

            AppendMarkUp(stringBuilder);

            return stringBuilder.ToString();
        }

        /// <summary>
        /// Locks on the type object so concurrent constructors never get the same ID. The ulong
        /// counter would wrap only after 2^64 elements.
        /// </summary>
        internal static ulong NextID()
        {
            lock(typeof(HTMLElement))
            { 
                ulong ulngRetVal = s_ulngIDNext;
                          s_ulngIDNext++;

                return ulngRetVal;
            }
        }
    }

    /*
     <div></div>
     */
    public class HTMLElementClose : HTMLElement
    {
        private HTMLElementOpen _elementOpen;

        public HTMLElementClose(TagID tagID)                  
            : base(StructureType.TagClose, tagID, tagID.ToString(), String.Empty)
        {}

        internal HTMLElementClose(StructureType structTag, TagID tagID)
            : base(structTag, tagID, tagID.ToString(), String.Empty)
        {}

        internal HTMLElementClose(StructureType structTag, TagID tagID, string strName)
            : base(structTag, tagID, strName, String.Empty)
        {}
        internal HTMLElementClose(StructureType structTag, TagID tagID, string strName, string strContent)
            : base(structTag, tagID, strName, strContent)
        {}
        /// <summary>
        /// Close tag that keeps a link to its open tag, as CreateClose produces.
        /// </summary>
        internal HTMLElementClose(StructureType structTag, TagID tagID, string strName, HTMLElementOpen elementOpen)
            : base(structTag, tagID, strName, String.Empty)
        {
            _elementOpen = elementOpen;
        }

        private HTMLElementClose(HTMLElementClose elementCopy)
            : base(elementCopy)
        {
            _elementOpen = elementCopy._elementOpen;
        }

        private HTMLElementClose(HTMLElementClose elementCopy, TagID tagID)
            : base(elementCopy, tagID)
        {
            _elementOpen = elementCopy._elementOpen;
        }
        
        public HTMLElementOpen OpenTag
        { 
            get { return _elementOpen; }
            internal set { _elementOpen = value; }
        }

        public override HTMLElement Clone()
        {
            return new HTMLElementClose(this);
        }

        public HTMLElementClose Morph(TagID tagID)
        {
            return new HTMLElementClose(this, tagID);
        }

        public HTMLElementClose Morph(TagID tagID, HTMLElementOpen elementOpen)
        {
            // The object initializer can set the private field because it runs inside the class.
            return new HTMLElementClose(this, tagID) { _elementOpen = elementOpen };
        }

        public bool HasOpenTag()
        {
            return _elementOpen != null;
        }

        protected override void AppendMarkUp(StringBuilder stringBuilder)
        {
            stringBuilder.Append("</");
            // Writes the tag enum's name, not the Name string, so the output follows NameID.
            stringBuilder.Append(NameID);
            stringBuilder.Append(">");
        }
    }

    /*
     <div>
     Some content... 
     </div>
     */
    /// <summary>
    /// Represents an HTML open tag element, including optional parameters such as attributes.
    /// </summary>
    public class HTMLElementOpen : HTMLElement
    {
        private ParameterBag _elementParams;

        /// <summary>
        /// Initializes a new instance of the <see cref="HTMLElementOpen"/> class.
        /// </summary>
        /// <param name="tagID">The HTML tag identifier.</param>
        public HTMLElementOpen(TagID tagID) 
            : base(StructureType.TagOpen, tagID, String.Empty, String.Empty)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="HTMLElementOpen"/> class.
        /// </summary>
        /// <param name="structTag">The structure type of the tag.</param>
        /// <param name="tagID">The HTML tag identifier.</param>
        public HTMLElementOpen(StructureType structTag, TagID tagID)
            : base(structTag, tagID, String.Empty, String.Empty)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="HTMLElementOpen"/> class.
        /// </summary>
        /// <param name="structTag">The structure type of the tag.</param>
        /// <param name="tagID">The HTML tag identifier.</param>
        /// <param name="strName">The name of the tag.</param>
        /// <param name="strContent">The content of the tag.</param>
        internal HTMLElementOpen(StructureType structTag, TagID tagID, string strName, string strContent)
            : base(structTag, tagID, strName, strContent)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="HTMLElementOpen"/> class as a copy of another <see cref="HTMLElementOpen"/>.
        /// </summary>
        /// <param name="elementCopy">The element to copy.</param>
        private HTMLElementOpen(HTMLElementOpen elementCopy)
            : base(elementCopy)
        {
            if (elementCopy._elementParams != null)
            {
                _elementParams = new ParameterBag(elementCopy._elementParams);
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="HTMLElementOpen"/> class as a copy of another <see cref="HTMLElementOpen"/> and assigns a new tag ID.
        /// </summary>
        /// <param name="elementCopy">The element to copy.</param>
        /// <param name="tagID">The new HTML tag identifier.</param>
        private HTMLElementOpen(HTMLElementOpen elementCopy, TagID tagID)
            : base(elementCopy, tagID)
        {
            if (elementCopy._elementParams != null)
            {
                _elementParams = new ParameterBag(elementCopy._elementParams);
            }
        }

        /// <summary>
        /// Gets the parsed parameters of the HTML element.
        /// </summary>
        public ParameterBag ParsedParameters
        {
            // Parameters are parsed lazily from Content on first access. After that the bag is the
            // source of truth, and Content is no longer read for markup.
            get
            {
                if (_elementParams == null)
                {
                    _elementParams = new ParameterBag();
                    _elementParams.SetFromHTMLParams(Content);
                }

                return _elementParams;
            }
        }

        /// <summary>
        /// Gets a value indicating whether the HTML element is a single tag (e.g., <img />).
        /// </summary>
        public bool IsSingle
        {
            // A tag is single when it was parsed as self-closing or when its tag type has no close
            // tag, as with img.
            get { return Structure == StructureType.TagSingle || !TagFormat.HasClose(NameID); }
        }

        /// <summary>
        /// Gets the size of the closing tag if applicable.
        /// </summary>
        public int CloseSize
        {
            get
            {
                if (IsSingle)
                {
                    return 0;
                }

                // The extra 3 counts "</" and ">". For example, for "div" that gives 3 + 3 = 6,
                // the length of "</div>". It uses NameID, which is what the close markup writes.
                return NameID.ToString().Length + 3;
            }
        }

        /// <summary>
        /// Creates a clone of the current <see cref="HTMLElementOpen"/> instance.
        /// </summary>
        /// <returns>A cloned <see cref="HTMLElementOpen"/> instance.</returns>
        public override HTMLElement Clone()
        {
            return new HTMLElementOpen(this);
        }

        /// <summary>
        /// Creates a new <see cref="HTMLElementOpen"/> with the specified tag ID.
        /// </summary>
        /// <param name="tagID">The new HTML tag identifier.</param>
        /// <returns>A new <see cref="HTMLElementOpen"/> instance.</returns>
        public HTMLElementOpen Morph(TagID tagID)
        {
            // Morph copies the parameter bag, so changes to the morphed element never reach the
            // source element.
            return new HTMLElementOpen(this, tagID);
        }

        /// <summary>
        /// Creates a closing tag element for the current open tag element.
        /// </summary>
        /// <returns>An <see cref="HTMLElementClose"/> instance that closes the current tag.</returns>
        public HTMLElementClose CreateClose()
        {
            return new HTMLElementClose(StructureType.TagClose, NameID, Name, this);
        }

        /// <summary>
        /// Appends the markup representation of this element to the provided <see cref="StringBuilder"/>.
        /// </summary>
        /// <param name="stringBuilder">The <see cref="StringBuilder"/> to append the markup to.</param>
        protected override void AppendMarkUp(StringBuilder stringBuilder)
        {
            stringBuilder.Append("<");
            stringBuilder.Append(NameID);

            if (HaveParameters())
            {
                stringBuilder.Append(" ");
                ParsedParameters.CompileToHTMLParams(stringBuilder);
            }

            if (IsSingle)
            {
                stringBuilder.Append("/");
            }

            stringBuilder.Append(">");
        }

        /// <summary>
        /// Determines whether the current element has parameters.
        /// </summary>
        /// <returns><c>true</c> if the element has parameters; otherwise, <c>false</c>.</returns>
        private bool HaveParameters()
        {
            // Before the bag exists, any raw content counts as parameters. Once it exists, only a
            // non-empty bag does, so clearing every parameter drops the leading space as well.
            if (_elementParams == null)
            {
                return !string.IsNullOrEmpty(Content);
            }

            if (_elementParams.Count == 0)
            {
                return false;
            }

            return true;
        }
    }
}
