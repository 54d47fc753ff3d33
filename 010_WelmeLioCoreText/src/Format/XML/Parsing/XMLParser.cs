/*
 * Push-style XML parser. It runs the base markup parser over a reader and passes each resulting
 * element to an IXMLProcessor callback chosen by the element's structure type. ProcessSource
 * brackets the run with OnBegin and OnEnd, while ProcessSnippet sends only the element callbacks.
 * An optional funcRunning delegate is polled before each element so a run can be stopped early.
 * _bProcessing makes a nested call on the same instance return without doing anything. The
 * overloads that take several processors combine them into one ProcessorRelay and reuse the
 * single-processor path.
 */
using System;
using System.Collections.Generic;
using System.IO;
using WelmeLio.Core.Text.Format.Markup.Elements;
using WelmeLio.Core.Text.Format.Markup.Parser;
using WelmeLio.Core.Text.Format.XML.Elements;
using WelmeLio.Core.Text.Format.XML.Interface;
using WelmeLio.Core.Text.Format.XML.PipeLine;

namespace WelmeLio.Core.Text.Format.XML.Parsing {
    public class XMLParser: MarkUpParser<XMLElement>, IXMLParserStream, IXMLParser {
        #region Members
        /// <summary>
        /// Set to true by _ProcessInitialise and back to false by _ProcessFinalise. While it is
        /// true, every ProcessSource and ProcessSnippet call on this instance returns at once.
        /// </summary>
        private bool                                _bProcessing;
        /// <summary>
        /// Holds the unclosed, non-self-closing open tags of the current run, so close tags can be
        /// paired with their open tags.
        /// </summary>
        private readonly StackElement               _tagStack;
        #endregion
        #region Constructor
        public XMLParser() {
            this._tagStack = new StackElement();
        }
        #endregion
        #region Properties
        public IElementStack    TagStack {
            get { return this._tagStack; }
        }
        #endregion
        #region IHtmlParser
        public void     ProcessSource(string strXML, IXMLProcessor htmlProcessor) {
            // Passing a null funcRunning selects the loop in DisperseElements that never checks
            // for cancellation.
            this.ProcessSource(strXML, htmlProcessor, (Func<bool>) null);
        }
        public void     ProcessSource(string strXML, IXMLProcessor htmlProcessor, Func<bool> funcRunning) {
            using (StringReader textReader = new StringReader(strXML)) {
                this.ProcessSource(textReader, htmlProcessor, funcRunning);
            }
        }
        public void     ProcessSource(TextReader textReader, IXMLProcessor htmlProcessor) {
            this.ProcessSource(textReader, htmlProcessor, (Func<bool>) null);
        }
        public void     ProcessSource(TextReader textReader, IXMLProcessor htmlProcessor, Func<bool> funcRunning) {
            // Guards against re-entry. For example, a processor that calls ProcessSource on this
            // same parser from inside a callback gets no callbacks, not even OnBegin.
            if (this._bProcessing) {
                return;
            }
            try {
                #region Prepare
                    this._ProcessInitialise();
                    // OnBegin runs after initialisation, so the processor already sees an empty
                    // tag stack and the parser marked as busy.
                    htmlProcessor.OnBegin(this);
                #endregion
                #region Process Xml
                    XMLParser.DisperseElements(this, this._ProcessSource(textReader), htmlProcessor, funcRunning);
                #endregion
                #region Finalise
                    // OnEnd is reached whether the elements were all dispatched or funcRunning
                    // stopped the run early, because DisperseElements simply returns. It is
                    // skipped if an exception escapes.
                    htmlProcessor.OnEnd(this);
                #endregion
            }
            finally {
                #region Cleanup
                    // Runs even when a callback throws, so the busy flag and the stack are reset
                    // and the instance can be used again.
                    this._ProcessFinalise();
                #endregion
            }
        }
        #endregion
        #region Snippet
        public void     ProcessSnippet(string strXML, IXMLProcessor htmlProcessor) {
            this.ProcessSnippet(strXML, htmlProcessor, (Func<bool>) null);
        }
        public void     ProcessSnippet(string strXML, IXMLProcessor htmlProcessor, Func<bool> funcRunning) {
            using (StringReader textReader = new StringReader(strXML)) {
                this.ProcessSnippet(textReader, htmlProcessor, funcRunning);
            }
        }
        public void     ProcessSnippet(TextReader textReader, IXMLProcessor htmlProcessor) {
            this.ProcessSnippet(textReader, htmlProcessor, (Func<bool>) null);
        }
        /// <summary>
        /// Same flow as ProcessSource with a reader, but without the OnBegin and OnEnd calls, so
        /// the caller can feed pieces into a processor that is already running.
        /// </summary>
        public void     ProcessSnippet(TextReader textReader, IXMLProcessor htmlProcessor, Func<bool> funcRunning) {
            if (this._bProcessing) {
                return;
            }
            try {
                #region Prepare
                    this._ProcessInitialise();
                #endregion
                #region Process Xml
                    XMLParser.DisperseElements(this, this._ProcessSource(textReader), htmlProcessor, funcRunning);
                #endregion
            }
            finally {
                #region Cleanup
                    this._ProcessFinalise();
                #endregion
            }
        }
        #endregion
        #region Shared Functions
        /// <summary>
        /// Static so that other IXMLParser implementations can reuse the dispatch. The null check
        /// is made once and selects one of two loops instead of being tested per element. When
        /// funcRunning returns false, enumeration stops and the rest of the source is never read.
        /// If it returns false on the first call, nothing is dispatched.
        /// </summary>
        public static void  DisperseElements(IXMLParser htmlParser, IEnumerable<XMLElement> enumElements, IXMLProcessor htmlProcessor, Func<bool> funcRunning) {
            if (funcRunning != null)  {
                #region Process Elements (funcRunning)
                    foreach (XMLElement element in enumElements) {
                        if (!funcRunning()) {
                            return;
                        }
                        XMLParser.DisperseElement(htmlParser, element, htmlProcessor);
                    }
                #endregion
            }
            else                        {
                #region Process Elements
                    foreach (XMLElement element in enumElements) {
                        XMLParser.DisperseElement(htmlParser, element, htmlProcessor);
                    }
                #endregion
            }
        }
        public static void  DisperseElement(IXMLParser htmlParser, XMLElement elementPage, IXMLProcessor htmlProcessor) {
            // Dispatches on the exact Structure value, so a combined flag value only reaches a
            // processor if it is listed here. The casts rely on CreateElement having produced the
            // matching element class for each structure type.
            switch (elementPage.Structure) {
                case StructureType.Text:
                    htmlProcessor.OnTextBlock(htmlParser, (XMLElementText) elementPage);
                    break;
                case StructureType.Comment:
                    htmlProcessor.OnComment(htmlParser, (XMLElementText) elementPage);
                    break;
                case StructureType.TagOpen:
                    htmlProcessor.OnOpenTag(htmlParser, (XMLElementOpen) elementPage, false);
                    break;
                // Open and close tags that carry the Xml flag are matched here and dropped, so no
                // processor callback sees them.
                case StructureType.TagOpen | StructureType.Xml:
                    break;
                case StructureType.TagSingle:
                    // Self-closing tags use the same OnOpenTag callback as open tags, with true
                    // marking that no close tag will follow.
                    htmlProcessor.OnOpenTag(htmlParser, (XMLElementOpen) elementPage, true);
                    break;
                case StructureType.TagClose:
                    htmlProcessor.OnCloseTag(htmlParser, (XMLElementClose) elementPage);
                    break;
                case StructureType.TagClose | StructureType.Xml:
                    break;
                case StructureType.TagOpen | StructureType.TagClose | StructureType.Xml:
                    break;
                case StructureType.Xml:
                // Xml declarations and directives both arrive at OnDirective as text elements that
                // keep their name.
                case StructureType.Directive:
                    htmlProcessor.OnDirective(htmlParser, (XMLElementText) elementPage);
                    break;
            }
        }
        public void     ProcessSource(string strXML, IEnumerable<IXMLProcessor> enumProcessors) {
            // The processors are wrapped in a single ProcessorRelay, which then goes through the
            // single-processor overload with no cancellation check.
            this.ProcessSource(strXML, new ProcessorRelay(enumProcessors), null);
        }
        public void     ProcessSource(string strXML, IEnumerable<IXMLProcessor> enumProcessors, Func<bool> funcRunning) {
            using (StringReader textReader = new StringReader(strXML)) {
                this.ProcessSource(textReader, new ProcessorRelay(enumProcessors), funcRunning);
            }
        }
        public void     ProcessSource(TextReader textReader, IEnumerable<IXMLProcessor> enumProcessors) {
            this.ProcessSource(textReader, new ProcessorRelay(enumProcessors), null);
        }
        public void     ProcessSource(TextReader textReader, IEnumerable<IXMLProcessor> enumProcessors, Func<bool> funcRunning) {
            this.ProcessSource(textReader, new ProcessorRelay(enumProcessors), funcRunning);
        }
        #endregion
        #region Overrides
        /// <summary>
        /// Same mapping as XMLIterator. A close tag's OpenTag is looked up before
        /// PostProcessElement pops the stack.
        /// </summary>
        protected override XMLElement  CreateElement (StructureType structTag, string strName, string strContent) {
            switch (structTag) {
                case StructureType.TagOpen:
                case StructureType.TagSingle:
                    return new XMLElementOpen(structTag, strName, strContent);
                case StructureType.TagClose: {
                        XMLElementClose    elementClose = new XMLElementClose(structTag, strName, strContent);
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
                // Only tags that expect a close tag are pushed.
                case XMLElementOpen elementOpen: if (!elementOpen.IsSingle) {
                        this._tagStack.Push(elementProcess);
                    }
                    break;
            }
        }
        protected override void PostProcessElement(XMLElement elementProcess) {
            switch (elementProcess) {
                case XMLElementOpen elementOpen:
                    // Turns off the base parser's CompactWhiteSpace after every open tag is
                    // handled.
                    this.CompactWhiteSpace = false;
                    break;
                // Unmatched close tags leave the stack unchanged.
                case XMLElementClose elementClose: if (elementClose.HasOpenTag()) {
                        this._tagStack.PopUnwind(elementClose.Name);
                    }
                    break;
            }
        }
        #endregion
        /// <summary>
        /// Sets the busy flag before clearing the stack, so a re-entrant call made from OnBegin is
        /// already refused.
        /// </summary>
        private void _ProcessInitialise() {
            this._bProcessing = true;
            this._tagStack.Clear();
        }
        private void _ProcessFinalise() {
            this._bProcessing = false;
            this._tagStack.Clear();
        }
    }
}
