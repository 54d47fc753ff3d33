/*
 * Base for HTML elements. It adds to MarkUpElement a numeric ID shared across the process and a
 * tag ID. The ID comes from a static counter at construction and is what FactStore uses as the
 * object key for attached data. Text output flows from ToString to ToMarkUp and then to the
 * subclass's AppendMarkUp, which writes into a fresh StringBuilder.
 */
namespace WelmeLio.Core.Text.Serialisation.Markup.HTML.Elements
{
    using System;
    using System.Text;
    using WelmeLio.Core.Text.Serialisation.Markup.HTML.Common;
    using WelmeLio.Core.Text.Serialisation.Markup.HTML.Document.Interface;
    using WelmeLio.Core.Text.Serialisation.Markup.ML.Elements;

    public abstract class HTMLElement : MarkUpElement, IIdentifiable
    {
        // ====================================================================================================
        private static UInt64       s_ulngIDNext;


        private UInt64              _ulngID;

        /// <summary>
        /// Stays at default(TagID) when one of the two constructors that take no tag ID is used.
        /// </summary>
        private TagID               _tagID;

        // ====================================================================================================
        protected HTMLElement(StructureType structTag,
                              string        strContent)
            : base(structTag, strContent)
        {
            // Post-increment: this element takes the current value and the counter moves to the
            // next one.
            _ulngID = s_ulngIDNext++;
        }

        // ----------------------------------------------------------------------------------------------------
        protected HTMLElement(StructureType structTag,
                              string        strName,
                              string        strContent)
            : base(structTag, strName, strContent)
        {
            _ulngID = s_ulngIDNext++;
        }

        // ----------------------------------------------------------------------------------------------------
        protected HTMLElement(StructureType structTag,
                              TagID         tagID,
                              string        strName,
                              string        strContent)
            : base(structTag, strName, strContent)
        {
            _ulngID = s_ulngIDNext++;

            _tagID = tagID;
        }

        // ====================================================================================================
        #region ACCESSORS

        // ----------------------------------------------------------------------------------------------------
        public UInt64 ID
        {
            get
            {
                return (_ulngID);
            }
        }

        // ----------------------------------------------------------------------------------------------------
        public TagID NameID
        {
            get
            {
                return (_tagID);
            }
            // NameID can change after construction, and FindFirst, TagFormat checks and subclass
            // markup all read the current value. ID never changes.
            set
            {
                _tagID = value;
            }
        }

        // ----------------------------------------------------------------------------------------------------
        #endregion
        #region FUNCTIONS

        // ----------------------------------------------------------------------------------------------------
        public override string ToString()
        {
            // Returns the markup text, so formatting or debugging output shows the tag as it would
            // be written.
            return (ToMarkUp());
        }

        // ----------------------------------------------------------------------------------------------------
        public string ToMarkUp()
        {
            // Each call builds a new string, and nothing is cached between calls.
            StringBuilder stringBuilder = new StringBuilder();

            AppendMarkUp(stringBuilder);

            return (stringBuilder.ToString());
        }

        // ----------------------------------------------------------------------------------------------------
        protected abstract void AppendMarkUp(StringBuilder stringBuilder);

        // ====================================================================================================
        #endregion
    }
}
