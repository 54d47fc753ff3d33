/*
 * Trims and thins out a configurable set of whitespace and control characters. Initialize gathers
 * the enabled character groups and any extra trim characters into one array and one regex.
 * ProcessString trims the ends with the array, then removes or collapses runs inside the string
 * with the regex. When no characters are selected, both stay null and strings pass through
 * unchanged.
 */
using System;
using System.Text;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using WelmeLio.Core.Text.RuleEngine.Rules;
using WelmeLio.Core.Text.TextFile;
using WelmeLio.Core.Text.Extensions;

namespace WelmeLio.Core.Text.RuleEngine.RuleProcessors
{
    /// <summary>
    /// Removes all spaces from the string
    /// </summary>
    public class Processor_SpaceRemove : Processor_Base
    {
        private readonly bool _bRemoveTabs = true;
        private readonly bool _bRemoveCRNL = true;
        private readonly bool _bRemoveOther = true;
        private readonly string _strTrim;
        private readonly bool _bTrimFront;
        private readonly bool _bTrimEnd;
        private readonly Rule_SpaceRemove.TrimCentre _teAction;
        private readonly string _strCollapseTo;
        /// <summary>
        /// Null means no characters are selected; ProcessString checks this before using _reCentre,
        /// which is null in the same case.
        /// </summary>
        private char[] _acTrim = null;
        private Regex _reCentre = null;

        /// <summary> Create new processor giving the rule </summary>
        public Processor_SpaceRemove(Rule_SpaceRemove rbBuild)
            : base(rbBuild)
        {
            _bRemoveTabs = rbBuild.RemoveTabs;
            _bRemoveCRNL = rbBuild.RemoveCRNL;
            _bRemoveOther = rbBuild.RemoveOther;
            _strTrim = rbBuild.TrimCharacters;
            _bTrimFront = rbBuild.TrimFront;
            _bTrimEnd = rbBuild.TrimEnd;
            _teAction = rbBuild.CentreAction;
            _strCollapseTo = rbBuild.CentreCollapseTo;

            Initialize();
        }
        /// <summary> Apply the Selected rules </summary>
        /// <param name="fiFile">The file to process the names for</param>
        /// <param name="strSource">The name to process</param>
        /// <returns>The new name, with all rules applied</returns>
        public override string ProcessString(ProcessorContext processorContext, string strSource)
        {
            string strResult = strSource;
            if (_acTrim != null)
            {
                if (_bTrimFront)
                    strResult = strResult.TrimStart(_acTrim);
                if (_bTrimEnd)
                    strResult = strResult.TrimEnd(_acTrim);

                // Centre handling runs after trimming, so the runs it sees are the ones left in
                // the trimmed text.
                switch (_teAction)
                {
                    case Rule_SpaceRemove.TrimCentre.Leave:
                        break;
                    case Rule_SpaceRemove.TrimCentre.Collapse:
                        // Each whole run becomes one copy of _strCollapseTo: with space selected,
                        // "a   b" collapsed to "_" gives "a_b".
                        strResult = _reCentre.Replace(strResult, _strCollapseTo);
                        break;
                    case Rule_SpaceRemove.TrimCentre.Remove:
                        strResult = _reCentre.Replace(strResult, string.Empty);
                        break;
                }
            }

            return strResult;
        }

        private void Initialize()
        {
            StringBuilder sbTemp = new StringBuilder();
            if (_bRemoveTabs)
                sbTemp.Append('\t');
            if (_bRemoveCRNL)
            {
                sbTemp.Append('\r');
                sbTemp.Append('\n');
            }
            if (_bRemoveOther)
            {
                // Four further control characters join the set when RemoveOther is on.
                sbTemp.Append('\u0007');
                sbTemp.Append('\u0008');
                sbTemp.Append('\u000B');
                sbTemp.Append('\u000C');
            }
            if (!string.IsNullOrEmpty(_strTrim))
                sbTemp.Append(_strTrim);
            if (sbTemp.Length == 0)
            {
                _acTrim = null;
                _reCentre = null;
            }
            else
            {
                _acTrim = new char[sbTemp.Length];
                sbTemp.CopyTo(0, _acTrim, 0, _acTrim.Length);

                // The lookarounds stop a match from starting at position 0 or ending right at the
                // end. The character text goes through EscapeRegex before it enters the class, and
                // the + makes each run a single match, so Collapse yields one replacement per run.
                _reCentre = new Regex("(?<!^)" + "[" + sbTemp.ToString().EscapeRegex() + "]+" + "(?!$)",
                                           RegexOptions.IgnoreCase | RegexOptions.Compiled | RegexOptions.Singleline);
            }
        }
    }
}
