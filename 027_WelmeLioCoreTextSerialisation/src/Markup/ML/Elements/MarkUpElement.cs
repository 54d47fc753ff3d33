/*
 * Common base for markup elements. It holds a structure type that is fixed at construction, plus a
 * name and a content string that can both change later. What Content means depends on the
 * subclass, for example the attribute text HTMLElementOpen parses, and ContentSize and HaveContent
 * treat null and empty alike.
 */
namespace WelmeLio.Core.Text.Serialisation.Markup.ML.Elements
{
    public class MarkUpElement
    {
        // ====================================================================================================
        private readonly StructureType      _structTag;

        private string                      _strName;
        private string                      _strContent;

        // ====================================================================================================
        protected MarkUpElement(StructureType structTag,
                                string        strName,
                                string        strContent)
        {
            _structTag = structTag;

            _strName = strName;

            _strContent = strContent;
        }

        // ----------------------------------------------------------------------------------------------------
        protected MarkUpElement(StructureType structTag,
                                string        strContent)
        {
            _structTag = structTag;

            // This constructor leaves Name null, while the other stores whatever name it is given.
            _strName = null;

            _strContent = strContent;
        }

        // ====================================================================================================
        #region ACCESSORS

        // ----------------------------------------------------------------------------------------------------
        public StructureType Structure
        {
            get
            {
                return (_structTag);
            }
        }

        // ----------------------------------------------------------------------------------------------------
        public string Name
        {
            get
            {
                return (_strName);
            }
            set
            {
                _strName = value;
            }
        }

        // ----------------------------------------------------------------------------------------------------
        public string Content
        {
            get
            {
                return (_strContent);
            }
            set
            {
                _strContent = value;
            }
        }
        public int ContentSize
        {
            get
            {
                // Null and empty both give 0, otherwise the character count, for example 5 for "a
                // b c".
                return ((string.IsNullOrEmpty(_strContent))
                    ? (0)
                    : (_strContent.Length));
            }
        }

        // ====================================================================================================
        #endregion
        #region FUNCTIONS

        // ----------------------------------------------------------------------------------------------------
        public bool HaveContent()
        {
            // Uses the same null-or-empty test as ContentSize, so HaveContent() is true exactly
            // when ContentSize is not 0.
            return (!string.IsNullOrEmpty(_strContent));
        }

        // ====================================================================================================
        #endregion
    }
}
