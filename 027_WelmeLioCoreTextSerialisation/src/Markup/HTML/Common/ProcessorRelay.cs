using System;
using System.Collections.Generic;
using WelmeLio.Core.Text.Serialisation.Markup.HTML.Elements;
using WelmeLio.Core.Text.Serialisation.Markup.HTML.Interface;

namespace WelmeLio.Core.Text.Serialisation.Markup.HTML.Common
{

    /// <summary>
    /// Embodies an intermediary between an implementation of <see cref="IHTMLProcessor" />-level operations, and a collection of them, allowing parsers to take advantage of multiple workers in parallel.
    /// </summary>
    public class ProcessorRelay : IHTMLProcessor
    {

        #region Delegate Redirectors


        /// <summary>
        /// 
        /// </summary>
        private readonly Action<IHTMLParser> _delOnBegin;

        /// <summary>
        /// 
        /// </summary>
        private readonly Action<IHTMLParser, HTMLElementOpen, bool> _delOnOpenTag;

        /// <summary>
        /// 
        /// </summary>
        private readonly Action<IHTMLParser, HTMLElementClose> _delOnCloseTag;

        /// <summary>
        /// 
        /// </summary>
        private readonly Action<IHTMLParser, HTMLElementText> _delOnDirective;

        /// <summary>
        /// 
        /// </summary>
        private readonly Action<IHTMLParser, HTMLElementText> _delOnComment;

        /// <summary>
        /// 
        /// </summary>
        private readonly Action<IHTMLParser, HTMLElementText> _delOnText;

        /// <summary>
        /// 
        /// </summary>
        private readonly Action<IHTMLParser> _delOnEnd;

        #endregion


        #region Constructor


        /// <summary>
        /// Initializes a new instance of the <see cref="ProcessorRelay"/> class.
        /// </summary>
        /// <param name="enumProcessors">The enum processors.</param>
        public ProcessorRelay(IEnumerable<IHTMLProcessor> enumProcessors)
        {
            // Each listener's handlers are chained in enumeration order, and every event is then
            // passed to all of them in that order.
            foreach (IHTMLProcessor processor in enumProcessors)
            {
                // One multicast call runs the listeners one after another on the caller's thread,
                // and an exception in one stops the later ones.
                _delOnBegin += processor.OnBegin;
                _delOnOpenTag += processor.OnOpenTag;
                _delOnCloseTag += processor.OnCloseTag;
                _delOnDirective += processor.OnDirective;
                _delOnComment += processor.OnComment;
                _delOnText += processor.OnTextBlock;
                _delOnEnd += processor.OnEnd;
            }
        }


        #endregion


        #region IHTMLProcessor Implementations

        /// <summary>
        /// Produces an alert that parsing/rendering is to begin and is most likely the time to perform [thread-safe] initialisations.
        /// </summary>
        /// <param name="htmlParser"></param>
        public void OnBegin(IHTMLParser htmlParser)
        {
            // With no listeners the delegate stays null, so every event checks for null before
            // invoking.
            if (_delOnBegin != null)
            {
                _delOnBegin(htmlParser);
            }
        }

        /// <summary>
        /// Alerts of the rendering stage having [been] completed, and is
        /// most likely the time to free used resources, as it has no choice but to cooperate.
        /// </summary>
        /// <param name="htmlParser"></param>
        public void OnEnd(IHTMLParser htmlParser)
        {
            if (_delOnEnd != null)
            {
                _delOnEnd(htmlParser);
            }
        }

        /// <summary>
        /// Notifies that an HTML open tag was discovered.
        /// </summary>
        /// <param name="htmlParser"></param>
        /// <param name="elementOpen">An instance of <see cref="HTMLElementOpen" />.</param>
        /// <param name="bSingle"></param>
        public void OnOpenTag(IHTMLParser htmlParser, HTMLElementOpen elementOpen, bool bSingle)
        {
            if (_delOnOpenTag != null)
            {
                _delOnOpenTag(htmlParser, elementOpen, bSingle);
            }
        }


        /// <summary>
        /// Notifies that an HTML body text was inserted.
        /// </summary>
        /// <param name="htmlParser"></param>
        /// <param name="elementText">An instance of <see cref="HTMLElementText" />.</param>
        public void OnTextBlock(IHTMLParser htmlParser, HTMLElementText elementText)
        {
            if (_delOnText != null)
            {
                _delOnText(htmlParser, elementText);
            }
        }

        /// <summary>
        /// Notifies that an HTML close tag was discovered.
        /// </summary>
        /// <param name="htmlParser"></param>
        /// <param name="elementClose">An instance of <see cref="HTMLElementClose" />.</param>
        public void OnCloseTag(IHTMLParser htmlParser, HTMLElementClose elementClose)
        {
            if (_delOnCloseTag != null)
            {
                _delOnCloseTag(htmlParser, elementClose);
            }
        }

        /// <summary>
        /// Notifies that an HTML directive (e.g. DataType or DOCTYPE) was discovered.
        /// </summary>
        /// <param name="htmlParser"></param>
        /// <param name="elementText">An instance of <see cref="HTMLElementText" />.</param>
        public void OnDirective(IHTMLParser htmlParser, HTMLElementText elementText)
        {
            if (_delOnDirective != null)
            {
                _delOnDirective(htmlParser, elementText);
            }
        }

        /// <summary>
        /// Notifies that @HTML comment text contents was discovered.
        /// </summary>
        /// <param name="htmlParser"></param>
        /// <param name="elementText">An instance of <see cref="HTMLElementText" />.</param>
        public void OnComment(IHTMLParser htmlParser, HTMLElementText elementText)
        {
            if (_delOnComment != null)
            {
                _delOnComment(htmlParser, elementText);
            }
        }

        #endregion



    }
}
