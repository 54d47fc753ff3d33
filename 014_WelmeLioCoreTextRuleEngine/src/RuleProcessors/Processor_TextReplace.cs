/*
 * Finds text by literal, wildcard or regular-expression search and either replaces it or reports
 * whether it matches. The constructor copies the rule settings and strips accents from the search
 * term when accent-insensitive matching is on. Initialize then compiles one regex and prepares the
 * replacement string. IsMatch and ProcessString both use that regex. They handle an empty search
 * term, and a pattern that failed to compile, separately.
 */
using System;
using System.Text;
using System.Text.RegularExpressions;

using WelmeLio.Core.Text.Common;
using WelmeLio.Core.Text.Extensions;
using WelmeLio.Core.Text.RuleEngine.Rules;
using WelmeLio.Core.Text.Helper;
using Search = WelmeLio.Core.Text.Extensions.Search;

namespace WelmeLio.Core.Text.RuleEngine.RuleProcessors
{
    public class Processor_TextReplace : Processor_Base
    {
        private readonly string _strSearchFor;
        private string _strReplaceWith;
        private readonly bool _bMatchCase;
        private readonly bool _bWholeWord;
        private readonly bool _bIgnoreAccents;
        private readonly Rule_TextReplace.SearchOptions _soOptions;

        private Regex _reMatch;

        public Processor_TextReplace(Rule_TextReplace rbBuild)
            : base(rbBuild)
        {
            _strSearchFor = rbBuild.SearchFor;
            _strReplaceWith = rbBuild.ReplaceWith;
            _bMatchCase = rbBuild.MatchCase;
            _bWholeWord = rbBuild.WholeWord;
            // Accent folding applies only in match-only mode, and only IsMatch strips accents from
            // the source; ProcessString searches the source as given.
            _bIgnoreAccents = rbBuild.IgnoreAccents && rbBuild.MatchOnly;
            _soOptions = rbBuild.SearchType;

            //Simulate ignoring accents by replacing them in the source and search strings
            if (_bIgnoreAccents)
                _strSearchFor = DiacriticsHelper.RemoveDiacritics(_strSearchFor);

            Initialize();
        }

        public override bool SupportsMatch()
        {
            return true;
        }

        public override bool IsMatch(string strSource)
        {
            // Empty search term: a regular expression never matches, while the other modes match
            // only an empty source.
            if (string.IsNullOrEmpty(_strSearchFor))
            {
                switch (_soOptions)
                {
                    case Rule_TextReplace.SearchOptions.Regular_Expression: return false;
                    //Everything else needs an actual search type
                    default: return string.IsNullOrEmpty(strSource);
                }
            }
            else
            {
                if (_reMatch != null)
                {
                    if (_bIgnoreAccents)
                        strSource = DiacriticsHelper.RemoveDiacritics(strSource);
                    return _reMatch.IsMatch(strSource);
                }
            }
            return false;
        }

        public override string ProcessString(ProcessorContext processorContext, string strSource)
        {
            bool zeroLast;

            // For non-regex modes, an empty search term means 'replace an empty value': the
            // prepared replacement is returned only when the source is empty.
            if (string.IsNullOrEmpty(_strSearchFor))
            {
                switch (_soOptions)
                {
                    //Regular expression can be empty and still match
                    case Rule_TextReplace.SearchOptions.Regular_Expression:
                        return strSource;
                    //Everything else needs an actual search type
                    default:
                        if (string.IsNullOrEmpty(strSource))
                            return _strReplaceWith;
                        return strSource;
                }
            }

            // Null when the search term was empty or the pattern did not compile; the source is
            // then returned unchanged.
            if (_reMatch != null)
            {
                // zeroLast marks that the previous match was non-empty. An empty match right after
                // one is replaced with nothing and zeroLast resets. For example, pattern 'a*' with
                // replacement 'X' over 'baac' gives 'XbXcX'. Result expands substitutions such as
                // $1 in the prepared replacement.
                zeroLast = false;
                return _reMatch.Replace(strSource, delegate(Match m)
                {
                    if (m.Length > 0)
                    {
                        zeroLast = true;
                        return m.Result(_strReplaceWith);
                    }
                    else if (!zeroLast)
                    {
                        zeroLast = false;
                        return m.Result(_strReplaceWith);
                    }
                    else
                    {
                        zeroLast = false;
                        return string.Empty;
                    }
                });
            }

            return strSource;
        }

        private void Initialize()
        {
            StringBuilder strbRegex = new StringBuilder();
            // Multiline lets ^ and $ match at line breaks, and Singleline lets '.' match them.
            RegexOptions roOptions = RegexOptions.Multiline | RegexOptions.Compiled | RegexOptions.Singleline;

            //If the search term is empty or null we can't assign the replace term as a regex but still need to continue to set the options
            if (!string.IsNullOrEmpty(_strSearchFor))
            {
                // Matching ignores case unless MatchCase is set. The whole-word wrappers (^|\b)
                // and (\b|$) are capture groups, so with WholeWord on, a user pattern's groups
                // shift up by one. In that case $1 in the replacement refers to the leading
                // boundary.
                if (!_bMatchCase)
                    roOptions |= RegexOptions.IgnoreCase;

                //Add word bounding
                if (_bWholeWord)
                    strbRegex.Append(@"(^|\b)");

                //Build regular expression / replace strings as applicable
                switch (_soOptions)
                {
                    case Rule_TextReplace.SearchOptions.Normal:
                        strbRegex.Append(Search.EscapeRegex(_strSearchFor));
                        break;
                    case Rule_TextReplace.SearchOptions.Regular_Expression:
                        strbRegex.Append(_strSearchFor);
                        break;
                    case Rule_TextReplace.SearchOptions.Wildcard:
                        strbRegex.Append(Search.WildCardToRegexString(_strSearchFor));
                        break;
                }

                //Add word bounding
                if (_bWholeWord)
                    strbRegex.Append(@"(\b|$)");

                // An invalid pattern, as can come from Regular_Expression mode, leaves _reMatch
                // null. IsMatch and ProcessString treat that as no match.
                try
                {
                    _reMatch = new Regex(strbRegex.ToString(), roOptions);
                }
                catch
                {
                    
                }
            }

            //Escape replace text as required
            switch (_soOptions)
            {
                // The replacement is prepared even when the search term is empty, because the
                // empty-source case returns it. Normal and Wildcard pass it through
                // EscapeRegexReplace, because Match.Result reads the text as a substitution
                // pattern.
                case Rule_TextReplace.SearchOptions.Normal:
                    _strReplaceWith = _strReplaceWith.EscapeRegexReplace();
                    break;
                case Rule_TextReplace.SearchOptions.Regular_Expression:
                    _strReplaceWith = _strReplaceWith.UnescapeRegexTypeable();
                    break;
                case Rule_TextReplace.SearchOptions.Wildcard:
                    _strReplaceWith = _strReplaceWith.EscapeRegexReplace();
                    break;
            }

        }     
    }
}
