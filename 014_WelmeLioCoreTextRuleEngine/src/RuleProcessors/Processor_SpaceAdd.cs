/*
 * Inserts a space where a run of characters from a chosen class meets a character from its paired
 * class. Initialize turns the rule's character class into a pair of regex sets. It then compiles a
 * 'before' pattern, an 'after' pattern or both, depending on placement. ProcessString applies
 * whichever patterns exist, in that order, and trims the result.
 */
using System;
using System.Text;
using System.Text.RegularExpressions;

using WelmeLio.Core.Text.Extensions;
using WelmeLio.Core.Text.RuleEngine.Rules;

namespace WelmeLio.Core.Text.RuleEngine.RuleProcessors
{
    public class Processor_SpaceAdd : Processor_Base
    {
        private readonly string _strSpecificChars;
        private readonly Rule_SpaceAdd.CharacterClass _ccExpSource;
        private readonly Rule_SpaceAdd.Placement _pExpWhere;
        /// <summary>
        /// Left null when the placement does not call for that side; ProcessString then skips it.
        /// </summary>
        private Regex _reExpandBefore = null;
        private Regex _reExpandAfter = null;

        public Processor_SpaceAdd(Rule_SpaceAdd rbBuild)
            : base(rbBuild)
        {
            _strSpecificChars = rbBuild.SpecificCharacters;
            _ccExpSource = rbBuild.ExpandSource;
            _pExpWhere = rbBuild.ExpandWhere;
            Initialize();
        }

        public override string ProcessString(ProcessorContext processorContext, string strSource)
        {
            // A specific-characters rule with no characters has nothing to match, so the input
            // passes through untouched.
            if (_ccExpSource == Rule_SpaceAdd.CharacterClass.Specific_Characters && string.IsNullOrEmpty(_strSpecificChars))
                return strSource;

            string strReturn = strSource;

            // Before example for capital letters: (?<pre>[a-z0-9])(?<char>[A-Z]+) turns
            // 'helloWorld' into 'hello World'.
            if (_reExpandBefore != null)
                strReturn = _reExpandBefore.Replace(strReturn, "${pre} ${char}");
            // Runs on the output of the before step. For capital letters, 'ABCdef' becomes 'ABC
            // def' because the greedy run stops at the first lower-case letter.
            if (_reExpandAfter != null)
                strReturn = _reExpandAfter.Replace(strReturn, "${char} ${pst}");

            // Trim also strips any leading or trailing whitespace the source already had.
            return strReturn.Trim();
        }

        private void Initialize()
        {
            StringBuilder strbRegex = new StringBuilder();

            string strClass = string.Empty;
            string strOpposite = string.Empty;

            //Build regex character sets
            switch (_ccExpSource)
            {
                case Rule_SpaceAdd.CharacterClass.Capital_Letters:
                    {
                        strClass = @"[A-Z]";
                        // Each class is paired with the set that triggers a space. For capitals
                        // this is lower-case letters and digits, so a run of capitals stays
                        // together.
                        strOpposite = @"[a-z0-9]";
                    }
                    break;
                case Rule_SpaceAdd.CharacterClass.Letters:
                    {
                        strClass = @"[A-Za-z]";
                        // Letters are paired with digits only, so a change of case inside a word
                        // adds no space.
                        strOpposite = @"[0-9]";
                    }
                    break;
                case Rule_SpaceAdd.CharacterClass.Lower_Letters:
                    {
                        strClass = @"[a-z]";
                        strOpposite = @"[A-Z0-9]";
                    }
                    break;
                case Rule_SpaceAdd.CharacterClass.Numbers:
                    {
                        strClass = @"[0-9]";
                        strOpposite = @"[A-Za-z]";
                    }
                    break;
                case Rule_SpaceAdd.CharacterClass.Punctuation:
                    {
                        // Punctuation is anything that is not a letter, digit or whitespace, and
                        // its opposite excludes whitespace, so a space is only added next to
                        // letters or digits.
                        strClass = @"[^A-Za-z0-9\s]";
                        strOpposite = @"[A-Za-z0-9]";
                    }
                    break;
                case Rule_SpaceAdd.CharacterClass.Specific_Characters:
                    {
                        // The rule's characters are escaped before going into the set. The
                        // opposite set is their negation, which also covers whitespace and every
                        // other character.
                        strClass = string.Concat('[', Search.EscapeRegex(_strSpecificChars), ']');
                        strOpposite = string.Concat(@"[^", Search.EscapeRegex(_strSpecificChars), ']');
                    }
                    break;
            }

            //Build 'Before Expression' regex
            if (_pExpWhere != Rule_SpaceAdd.Placement.After)
            {                
                // Built for every placement other than After; the shared builder must be cleared
                // before reuse.
                strbRegex.Length = 0;
                strbRegex.Append(@"(?<pre>");
                strbRegex.Append(strOpposite);
                strbRegex.Append(@")(?<char>");
                strbRegex.Append(strClass);
                strbRegex.Append(@"+)");
                _reExpandBefore = new Regex(strbRegex.ToString(), RegexOptions.Compiled | RegexOptions.Singleline);
            }

            //Build 'After Expression' regex
            if (_pExpWhere != Rule_SpaceAdd.Placement.Before)
            {
                // Built for every placement other than Before, so any other placement gets both
                // patterns.
                strbRegex.Length = 0;
                strbRegex.Append(@"(?<char>");
                strbRegex.Append(strClass);
                strbRegex.Append(@"+)");
                strbRegex.Append(@"(?<pst>");
                strbRegex.Append(strOpposite);
                strbRegex.Append(@")");
                _reExpandAfter = new Regex(strbRegex.ToString(), RegexOptions.Compiled | RegexOptions.Singleline);
            }
        }
    }
}
