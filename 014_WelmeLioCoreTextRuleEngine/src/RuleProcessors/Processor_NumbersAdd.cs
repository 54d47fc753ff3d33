/*
 * Builds a sequence number for each item from a start value, a step and the item's index in the
 * context. It formats the number with optional zero padding, wraps it in padding text and places
 * it in the source through AddTextAction at the rule's position. Initialize builds the number
 * format once at construction.
 */
using System;
using System.Linq;
using System.Text;
using WelmeLio.Core.Text.RuleEngine.Rules;

namespace WelmeLio.Core.Text.RuleEngine.RuleProcessors
{
    public class Processor_NumbersAdd : Processor_Base
    {
        public Processor_NumbersAdd(Rule_NumbersAdd rbBuild) : base(rbBuild)
        {
            _nStart = rbBuild.Start;
            _nStep = rbBuild.Step;
            _nZeroPadding = rbBuild.ZeroPadding;
            _strTextPadding = rbBuild.TextPadding;
            _ataAdd = new AddTextAction(rbBuild.Position);
            Initialize();
        }

        #region Overrides

        public override string ProcessString(ProcessorContext processorContext, string strSource)
        {
            // With a start of 1, a step of 2 and an index of 3, the number is 1 + 2*3 = 7.
            int nVal = _nStart + (_nStep * processorContext.Index);

            _sbBuffer.Length = 0;

            _sbBuffer.AppendFormat(_strFormat, nVal);

            switch (_ataAdd.TextAction)
            {
                case AddTextAction.Action.AddFront:
                case AddTextAction.Action.AddEnd:
                    // Padding text is added on each side of the number only where AddTextAction
                    // does not report that side as the start or end of the source.
                    if (!_ataAdd.IsAtStart(strSource, _sbBuffer.Length)) _sbBuffer.Insert(0, _strTextPadding);
                    if (!_ataAdd.IsAtEnd(strSource, _sbBuffer.Length)) _sbBuffer.Append(_strTextPadding);
                    break;
            }

            return _ataAdd.Process(strSource, _sbBuffer.ToString());
        }

        private void Initialize()
        {
            _sbBuffer.Length = 0;
            _sbBuffer.Append("{0");

            if (_nZeroPadding > 0)
            {
                _sbBuffer.Append(":");
                // Writes one more zero than the padding count. A padding of 2 gives "{0:000}", so
                // 7 becomes "007". A padding of 0 leaves "{0}".
                _sbBuffer.Append('0', _nZeroPadding + 1);
            }

            _sbBuffer.Append("}");

            _strFormat = _sbBuffer.ToString();
        }
        #endregion

        #region Fields

        private readonly StringBuilder _sbBuffer = new StringBuilder();
        private readonly int _nStart;
        private readonly int _nStep;
        private readonly int _nZeroPadding;
        private readonly string _strTextPadding;
        private readonly AddTextAction _ataAdd;
        private string _strFormat;

        #endregion
    }
}
