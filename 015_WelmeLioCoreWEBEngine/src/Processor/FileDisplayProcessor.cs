/*
 * Sits between an HTML parser and a wrapped processor, passing parse events through but buffering
 * the head section in a temporary node tree. While the head is buffered, events go to a node
 * builder instead of the wrapped processor. When the head closes, the body opens or parsing ends,
 * the tree gets a UTF-8 Content-Type meta tag as its first head child and is replayed to the
 * wrapped processor. A body opened without a head, or text before any tag, gets a head created for
 * it. OnBegin resets this state for each document.
 */
using WelmeLio.Core.Text.Collections.ValueBag;

using WelmeLio.Core.WEB.Markup.HTML;
using WelmeLio.Core.WEB.Markup.HTML.Constant;
using WelmeLio.Core.WEB.Markup.HTML.Document;
using WelmeLio.Core.WEB.Markup.HTML.Document.Interface;
using WelmeLio.Core.WEB.Markup.HTML.Document.Navigation;
using WelmeLio.Core.WEB.Markup.HTML.Elements;
using WelmeLio.Core.WEB.Markup.HTML.Interface;

namespace WelmeLio.Core.WEBEngine.Processor
{
    /// <summary>
    /// Normalizes document for client display.
    /// </summary>
    public class FileDisplayProcessor: IHTMLProcessor
    {
        /// <summary>
        /// Receives every event outside the buffered head, plus the replayed head tree.
        /// </summary>
        readonly private IHTMLProcessor _htmlProcessor;
        /// <summary>
        /// Either _htmlProcessor or the head builder; null from OnBegin until the first event.
        /// </summary>
        private IHTMLProcessor          _htmlProcCurrent;
        private HTMLNodeRoot            _nodeRootHead;
        private HTMLNodeBuilder         _nodeBuilderHead;
        /// <summary>
        /// Set once a head has been flushed, so opening body does not create a second head.
        /// </summary>
        bool                            _bHeadProcessed;
        /// <summary>
        /// Counts open tags only, so zero means no tag has appeared yet.
        /// </summary>
        private int                     _tagCount;

        public FileDisplayProcessor(IHTMLProcessor htmlProcessor)
        {
            _htmlProcessor = htmlProcessor;
        }

        public void OnBegin(IHTMLParser htmlParser)
        {
            _htmlProcCurrent = null;
            _nodeRootHead    = null;
            _nodeBuilderHead = null;
            _bHeadProcessed  = false;
            _tagCount        = 0;

            _htmlProcessor.OnBegin(htmlParser);
        }

        public void OnEnd(IHTMLParser htmlParser)
        {
            CloseHeadCache(htmlParser, false);
            _htmlProcessor.OnEnd(htmlParser);
        }

        public void OnOpenTag(IHTMLParser htmlParser, HTMLElementOpen elementOpen, bool bSingle)
        {
            CheckCurrentProcessor();

            switch(elementOpen.NameID)
            {
                case TagID.head:
                    // Switches to the builder before forwarding, so the head open tag becomes the
                    // first node of the cached tree.
                    OpenHeadCache(htmlParser);
                break;

                case TagID.body:
                    // Flushes the head before body is forwarded, so the wrapped processor sees the
                    // head first; if no head was seen, one holding only the meta tag is created.
                    CloseHeadCache(htmlParser, !_bHeadProcessed);
                break;
            }
            _htmlProcCurrent.OnOpenTag(htmlParser, elementOpen, bSingle);
            _tagCount++;
        }

        public void OnTextBlock(IHTMLParser htmlParser, HTMLElementText elementText)
        {
            CheckCurrentProcessor();

            if(_tagCount == 0)
            {
                // For text before any tag, a head holding only the meta tag is emitted ahead of
                // the text.
                OpenHeadCache(htmlParser);
                CloseHeadCache(htmlParser, true);
            }
            _htmlProcCurrent.OnTextBlock(htmlParser, elementText);
        }

        public void OnCloseTag(IHTMLParser htmlParser, HTMLElementClose elementClose)
        {
            CheckCurrentProcessor();

            if(elementClose.NameID == TagID.head)
            {
                // The close tag is not forwarded; the cached tree is replayed instead.
                CloseHeadCache(htmlParser, false);
                return;
            }
            _htmlProcCurrent.OnCloseTag(htmlParser, elementClose);
        }

        public void OnDirective(IHTMLParser htmlParser, HTMLElementText elementText)
        {
            CheckCurrentProcessor();
            _htmlProcCurrent.OnDirective(htmlParser, elementText);
        }

        public void OnComment(IHTMLParser htmlParser, HTMLElementText elementText)
        {
            CheckCurrentProcessor();
            _htmlProcCurrent.OnComment(htmlParser, elementText);
        }

        private void OpenHeadCache(IHTMLParser htmlParser)
        {
            _nodeRootHead    = new HTMLNodeRoot();
            _nodeBuilderHead = new HTMLNodeBuilder(_nodeRootHead);
            _htmlProcCurrent = _nodeBuilderHead;
            _nodeBuilderHead.OnBegin(htmlParser);
        }

        private void CloseHeadCache(IHTMLParser htmlParser, bool bCreate)
        {
            if(_nodeRootHead == null && bCreate) { _nodeRootHead = new HTMLNodeRoot(); }

            if(_nodeRootHead != null)
            {
                IHTMLNode headNode = _nodeRootHead.Children.FindAdd(TagID.head, false);
                // Requires an exact, case-sensitive match, and the null check skips nodes without
                // an open element.
                IHTMLNode headTag  = headNode.Children.FindFirst(tag => string.Equals(tag.OpenElement?.ParsedParameters["http-equiv"], "Content-Type"));

                if(headTag == null)
                {
                    headTag = headNode.Children.Insert(0, TagID.meta, true);
                }
                headTag.OpenElement.ParsedParameters["http-equiv"] = "Content-Type";
                headTag.OpenElement.ParsedParameters["content"]    = "text/html; charset=utf-8";
                // An existing tag is overwritten and moved first; for example, a head of title
                // then meta ends as meta then title.
                headNode.Children.MoveTop(headTag);
            }

            if(_nodeRootHead != null)
            {
                // The builder is null when the root was just created through bCreate.
                _nodeBuilderHead?.OnEnd(htmlParser);
                // Replays the whole cached tree as events to the wrapped processor, and the state
                // reset follows so later events bypass the cache.
                new HTMLNodeIterator(_nodeRootHead).PumpProcessor(_htmlProcessor, null);
                _htmlProcCurrent = _htmlProcessor;
                _nodeRootHead    = null;
                _nodeBuilderHead = null;
                _bHeadProcessed  = true;
            }
        }

        private void CheckCurrentProcessor()
        {
            if(_htmlProcCurrent == null)
            {
                // Defaults to the wrapped processor when no head cache is active.
                _htmlProcCurrent = _htmlProcessor;
            }
        }
    }
}
