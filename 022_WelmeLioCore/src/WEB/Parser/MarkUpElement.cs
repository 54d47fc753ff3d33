using System.Linq;

namespace WelmeLio.Core.WEB.Parser
{
    /// <summary>
    /// An immutable record of one parsed markup structure; it can only be created through derived
    /// types.
    /// </summary>
    public class MarkUpElement
    {
        /// <summary>
        /// Holds an Identified Structure
        /// </summary>
        private readonly StructureType _structTag;

        /// <summary>
        /// Holds the name of the structure.
        /// </summary>
        private readonly string _strName;

        /// <summary>
        /// Holds the content of the structure, attributes, Inner HTML depending on request.
        /// </summary>
        private readonly string _strContent;

        /// <summary>
        /// Protected constructor to make control distinctive types.
        /// </summary>
        /// <param name="structTag">Unique ID on the structure.</param>
        /// <param name="strName">Name of the structure.</param>
        /// <param name="strContent">Content, could be attributes, inner html, comment, etc.</param>
        protected MarkUpElement(StructureType structTag, string strName, string strContent)
        {
            _structTag = structTag;
            _strName = strName;
            _strContent = strContent;
        }

        /// <summary>
        /// Constructor to use when we don't have a name think comments, cdata sections, etc...
        /// </summary>
        /// <param name="structTag">Structure Found.</param>
        /// <param name="strContent">Content of the structure.</param>
        protected MarkUpElement(StructureType structTag, string strContent)
        {
            _structTag = structTag;
            // Nameless structures get an empty name instead of null, so Name never returns null
            // from this constructor.
            _strName = string.Empty;
            _strContent = strContent;
        }

        #region Getters Get Indiviual elements from the constructed object
        public StructureType Structure
        {
            get
            {
                return _structTag;
            }
        }

        public string Name
        {
            get
            {
                return _strName;
            }
        }

        public string Content
        {
            get
            {
                return _strContent;
            }
        }
        #endregion
    }
}
