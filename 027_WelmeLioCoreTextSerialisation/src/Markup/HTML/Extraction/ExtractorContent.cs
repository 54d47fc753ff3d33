/*
 * Filters an HTML parse stream so that only the main content reaches an inner processor. OnBegin
 * looks up the per-element facts "ContentTextSize" and "ContentNode"; if either is missing, every
 * later event is dropped. Structural tags are always passed on. Otherwise content starts at the
 * first element flagged as a content node, an h1 or a title, and from there content tags are
 * forwarded with class and style removed. Block containers with zero text size are suppressed
 * along with their subtree. Forwarded opens are tracked on a stack so only their closes follow,
 * and content found inside body is wrapped in a generated styled div.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using WelmeLio.Core.Text.Serialisation.Markup.HTML.Common;
using WelmeLio.Core.Text.Serialisation.Markup.HTML.Document;
using WelmeLio.Core.Text.Serialisation.Markup.HTML.Elements;
using WelmeLio.Core.Text.Serialisation.Markup.HTML.Meta;
using WelmeLio.Core.Text.Serialisation.Markup.HTML.Meta.Attatched;
using WelmeLio.Core.Text.Serialisation.Markup.HTML.Interface;

namespace WelmeLio.Core.Text.Serialisation.Markup.HTML.Extraction
{
    public class ExtractorContent : IHTMLProcessor
    {
        private readonly IHTMLProcessor _htmlProcessor;
        /// <summary>
        /// Forwarded open elements that have a close tag; a close is passed on only when its
        /// opening element is here, which keeps the output balanced.
        /// </summary>
        private readonly StackElement _elementStack = new StackElement();

        private Fact<int> _factTextSize;
        private Fact<bool> _factContentNode;
        /// <summary>
        /// First element of the current content run; null while searching, and reset when it leaves
        /// the parser's tag stack.
        /// </summary>
        private HTMLElement _elementContent;
        /// <summary>
        /// Empty block container whose subtree is currently being suppressed.
        /// </summary>
        private HTMLElement _elementEmpty;
        /// <summary>
        /// Generated wrapper div currently open in the output, if any.
        /// </summary>
        private HTMLElementOpen _elementBlock;

        public ExtractorContent( IHTMLProcessor htmlProcessor )
        {
            _htmlProcessor = htmlProcessor;
        }

        public ExtractorContent( IEnumerable<IHTMLProcessor> enumProcessors )
        {
            // Several processors are combined into one ProcessorRelay, so each event goes to a
            // single target.
            _htmlProcessor = new ProcessorRelay( enumProcessors );
        }

        public IHTMLProcessor Output { get { return _htmlProcessor; } }

        public void OnBegin( IHTMLParser htmlParser )
        {
            // With no inner processor, every callback does nothing.
            if (_htmlProcessor == null)
                return;

            // Either lookup may give null; each later callback checks for that before doing
            // anything.
            _factTextSize = htmlParser.MetaData.Facts.Find<int>( "ContentTextSize" );
            _factContentNode = htmlParser.MetaData.Facts.Find<bool>( "ContentNode" );
            _elementStack.Clear();

            _htmlProcessor.OnBegin( htmlParser );
        }

        public void OnEnd( IHTMLParser htmlParser )
        {
            if (_htmlProcessor == null)
                return;

            // When the facts are missing, the inner processor receives OnBegin but no OnEnd.
            if (_factTextSize == null || _factContentNode == null)
                return;

            _htmlProcessor.OnEnd(htmlParser);
            _elementStack.Clear();
        }

        public void OnOpenTag(IHTMLParser htmlParser, HTMLElementOpen elementOpen, bool bSingle )
        {
            if (_htmlProcessor == null)
                return;

            if (_factTextSize == null || _factContentNode == null)
                return;

            // Structural tags skip the content search entirely, so html, head and body never
            // become the content element.
            bool bFound = StructuralElement( elementOpen );
            bool bDoBlock = false;

            if (!bFound)
            {
                // find element start of the content, if not already found
                if (_elementContent == null)
                {
                    // A title in head starts content but opens no wrapper, since body is not yet
                    // on the tag stack; an h1 inside body starts content and opens the wrapper.
                    if (_factContentNode[elementOpen] || elementOpen.NameID == TagID.h1 || elementOpen.NameID == TagID.title)
                    {
                        _elementContent = elementOpen;
                        bDoBlock = htmlParser.TagStack.Contains( TagID.body );
                    }
                }

                if (_elementContent != null)
                {
                    // find empty elements to ignore
                    if (_elementEmpty == null)
                    {
                        // A container with zero text size starts suppression, and it is not
                        // forwarded itself because _elementEmpty is now set.
                        if (MetaContentSize.BlockContainer( elementOpen ) && _factTextSize[elementOpen] == 0)
                            _elementEmpty = elementOpen;
                    }
                    else
                    {
                        // Suppression ends at the first open tag after the empty element has left
                        // the tag stack; that tag is then evaluated normally.
                        if (!htmlParser.TagStack.Contains( el => el.ID == _elementEmpty.ID ))
                            _elementEmpty = null;
                    }

                    if(_elementEmpty == null)
                        bFound = ContentElement( elementOpen );
                }
            }

            // The wrapper is sent before the content element so that it encloses it, and only one
            // wrapper is open at a time.
            if (bDoBlock && _elementBlock == null)
            {
                _elementBlock = CreateOpenBlock();
                _htmlProcessor.OnOpenTag( htmlParser, _elementBlock, false );
            }

            if (bFound)
            {
                // Class and style are removed from every forwarded open tag, structural ones
                // included.
                elementOpen.ParsedParamters.Remove( "class" );
                elementOpen.ParsedParamters.Remove( "style" );

                // Elements without a close tag are not stacked, since no close will arrive to pop
                // them.
                if (TagFormat.HasClose( elementOpen.NameID ))
                    _elementStack.Push( elementOpen );

                _htmlProcessor.OnOpenTag( htmlParser, elementOpen, bSingle );
            }
        }

        public void OnTextBlock(IHTMLParser htmlParser, HTMLElementText elementText)
        {
            if (_htmlProcessor == null)
                return;

            if (_factTextSize == null || _factContentNode == null)
                return;

            // Text outside a content run, or inside a suppressed subtree, is dropped.
            if (_elementContent == null)
                return;

            if (_elementEmpty != null)
                return;


            _htmlProcessor.OnTextBlock( htmlParser, elementText );
        }

        public void OnCloseTag(IHTMLParser htmlParser, HTMLElementClose elementClose)
        {
            if (_htmlProcessor == null)
                return;

            if (_factTextSize == null || _factContentNode == null)
                return;

            bool bFound = StructuralElement( elementClose );
            bool bCheckBlock = false;

            if (!bFound)
            {
                // A close is forwarded only while content is active and nothing is suppressed, and
                // only if its open tag was forwarded (matched by ID on _elementStack).
                bFound = _elementContent != null && _elementEmpty == null && _elementStack.Contains( el => el.ID == elementClose.OpenTag.ID );

                // When this check no longer finds the content element on the parser's tag stack,
                // the run ends: searching restarts at the next open tag, and the wrapper is closed
                // once this close tag has been handled.
                if (_elementContent != null && !htmlParser.TagStack.Contains( 1, el => el.ID == _elementContent.ID ))
                {
                    _elementContent = null;
                    bCheckBlock = true;
                }

                if (_elementContent != null && _elementEmpty != null && !htmlParser.TagStack.Contains( 1, el => el.ID == _elementEmpty.ID ))
                {
                    _elementEmpty = null;
                }
            }

            if (bFound)
            {
                _htmlProcessor.OnCloseTag( htmlParser, elementClose );
                _elementStack.PopUnwind( elementClose.NameID );
            }

            if (bCheckBlock && _elementBlock != null)
            {
                // The wrapper's close goes out after the content element's own close, so the
                // output nesting stays balanced.
                _htmlProcessor.OnCloseTag( htmlParser, _elementBlock.CreateClose() );
                _elementBlock = null;
            }
        }

        public void OnDirective( IHTMLParser htmlParser, HTMLElementText elementText )
        {
            // not used
        }

        public void OnComment( IHTMLParser htmlParser, HTMLElementText elementText )
        {
            // not used
        }

        public static bool StructuralElement(HTMLElement htmlElement)
        {
            // True for html, head and body, and for meta only when it has charset or http-equiv;
            // other meta tags fall through to the content checks, which reject them.
            switch (htmlElement.NameID)
            {
                case TagID.body:
                case TagID.html:
                case TagID.head:
                    return true;

                case TagID.meta:
                    HTMLElementOpen elementOpen = htmlElement as HTMLElementOpen;
                    if (elementOpen != null && (elementOpen.ParsedParamters.Contains( "charset" ) || elementOpen.ParsedParamters.Contains( "http-equiv" )))
                        return true;

                    break;
            }

            return false;
        }

        public static bool ContentElement(HTMLElementOpen elementOpen)
        {
            switch (elementOpen.NameID)
            {
                case TagID.a:
                case TagID.b:
                case TagID.em:
                case TagID.i:
                case TagID.li:
                case TagID.ol:
                case TagID.strong:
                case TagID.ul:
                    return true;

                case TagID.p:
                case TagID.h1:
                case TagID.h2:
                case TagID.h3:
                case TagID.h4:
                case TagID.h5:
                case TagID.h6:
                    return true;

                case TagID.figure:
                case TagID.figcaption:
                    return true;

                case TagID.img:
                    // Images count only when they have a non-empty src.
                    return !String.IsNullOrEmpty( elementOpen.ParsedParamters["src"] );

                case TagID.table:
                case TagID.tr:
                case TagID.td:
                    return true;

                case TagID.title:
                    return true;
            }

            return false;
        }

        private HTMLElementOpen CreateOpenBlock()
        {
            // The generated div keeps its inline style because it is sent directly, never through
            // the path that strips class and style.
            HTMLElementOpen elementOpen = new HTMLElementOpen( Markup.ML.Elements.StructureType.TagOpen, TagID.div );
            elementOpen.ParsedParamters.SetValue( "style", "border: 2px solid #A3A3CC; background: #F5F5FF; margin-bottom: 4px; padding: 4px;" );
            return elementOpen;
        }
    }
}
