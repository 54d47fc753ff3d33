/*
 * Generates a random string of weighted character types and adds it to the source. The constructor
 * turns the rule's include flags and weights into four weights. Each call picks a length, draws
 * characters by weight into a reused buffer and may wrap the result in padding. It then hands the
 * result to AddTextAction for placement.
 */
using System;
using System.Text;

using WelmeLio.Core.Text.Extensions;
using WelmeLio.Core.Text.RuleEngine.Rules;

namespace WelmeLio.Core.Text.RuleEngine.RuleProcessors
{
    public class Processor_TextAddRandom : Processor_Base
    {
        private readonly int _intMinLength;
        private readonly int _intMaxLength;
        private readonly string _strTextPadding;
        private readonly AddTextAction _ataAdd;

        /// <summary>
        /// Seeded from the low 32 bits of the current tick count; one generator serves every call.
        /// </summary>
        private readonly Random _randGen = new Random((int)DateTime.Now.Ticks);

        #region PASSWORD CHARS
        private const string PASSWORD_CHARS_LCASE = "abcdefgijkmnopqrstwxyz";
        private const string PASSWORD_CHARS_UCASE = "ABCDEFGHJKLMNPQRSTWXYZ";
        private const string PASSWORD_CHARS_NUMERIC = "0123456789";
        private const string PASSWORD_CHARS_SPECIAL = "*$-+?_&=!%{}/";
        #endregion

        private readonly StringBuilder _sbBuffer = new StringBuilder();

        /// <summary>
        /// The order is upper, lower, numbers, punctuation, matching the cases of the switch in
        /// ProcessString.
        /// </summary>
        private readonly int[] _aintWeights = new int[4];
        private readonly int _intTotalWeight;

        public Processor_TextAddRandom(Rule_TextAddRandom rbBuild)
            : base(rbBuild)
        {
            _intMinLength = rbBuild.MinLength;
            _intMaxLength = rbBuild.MaxLength;
            _strTextPadding = rbBuild.TextPadding; 
            _ataAdd = new AddTextAction(rbBuild.Position);

            // An excluded type gets weight 0 and is never chosen while the total weight is
            // positive.
            _aintWeights[0] = rbBuild.IncludeCharactersUpper ? rbBuild.CharactersWeightUpper : 0;            
            _aintWeights[1] = rbBuild.IncludeCharactersLower ? rbBuild.CharactersWeightLower : 0;            
            _aintWeights[2] = rbBuild.IncludeNumbers ? rbBuild.NumbersWeight : 0;
            _aintWeights[3] = rbBuild.IncludePunctuation ? rbBuild.PunctuationWeight : 0;            
            _intTotalWeight = _aintWeights[0] + _aintWeights[1] + _aintWeights[2] + _aintWeights[3];
        }

        public override string ProcessString(ProcessorContext processorContext, string strSource)
        {
            string strReturn = string.Empty;
            
            //Determine length
            int intLength = _intMinLength + _randGen.Next(_intMaxLength - _intMinLength);

            //Build
            int intWeightResult;
            int intWeightPos;
            string strCharSet;

            // The target length is MinLength plus Random.Next(MaxLength - MinLength), which stays
            // below that difference, so Min 8 and Max 12 give 8 to 11 characters.
            while (_sbBuffer.Length < intLength)
            {
                // Weighted pick: subtract each weight until the position falls below one. For
                // example, weights {2,1,1,0} map positions 0-1 to upper, 2 to lower and 3 to
                // numbers. If every weight is 0, the loop ends at 4 and the default case uses
                // upper case.
                intWeightPos = (int)(_randGen.NextDouble() * _intTotalWeight);
                for (intWeightResult = 0; intWeightResult < _aintWeights.Length; intWeightResult++)
                {
                    if (intWeightPos < _aintWeights[intWeightResult])
                        break;
                    intWeightPos -= _aintWeights[intWeightResult];
                }

                switch (intWeightResult)
                {
                    case 0: strCharSet = PASSWORD_CHARS_UCASE; break;
                    case 1: strCharSet = PASSWORD_CHARS_LCASE; break;
                    case 2: strCharSet = PASSWORD_CHARS_NUMERIC; break;
                    case 3: strCharSet = PASSWORD_CHARS_SPECIAL; break;
                    default: strCharSet = PASSWORD_CHARS_UCASE; break;
                }

                _sbBuffer.Append(strCharSet[_randGen.Next(0, strCharSet.Length)]);
            }

            //Add separation
            switch (_ataAdd.TextAction)
            {
                case AddTextAction.Action.AddFront:
                case AddTextAction.Action.AddEnd:
                    // For front and end placement, padding goes before the random text unless
                    // AddTextAction reports it at the start of the source. It goes after the text
                    // unless AddTextAction reports it at the end.
                    if (!_ataAdd.IsAtStart(strSource, _sbBuffer.Length))
                        _sbBuffer.Insert(0, _strTextPadding);
                    if (!_ataAdd.IsAtEnd(strSource, _sbBuffer.Length))
                        _sbBuffer.Append(_strTextPadding);
                    break;
            }

            //Add to string as required
            strReturn = _sbBuffer.ToString();

            //Clear buffer;
            _sbBuffer.Length = 0;

            // The buffer was emptied just above because the generation loop measures from its
            // current length; leftover characters would shorten the next call's text.
            return _ataAdd.Process(strSource, strReturn);
        }
    }
}
