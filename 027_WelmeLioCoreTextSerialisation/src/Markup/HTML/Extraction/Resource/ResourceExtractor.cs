/*
 * Abstract base for IHTMLProcessor implementations that gather links from a parse. Subclasses
 * implement every parser callback and record links through the lazily created _Links collection.
 * They clean link text with a TextCleaner set to decode, trim and collapse whitespace. Relative
 * links are resolved against the optional base address through URLHelper.
 */
using System;
using WelmeLio.Core.Text.Serialisation.Markup.HTML.Common;
using WelmeLio.Core.Text.Serialisation.Markup.HTML.Elements;
using WelmeLio.Core.Text.Serialisation.Markup.HTML.Interface;

namespace WelmeLio.Core.Text.Serialisation.Markup.HTML.Extraction.Resource
{
    public abstract class ResourceExtractor : IHTMLProcessor
    {
        private LinkCollection _linkCollection;
        
        private readonly String _strBaseAddress;
        private readonly URLHelper _urlHelper = new URLHelper();
        private readonly TextCleaner _textCleaner = new TextCleaner();

        protected ResourceExtractor()
        {

            // Both constructors set up the cleaner the same way; a subclass can change it through
            // _Cleaner.
            _textCleaner.DecodeInput = true;
            _textCleaner.RemoveSpaceEnds = true;
            _textCleaner.CollapseSpaceCenter =  true;
        }

        protected ResourceExtractor(string strBaseAddress)
        {
            _strBaseAddress = strBaseAddress;

            _textCleaner.DecodeInput = true;
            _textCleaner.RemoveSpaceEnds = true;
            _textCleaner.CollapseSpaceCenter = true;
        }

        public String BaseAddress { get { return _strBaseAddress; } }

        public abstract void OnBegin(IHTMLParser htmlParser);

        public abstract void OnEnd(IHTMLParser htmlParser);

        public abstract void OnOpenTag(IHTMLParser htmlParser, HTMLElementOpen elementOpen, bool bSingle);

        public abstract void OnTextBlock(IHTMLParser htmlParser, HTMLElementText elementText);

        public abstract void OnCloseTag(IHTMLParser htmlParser, HTMLElementClose elementClose);

        public abstract void OnDirective(IHTMLParser htmlParser, HTMLElementText elementText);

        public abstract void OnComment( IHTMLParser htmlParser, HTMLElementText elementText );

        /// <summary>
        /// Public Links stays null until a subclass first reads _Links; after that it returns that
        /// same collection.
        /// </summary>
        public LinkCollection Links { get { return _linkCollection; }}

        protected LinkCollection _Links { get { CheckLinks(); return _linkCollection; } }

        protected TextCleaner _Cleaner {get { return _textCleaner; }}

        protected string MakeFullURL(string strLinkURL)
        {
            // Returns null when there is no base address, whereas URLHelper returns an empty
            // string for ignored or unparseable links, so callers see two kinds of empty result.
            if (String.IsNullOrEmpty( _strBaseAddress ))
                return null;

            return _urlHelper.MakeFullURL( _strBaseAddress, strLinkURL );
        }


        private void CheckLinks()
        {
            if (_linkCollection != null)
                return;

            _linkCollection = new LinkCollection();
        }
    }
}
