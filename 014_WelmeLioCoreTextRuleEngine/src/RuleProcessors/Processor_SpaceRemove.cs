/*
 * Trims and collapses selected control characters and user-given characters in a string.
 * Initialize gathers the chosen characters (tab, CR/LF, the other control codes and
 * TrimCharacters) into one set. That set becomes an array for trimming the ends and a regex for
 * runs inside the text. Both stay null when nothing is selected, and ProcessString then returns
 * the input unchanged. Otherwise ProcessString trims the front and/or the end, then leaves,
 * collapses or removes inner runs.
 */
using System;
using System.Text;
using System.Text.RegularExpressions;

using WelmeLio.Core.Text.Extensions;
using WelmeLio.Core.Text.RuleEngine.Events;
using WelmeLio.Core.Text.RuleEngine.Rules;

namespace WelmeLio.Core.Text.RuleEngine.RuleProcessors
{
    /// <summary>
    /// Rule Builder for trimming and space removal.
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
        /// Null when no character was chosen; ProcessString then skips trimming and the centre
        /// action alike.
        /// </summary>
        private char[] _acTrim;

        private Regex _reCentre;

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

        public override string ProcessString(ProcessorContext processorContext, string strSource)
        {
            string strReturn = strSource;

            //Trim first if required
            if (_acTrim != null)
            {
                if (_bTrimFront)
                    strReturn = strReturn.TrimStart(_acTrim);
                if (_bTrimEnd)
                    strReturn = strReturn.TrimEnd(_acTrim);
                // Runs after trimming, so the centre pattern sees the already trimmed text.
                switch (_teAction)
                {
                    case Rule_SpaceRemove.TrimCentre.Leave:
                        //Don;t bother, we leave it for now
                        break;
                    // Each inner run, however long, becomes one copy of CollapseTo. For example,
                    // with tabs selected and CollapseTo ' ', 'a\t\t\tb' becomes 'a b'.
                    case Rule_SpaceRemove.TrimCentre.Collapse:
                        strReturn = _reCentre.Replace(strReturn, _strCollapseTo);
                        break;
                    case Rule_SpaceRemove.TrimCentre.Remove:
                        strReturn = _reCentre.Replace(strReturn, string.Empty);
                        break;
                    default:
                        break;
                }
            }

            return strReturn;
        }

        private void Initialize()
        {
            //Combine trimming characters.
            StringBuilder strbTrim = new StringBuilder();
            if (_bRemoveTabs)
                strbTrim.Append('\t');           
            if (_bRemoveCRNL)
            {
                strbTrim.Append('\r');
                strbTrim.Append('\n');
            }
            if (_bRemoveOther)
            {
                strbTrim.Append('\a');
                strbTrim.Append('\b');
                strbTrim.Append('\v');
                strbTrim.Append('\f');
            }
            if (!string.IsNullOrEmpty(_strTrim))
            {
                strbTrim.Append(_strTrim);
            }
            if (strbTrim.Length == 0)
            {
                _acTrim = null;
                _reCentre = null;
            }
            else
            {
                // The run pattern built below uses (?<!^) and (?!$), so a run may not start at the
                // very beginning of the string nor end at its very end. IgnoreCase matters only
                // for letters in TrimCharacters.
                _acTrim = new char[strbTrim.Length];
                strbTrim.CopyTo(0, _acTrim, 0, _acTrim.Length);

                //Build action centre regex, using escaped trim characters as replace set
                _reCentre = new Regex(@"(?<!^)[" + Search.EscapeRegex(strbTrim.ToString()) + @"]+(?!$)", RegexOptions.IgnoreCase | RegexOptions.Compiled | RegexOptions.Singleline);
            }
        }
    }
}
