/*
 * Splits a string on a literal separator, matched without regard to case, and rebuilds it with the
 * parts reordered. ProcessString fills a list with the part indices 0..n-1 and edits that list to
 * swap, move, copy or delete. It then joins the listed parts with the separator text. The buffer
 * and the index list are fields reused on every call.
 */
using System;
using System.Text;
using System.Text.RegularExpressions;
using System.Collections.Generic;
using WelmeLio.Core.Text.RuleEngine.Rules;
using WelmeLio.Core.Text.TextFile;
using WelmeLio.Core.Text.Extensions;

namespace WelmeLio.Core.Text.RuleEngine.RuleProcessors
{
    /// <summary>
    /// Splits the string on a separator and rearranges the parts
    /// </summary>
    public class Processor_SplitName : Processor_Base
    {
        private string _strSplitOn = null;
        private Rule_SplitName.SplitAction _saAction;
        private int _nPosition1 = 0;
        private int _nPosition2;

        private Regex _reSplit = null;
        private StringBuilder _sbBuffer = new StringBuilder();
        private List<int> _lstIndices = new List<int>();

        /// <summary> Create new processor giving the rule </summary>
        public Processor_SplitName(Rule_SplitName rbBuild)
            : base(rbBuild)
        {
            _strSplitOn = rbBuild.SplitOn;
            _saAction = rbBuild.Action;
            _nPosition1 = rbBuild.Position1;
            _nPosition2 = rbBuild.Position2;

            Initialize();
        }

        /// <summary> Apply the Selected rules </summary>
        /// <param name="fiFile">The file to process the name for</param>
        /// <param name="strSource">The name to process</param>
        /// <returns>The new name, with all rules applied</returns>
        public override string ProcessString(ProcessorContext processorContext, string strSource)
        {
            // Equal positions make swap, move and copy no-ops, so only Delete goes on.
            if (_nPosition1 == _nPosition2 && _saAction != Rule_SplitName.SplitAction.Delete)
                return strSource;

            string[] astrSplit = _reSplit.Split(strSource);
            // No separator found means a single part, which is returned unchanged.
            if (astrSplit.Length <= 1)
                return strSource;

            _sbBuffer.Length = 0;
            _lstIndices.Clear();

            for (int i = 0; i < astrSplit.Length; ++i)
                _lstIndices.Add(i);

            switch (_saAction)
            {
                case Rule_SplitName.SplitAction.Swap:
                    // Example: "a-b-c" split on "-" with positions 0 and 2 gives indices [2,1,0]
                    // and "c-b-a"; an out-of-range position leaves the order as is.
                    if (InRange(_nPosition1, _lstIndices.Count) && InRange(_nPosition2, _lstIndices.Count))
                    {
                        _lstIndices[_nPosition2] = _nPosition1;
                        _lstIndices[_nPosition1] = _nPosition2;
                    }
                    break;
                case Rule_SplitName.SplitAction.Move:
                    // Remove takes out the value, which still equals its index here: positions 0
                    // and 2 on "a-b-c" give [1,2,0] and "b-c-a". The insert accepts Count as a
                    // position, so a part can move to the end.
                    _lstIndices.Remove(_nPosition1);
                    if (InRange(_nPosition2, _lstIndices.Count + 1))
                    {
                        _lstIndices.Insert(_nPosition2, _nPosition1);
                    }
                    break;
                case Rule_SplitName.SplitAction.Copy:
                    if (InRange(_nPosition2, _lstIndices.Count + 1))
                    {
                        // Copy keeps the original in place, so positions 0 and 1 give [0,0,1,2]
                        // and "a-a-b-c".
                        _lstIndices.Insert(_nPosition2, _nPosition1);
                    }
                    break;
                case Rule_SplitName.SplitAction.Delete:
                    _lstIndices.Remove(_nPosition1);
                    break;
            }

            for (int i = 0; i < _lstIndices.Count; ++i)
            {
                int nVal = _lstIndices[i];
                // Indices outside the parts, such as a moved or copied out-of-range position, are
                // skipped.
                if (InRange(nVal, astrSplit.Length))
                {
                    // The separator is added only once the buffer holds text, so empty parts at
                    // the front add no separator. It is the configured text, not the matched text,
                    // so a separator matched in a different case comes back in the configured
                    // case.
                    if (_sbBuffer.Length > 0)
                        _sbBuffer.Append(_strSplitOn);
                    _sbBuffer.Append(astrSplit[nVal]);
                }
            }

            return _sbBuffer.ToString();
        }


        private bool InRange(int intTest, int intCount)
        { return (intTest >= 0 && intTest < intCount); }

        private void Initialize()
        {
            // Generate the Regex for matching
            _reSplit = new Regex(_strSplitOn.EscapeRegex(),
                RegexOptions.IgnoreCase | RegexOptions.Compiled);
        }
    }
}
