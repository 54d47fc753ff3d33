using System;
using System.Collections.Generic;
using System.Linq;
using HTMLCleaner.Engine.RuleEngine;
using WelmeLio.Core.WEB.Markup.HTML.Elements;
using WelmeLio.Core.WEB.Markup.HTML.Interface;

namespace HTMLCleaner.Engine.Processor
{
    /// <summary>
    /// Applies a cleaner's rules to each node pumped through it and hands what is left on to the
    /// next processor (the FilterCleaner). Changed elements are copies, so the document that
    /// feeds the other outputs stays as parsed.
    /// </summary>
    public class SourceCleaner : IHTMLProcessor
    {
        private const string AllNames = "*";

        private readonly CleanerProcessor _cleanerProcessor;
        private readonly IHTMLProcessor _htmlProcessor;
        private readonly Dictionary<string, int> _dictTagsRemoved = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);
        private string _strSkipName;
        private int _intSkipDepth;

        public SourceCleaner(CleanerProcessor cleanerProcessor, IHTMLProcessor htmlProcessor)
        {
            _cleanerProcessor = cleanerProcessor;
            _htmlProcessor = htmlProcessor;
        }

        public void OnBegin(IHTMLParser htmlParser)
        {
            _dictTagsRemoved.Clear();
            _strSkipName = null;
            _intSkipDepth = 0;

            _htmlProcessor.OnBegin(htmlParser);
        }

        public void OnEnd(IHTMLParser htmlParser)
        {
            _htmlProcessor.OnEnd(htmlParser);
        }

        public void OnOpenTag(IHTMLParser htmlParser, HTMLElementOpen elementOpen, bool bSingle)
        {
            var bHasClose = !bSingle && !elementOpen.IsSingle;

            // Inside a removed element only the nesting of its own tag is followed.
            if (_intSkipDepth > 0)
            {
                if (bHasClose && IsSkipName(elementOpen.Name)) _intSkipDepth++;
                return;
            }

            switch (_cleanerProcessor.GetAction(elementOpen.Name))
            {
                case ElementAction.RemoveElement:
                    if (bHasClose)
                    {
                        _strSkipName = elementOpen.Name;
                        _intSkipDepth = 1;
                    }
                    return;

                case ElementAction.RemoveTag:
                    if (bHasClose)
                    {
                        _dictTagsRemoved.TryGetValue(elementOpen.Name, out var intCount);
                        _dictTagsRemoved[elementOpen.Name] = intCount + 1;
                    }
                    return;
            }

            var attributes = _cleanerProcessor.GetRemovedAttributes(elementOpen.Name).ToList();

            if (attributes.Count > 0 && elementOpen.ParsedParameters.Count > 0)
            {
                elementOpen = (HTMLElementOpen)elementOpen.Clone();

                if (attributes.Contains(AllNames))
                {
                    elementOpen.ParsedParameters.Clear();
                }
                else
                {
                    elementOpen.ParsedParameters.Remove(attributes);
                }
            }

            _htmlProcessor.OnOpenTag(htmlParser, elementOpen, bSingle);
        }

        public void OnTextBlock(IHTMLParser htmlParser, HTMLElementText elementText)
        {
            if (_intSkipDepth > 0) return;

            if (_cleanerProcessor.HasTextRules())
            {
                var strText = _cleanerProcessor.ProcessText(elementText.Content);

                if (!string.Equals(strText, elementText.Content, StringComparison.Ordinal))
                {
                    elementText = new HTMLElementText(strText);
                }
            }

            _htmlProcessor.OnTextBlock(htmlParser, elementText);
        }

        public void OnCloseTag(IHTMLParser htmlParser, HTMLElementClose elementClose)
        {
            if (_intSkipDepth > 0)
            {
                if (IsSkipName(elementClose.Name)) _intSkipDepth--;
                return;
            }

            if (_dictTagsRemoved.TryGetValue(elementClose.Name, out var intCount) && intCount > 0)
            {
                _dictTagsRemoved[elementClose.Name] = intCount - 1;
                return;
            }

            _htmlProcessor.OnCloseTag(htmlParser, elementClose);
        }

        public void OnDirective(IHTMLParser htmlParser, HTMLElementText elementText)
        {
            if (_intSkipDepth > 0) return;

            _htmlProcessor.OnDirective(htmlParser, elementText);
        }

        public void OnComment(IHTMLParser htmlParser, HTMLElementText elementText)
        {
            if (_intSkipDepth > 0) return;

            _htmlProcessor.OnComment(htmlParser, elementText);
        }

        private bool IsSkipName(string strName)
        {
            return string.Equals(strName, _strSkipName, StringComparison.OrdinalIgnoreCase);
        }
    }
}
