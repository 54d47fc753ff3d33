/*
 * Pull-style XML reader that turns markup into a sequence of XMLElement objects instead of pushing
 * them to a processor. A tag stack is cleared around each run. CreateElement links each close tag
 * to its open tag by looking up the stack. The pre and post hooks push non-self-closing open tags
 * and unwind the stack when a matched close tag has been handled.
 */
using System.Collections.Generic;
using System.IO;
using WelmeLio.Core.Text.Format.Markup.Elements;
using WelmeLio.Core.Text.Format.Markup.Parser;
using WelmeLio.Core.Text.Format.XML.Elements;
using WelmeLio.Core.Text.Format.XML.Interface;
using WelmeLio.Core.Text.Format.XML.PipeLine;

namespace WelmeLio.Core.Text.Format.XML.Parsing {
    public class XMLIterator: MarkUpParser<XMLElement> {
        #region Members
        /// <summary>
        /// Holds the open tags not yet closed. PreProcessElement pushes onto it, CreateElement
        /// searches it by name for close tags, and PostProcessElement unwinds it.
        /// </summary>
        private readonly StackElement               _tagStack;
        #endregion
        #region Constructor
        public XMLIterator() {
            this._tagStack = new StackElement();
        }
        #endregion

        #region Properties
        /// <summary>
        /// Exposes the live tag stack so callers can inspect the open-tag context while they
        /// enumerate.
        /// </summary>
        public IElementStack    TagStack {
            get { return this._tagStack; }
        }
        #endregion
        #region Methods
        public IEnumerable<XMLElement>     ProcessSource(string strXML) {
            try {
                #region Prepare
                    this._ProcessInitialise();
                #endregion
                // The reader is disposed once the caller has finished enumerating the returned
                // sequence.
                return this._ProcessString(strXML);
            }
            finally {
                #region Cleanup
                    this._ProcessFinalise();
                #endregion
            }
        }
        /// <summary>
        /// Clears the stack, then hands the reader to the base parser. The reader stays owned by
        /// the caller.
        /// </summary>
        public IEnumerable<XMLElement>     ProcessSource(TextReader textReader) {
            try {
                #region Prepare
                    this._ProcessInitialise();
                #endregion
                return this._ProcessSource(textReader);
            }
            finally {
                #region Cleanup
                    this._ProcessFinalise();
                #endregion
            }
        }
        #endregion
        #region Overrides
        /// <summary>
        /// Chooses the element class by structure type. Open and self-closing tags become
        /// XMLElementOpen. Xml and Directive keep their name as XMLElementText. Any other type
        /// becomes a text element that carries only its content.
        /// </summary>
        protected override XMLElement  CreateElement (StructureType structTag, string strName, string strContent) {
            switch (structTag) {
                case StructureType.TagOpen:
                case StructureType.TagSingle:
                    return new XMLElementOpen(structTag, strName, strContent);
                case StructureType.TagClose: {
                        XMLElementClose    elementClose = new XMLElementClose(structTag, strName, strContent);
                        // The match is looked up while the open tag is still on the stack, because
                        // PostProcessElement unwinds only after this element has been created.
                        // With no match, OpenTag receives whatever FindMatching returns.
                        elementClose.OpenTag = (XMLElementOpen) this._tagStack.FindMatching(elementClose.Name);
                        return  elementClose;
                    }
                case StructureType.Xml:
                case StructureType.Directive:
                    return new XMLElementText(structTag, strName, strContent);
                default: {
                        return new XMLElementText(structTag, strContent);
                    }
            }
        }
        protected override void PreProcessElement(XMLElement elementProcess) {
            switch (elementProcess) {
                // Self-closing tags are not pushed, because no close tag will ever come to unwind
                // them.
                case XMLElementOpen elementOpen: if (!elementOpen.IsSingle) {
                        this._tagStack.Push(elementProcess);
                    }
                    break;
            }
        }
        protected override void PostProcessElement(XMLElement elementProcess) {
            switch (elementProcess) {
                case XMLElementOpen elementOpen:
                    break;
                // A close tag with no matching open tag leaves the stack as it is. Otherwise the
                // stack is unwound by the close tag's name.
                case XMLElementClose elementClose: if (elementClose.HasOpenTag()) {
                        this._tagStack.PopUnwind(elementClose.Name);
                    }
                    break;
            }
        }
        #endregion
        /// <summary>
        /// Iterator wrapper, so the using block, and with it the StringReader, lives for as long as
        /// the enumeration does.
        /// </summary>
        private IEnumerable<XMLElement> _ProcessString(string strXML) {
            using (StringReader textReader = new StringReader(strXML)) {
                foreach (XMLElement element in this._ProcessSource(textReader)) {
                    yield return element;
                }
            }
        }
        private void _ProcessInitialise() {
            this._tagStack.Clear();
        }
        private void _ProcessFinalise() {
            this._tagStack.Clear();
        }
    }
}
