/*
 * Removes numbers from text. It can drop a leading number, a trailing number, or both, and then it
 * removes, collapses to a fixed string, or leaves the numbers in between. Initialize builds three
 * regexes from the rule. The front and end removals run first, and the centre pass then works on
 * what remains. Optionally, the non-word characters around each number are treated as part of it.
 */
using System;
using System.Text.RegularExpressions;
using WelmeLio.Core.Text.RuleEngine.Rules;

namespace WelmeLio.Core.Text.RuleEngine.RuleProcessors
{
    public class Processor_NumbersRemove : Processor_Base
    {
        #region Constructor

        public Processor_NumbersRemove(Rule_NumbersRemove rbBuild) : base(rbBuild)
        {
            _bRemoveFront = rbBuild.RemoveFront;
            _bRemoveEnd = rbBuild.RemoveEnd;
            _teAction = rbBuild.CentreAction;
            _strCollapseTo = rbBuild.CentreCollapseTo;
            _bIncludeNonChars = rbBuild.IncludeNonChars;

            Initialize();
        }

        #endregion


        #region Method - override

        public override string ProcessString(ProcessorContext processorContext, string strSource)
        {
            string strResult = strSource;

            // Front removal runs before end removal and the centre pass. When the front is
            // removed, the centre regex has no lookbehind and may also take a number that becomes
            // leading once the first one is gone.
            if (_bRemoveFront) strResult = _reFront.Replace(strResult, string.Empty);
            if (_bRemoveEnd) strResult = _reEnd.Replace(strResult, string.Empty);

            switch (_teAction)
            {
                case Rule_NumbersRemove.RemoveCentre.Collapse:
                    // Each centre number becomes the collapse string. With both ends kept and "-"
                    // as the collapse string, "a1b22c" becomes "a-b-c".
                    strResult = _reCentre.Replace(strResult, _strCollapseTo);
                    break;
                case Rule_NumbersRemove.RemoveCentre.Remove:
                    strResult = _reCentre.Replace(strResult, string.Empty);
                    break;
                case Rule_NumbersRemove.RemoveCentre.Leave:
                    // Do nothing
                    break;
            }

            return strResult;
        }

        #endregion


        #region Method - private

        private void Initialize()
        {
            string strNumberRegex;
            var strCentreRegex = string.Empty;

            if (_bIncludeNonChars)
            {
                // This form also takes the punctuation and spaces around the number. Front removal
                // turns "01 - Name" into "Name".
                strNumberRegex = @"\W*\d+\W*";
            }
            else
            {
                strNumberRegex = @"\d+";
            }

            // When the front is kept, this lookbehind rejects a number that has only digits (and,
            // when non-word characters are included, leading non-word characters) before it back to
            // the start of the string. That keeps the leading number out of the centre
            // pass.
            if (!_bRemoveFront) strCentreRegex += _bIncludeNonChars ? @"(?<!^\W*\d*)" : @"(?<!^\d*)";

            strCentreRegex += strNumberRegex;

            // When the end is kept, this lookahead rejects a number that has only digits after it
            // up to the end, which keeps the trailing number out of the centre pass.
            if (!_bRemoveEnd) strCentreRegex += @"(?!\d*$)";

            _reFront = new Regex("^" + strNumberRegex, RegexOptions.Compiled | RegexOptions.Singleline | RegexOptions.IgnoreCase);
            _reCentre = new Regex(strCentreRegex, RegexOptions.Compiled | RegexOptions.Singleline | RegexOptions.IgnoreCase);
            _reEnd = new Regex(strNumberRegex + "$", RegexOptions.Compiled | RegexOptions.Singleline | RegexOptions.IgnoreCase);
        }

        #endregion


        #region Fields

        private readonly bool _bRemoveFront;
        private readonly bool _bRemoveEnd;
        private readonly Rule_NumbersRemove.RemoveCentre _teAction;
        private readonly string _strCollapseTo;
        private readonly bool _bIncludeNonChars;

        private Regex _reFront;
        private Regex _reCentre;
        private Regex _reEnd;

        #endregion
    }
}
