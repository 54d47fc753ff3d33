using System;
using System.Text;
using System.Text.RegularExpressions;
using System.Collections.Generic;

using WelmeLio.Core.Text.Extensions;
using WelmeLio.Core.Text.RuleEngine.Rules;

namespace WelmeLio.Core.Text.RuleEngine.RuleProcessors
{
    /// <summary>
    /// Splits the source on a literal separator, reorders, copies or deletes parts by index, then
    /// joins them back with the same separator.
    /// </summary>
    public class Processor_SplitName : Processor_Base
    {
        private readonly StringBuilder _sbBuffer = new StringBuilder();
        private readonly List<int> _lstIndices = new List<int>();
        private readonly string _strSplitOn;
        private readonly Rule_SplitName.SplitAction _saAction;
        private readonly int _nPosition1;
        private readonly int _nPosition2;

        private Regex _reSplit;

        public Processor_SplitName(Rule_SplitName rbBuild)
            : base(rbBuild)
        {
            _strSplitOn = rbBuild.SplitOn;
            _saAction = rbBuild.Action;
            _nPosition1 = rbBuild.Position1;
            _nPosition2 = rbBuild.Position2;
            Initialize();
        }

        public override string ProcessString(ProcessorContext processorContext, string strSource)
        {
            //Pointless
            if (_nPosition1 == _nPosition2 && _saAction != Rule_SplitName.SplitAction.Delete)
                return strSource;

            //Split
            string[] aSplit = _reSplit.Split(strSource);

            //Nothing to do
            if (aSplit.Length <= 1)
                return strSource;

            //Build collection of indices to use for joining back together
            _sbBuffer.Length = 0;
            // Buffer and index list are fields reused on each call, so an instance is not meant
            // for parallel calls.
            _lstIndices.Clear();
            for (int i = 0; i < aSplit.Length; i++)
            {
                _lstIndices.Add(i);
            }

            //Move position around where required
            switch (_saAction)
            {
                case Rule_SplitName.SplitAction.Swap:
                    //Swap the two elements
                    if (InRange(_nPosition1, _lstIndices.Count) && InRange(_nPosition2, _lstIndices.Count))
                    {
                        // Both are in range here, so the two indices trade places.
                        _lstIndices[_nPosition2] = _nPosition1;
                        _lstIndices[_nPosition1] = _nPosition2;
                    }
                    break;
                case Rule_SplitName.SplitAction.Move:
                    //Remove item from list
                    _lstIndices.Remove(_nPosition1);
                    //Insert item at position like a copy
                    if (InRange(_nPosition2, _lstIndices.Count + 1))
                        _lstIndices.Insert(_nPosition2, _nPosition1);
                    break;
                case Rule_SplitName.SplitAction.Copy:
                    //Insert item at position - item is already there
                    if (InRange(_nPosition2, _lstIndices.Count + 1))
                        _lstIndices.Insert(_nPosition2, _nPosition1);
                    break;
                case Rule_SplitName.SplitAction.Delete:
                    //Remove item from list
                    _lstIndices.Remove(_nPosition1);
                    break;
            }

            //Build buffer string with indices
            for (int i = 0; i < _lstIndices.Count; i++)
            {
                int intIndex = _lstIndices[i];
                //Bounds check and escape
                if (InRange(intIndex, aSplit.Length))
                {
                    //Join the names back together
                    if (_sbBuffer.Length > 0)
                        _sbBuffer.Append(_strSplitOn);
                    _sbBuffer.Append(aSplit[intIndex]);
                }
            }

            //Save buffer to string
            return _sbBuffer.ToString();
        }

        private bool InRange(int intTest, int intCount)
        {
            return (intTest >= 0 && intTest < intCount);
        }

        private void Initialize()
        {
            //Build regex - do this at init so it is always valid
            _reSplit = new Regex(Search.EscapeRegex(_strSplitOn), RegexOptions.IgnoreCase | RegexOptions.Compiled);
        }
    }
}
