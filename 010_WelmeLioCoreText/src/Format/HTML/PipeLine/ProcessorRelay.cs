/*
 * Fans each parser callback out to several IHTMLProcessor instances. The constructor combines the
 * processors' handlers into one multicast delegate per callback, and each public method invokes
 * that delegate. Every processor therefore receives every event, in the order the sequence yielded
 * them.
 */
using WelmeLio.Core.Text.Format.HTML.Elements;
using WelmeLio.Core.Text.Format.HTML.Interface;
using System.Collections.Generic;

namespace WelmeLio.Core.Text.Format.HTML.PipeLine
{
    public class ProcessorRelay : IHTMLProcessor
    {
        /// <summary>
        /// One multicast delegate per callback. Each stays null until a processor is added, and
        /// processors are added only in the constructor.
        /// </summary>
        private readonly System.Action<IHTMLParser> _delOnBegin;
        private readonly System.Action<IHTMLParser, HTMLElementOpen, bool> _delOnOpenTag;
        private readonly System.Action<IHTMLParser, HTMLElementClose> _delOnCloseTag;
        private readonly System.Action<IHTMLParser, HTMLElementText> _delOnDirective;
        private readonly System.Action<IHTMLParser, HTMLElementText> _delOnComment;
        private readonly System.Action<IHTMLParser, HTMLElementText> _delOnText;
        private readonly System.Action<IHTMLParser> _delOnEnd;

        public ProcessorRelay(IEnumerable<IHTMLProcessor> enumProcessors)
        {
            // The sequence is read once, so later changes to it do not reach the relay. For
            // processors A then B, OnBegin runs A.OnBegin and then B.OnBegin.
            foreach (var htmlProcessor in enumProcessors)
            {
                _delOnBegin += htmlProcessor.OnBegin;
                _delOnOpenTag += htmlProcessor.OnOpenTag;
                _delOnCloseTag += htmlProcessor.OnCloseTag;
                _delOnDirective += htmlProcessor.OnDirective;
                _delOnComment += htmlProcessor.OnComment;
                _delOnText += htmlProcessor.OnTextBlock;
                _delOnEnd += htmlProcessor.OnEnd;
            }
        }

        public void OnBegin(IHTMLParser htmlParser)
        {
            // With no processors the delegate is null and the call does nothing. If one handler
            // throws, the processors after it in the chain are not called.
            if (_delOnBegin != null)
                _delOnBegin(htmlParser);
        }

        public void OnEnd(IHTMLParser htmlParser)
        {
            if (_delOnEnd != null)
                _delOnEnd(htmlParser);
        }

        public void OnOpenTag(IHTMLParser htmlParser, HTMLElementOpen elementOpen, bool bSingle)
        {
            if (_delOnOpenTag != null)
                _delOnOpenTag(htmlParser, elementOpen, bSingle);
        }

        public void OnTextBlock(IHTMLParser htmlParser, HTMLElementText elementText)
        {
            if (_delOnText != null)
                _delOnText(htmlParser, elementText);
        }

        public void OnCloseTag(IHTMLParser htmlParser, HTMLElementClose elementClose)
        {
            if (_delOnCloseTag != null)
                _delOnCloseTag(htmlParser, elementClose);
        }

        public void OnDirective(IHTMLParser htmlParser, HTMLElementText elementText)
        {
            if (_delOnDirective != null)
                _delOnDirective(htmlParser, elementText);
        }

        public void OnComment(IHTMLParser htmlParser, HTMLElementText elementText)
        {
            if (_delOnComment != null)
                _delOnComment(htmlParser, elementText);
        }
    }
}
