/*
 * Feeds a fetched page's text stream through an HTMLParser. ResultProcessPageList sends parse
 * events to a list of processors gathered at construction or added later. ResultProcessPage is
 * itself the processor and forwards each callback to an abstract method that a subclass
 * implements. Both create their parser in OnFetchInitialise, use it in OnFetchProcess, and drop it
 * in OnFetchComplete, so processing has to happen between those two calls.
 */
using System;
using System.Collections.Generic;
using WelmeLio.Core.WEB.Markup.HTML.Elements;
using WelmeLio.Core.WEB.Markup.HTML.Interface;
using WelmeLio.Core.WEB.Markup.HTML.Parsing;
using WelmeLio.Core.WEBEngine.Interfaces;
using WelmeLio.Core.WEBEngine.InternetFetch.Interfaces;
using WelmeLio.Core.WEBEngine.Versions.InternetFetch.Parser;
using WelmeLio.Core.WEBEngine.Versions.InternetFetch.Result.Fetch;

namespace WelmeLio.Core.WEBEngine.Versions.InternetFetch.Result.Process
{
    public class ResultProcessPageList : ResultFetch
    {
        /// <summary>
        /// Filled from the constructor's sequence by copying, so later changes to the caller's
        /// collection do not reach this list.
        /// </summary>
        private readonly List<IHTMLProcessor> _listProcessors;

        /// <summary>
        /// Set only between OnFetchInitialise and OnFetchComplete, and null outside that window.
        /// </summary>
        private HTMLParser _htmlParser;

        protected ResultProcessPageList(IResourceReader resourceReader) : base(resourceReader)
        {
            _listProcessors = new List<IHTMLProcessor>();
        }

        protected ResultProcessPageList(IResourceReader resourceReader, IEnumerable<IHTMLProcessor> enumProcessors) : base(resourceReader)
        {
            _listProcessors = new List<IHTMLProcessor>(enumProcessors);
        }

        /// <summary>
        /// A processor added here takes part in every OnFetchProcess call made after it is added.
        /// </summary>
        protected void AddProcessor(IHTMLProcessor htmlProcessor)
        {
            _listProcessors.Add(htmlProcessor);
        }

        protected void AddProcessors(IEnumerable<IHTMLProcessor> enumProcessors)
        {
            _listProcessors.AddRange(enumProcessors);
        }

        protected override void OnFetchInitialise()
        {
            _htmlParser = new HTMLParser();
            base.OnFetchInitialise();
        }

        protected override void OnFetchProcess(ISiteFetchTaskMonitor taskMonitor, ParserBase parser, Func<bool> funcRunning)
        {
            // With no processors, the page stream is never read, so there is no parse cost.
            if (_listProcessors.Count > 0)
            {
                // Parsers of any other kind are ignored without an error, so only HTML pages are
                // parsed.
                if (parser is ParserPage parserPage)
                {
                    _htmlParser.ProcessSource(parserPage.TextStream, _listProcessors, funcRunning);
                }
            }
        }

        protected override void OnFetchComplete()
        {
            // Releasing the parser here means an OnFetchProcess call after completion would find
            // it null.
            _htmlParser = null;
            base.OnFetchComplete();
        }
    }

    /// <summary>
    /// Subclasses get each parse event through the protected abstract hooks below, without handling
    /// a processor list.
    /// </summary>
    public abstract class ResultProcessPage : ResultFetch, IHTMLProcessor
    {
        private HTMLParser _htmlParser;

        protected ResultProcessPage(IResourceReader resourceReader) : base(resourceReader)
        {
            // Left blank intentionally
        }

        protected abstract void OnBegin(IHTMLParser htmlParser);
        protected abstract void OnEnd(IHTMLParser htmlParser);

        protected abstract void OnOpenTag(IHTMLParser htmlParser, HTMLElementOpen elementOpen, bool bSingle);
        protected abstract void OnTextBlock(IHTMLParser htmlParser, HTMLElementText elementText);
        protected abstract void OnCloseTag(IHTMLParser htmlParser, HTMLElementClose elementClose);

        protected abstract void OnDirective(IHTMLParser htmlParser, HTMLElementText elementText);
        protected abstract void OnComment(IHTMLParser htmlParser, HTMLElementText elementText);

        protected override void OnFetchInitialise()
        {
            _htmlParser = new HTMLParser();
            base.OnFetchInitialise();
        }

        protected override void OnFetchProcess(ISiteFetchTaskMonitor taskMonitor, ParserBase parser, Func<bool> funcRunning)
        {
            if (parser is ParserPage parserPage)
            {
                // Passing this makes the object receive the events, which reach the subclass
                // through the interface methods below.
                _htmlParser.ProcessSource(parserPage.TextStream, this, funcRunning);
            }
        }

        protected override void OnFetchComplete()
        {
            _htmlParser = null;
            base.OnFetchComplete();
        }

        /// <summary>
        /// Explicit interface members keep the callbacks off the public surface of the class. Each
        /// one only forwards its arguments unchanged to the matching protected abstract method.
        /// </summary>
        void IHTMLProcessor.OnBegin(IHTMLParser htmlParser)
        {
            OnBegin(htmlParser);
        }

        void IHTMLProcessor.OnEnd(IHTMLParser htmlParser)
        {
            OnEnd(htmlParser);
        }

        void IHTMLProcessor.OnOpenTag(IHTMLParser htmlParser, HTMLElementOpen elementOpen, bool bSingle)
        {
            OnOpenTag(htmlParser, elementOpen, bSingle);
        }

        void IHTMLProcessor.OnTextBlock(IHTMLParser htmlParser, HTMLElementText elementText)
        {
            OnTextBlock(htmlParser, elementText);
        }

        void IHTMLProcessor.OnCloseTag(IHTMLParser htmlParser, HTMLElementClose elementClose)
        {
            OnCloseTag(htmlParser, elementClose);
        }

        void IHTMLProcessor.OnDirective(IHTMLParser htmlParser, HTMLElementText elementText)
        {
            OnDirective(htmlParser, elementText);
        }

        void IHTMLProcessor.OnComment(IHTMLParser htmlParser, HTMLElementText elementText)
        {
            OnComment(htmlParser, elementText);
        }
    }
}
