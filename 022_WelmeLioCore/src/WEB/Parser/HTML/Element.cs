/*
 * Abstract element type built on MarkUpElement that adds a read-only tag identifier, plus a text
 * element whose constructors never supply one.
 */
namespace WelmeLio.Core.WEB.Parser.HTML
{
    public abstract class Element : MarkUpElement
    {
        #region Variables

        /// <summary>
        /// Assigned only by the constructor that takes a TagID; the other constructors leave it at
        /// the default value of TagID.
        /// </summary>
        private readonly TagID _tagID;

        #endregion Variables

        protected Element(StructureType structTag, string strContent) : base(structTag, strContent)
        {
        }

        protected Element(StructureType structTag, string strName, string strContent) : base(structTag, strName, strContent)
        {
        }

        protected Element(StructureType structTag, TagID tagID, string strName, string strContent) : base(structTag, strName, strContent)
        {
            _tagID = tagID;
        }

        #region Public_properties

        public TagID ID
        {
            get { return _tagID; }
        }

        #endregion Public properties
    } // public abstract class Element

    /// <summary>
    /// ID always returns the default TagID here, because both constructors chain to base overloads
    /// that never set it.
    /// </summary>
    public class ElementText : Element
    {
        /// <summary>
        /// Internal, so text elements are created only from within this assembly.
        /// </summary>
        internal ElementText(StructureType structTag, string strContent) : base(structTag, strContent)
        {
        }

        internal ElementText(StructureType structTag, string strName, string strContent) : base(structTag, strName, strContent)
        {
        }
    } // public class ElementText : Element
}
