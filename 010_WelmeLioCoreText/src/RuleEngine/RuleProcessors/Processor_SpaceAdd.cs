using System;
using Rule = WelmeLio.Core.Text.RuleEngine.Rules.Rule_SpaceAdd;
using WelmeLio.Core.Text.RuleEngine.Rules;
using WelmeLio.Core.Text.TextFile;
using WelmeLio.Core.Text.Common;
using System.Text;
using System.Collections.Generic;
using WelmeLio.Core.Text.Extensions;

namespace WelmeLio.Core.Text.RuleEngine.RuleProcessors
{
    /// <summary>
    /// Adds a space character in specific places in the string
    /// </summary>
    public class Processor_SpaceAdd : Processor_Base
    {
        private Rule.Placement _pExpWhere = Rule.Placement.Before;

        private string _strSpecificChars = "-";
        private Rule.CharacterClass _ccExpSource = Rule.CharacterClass.Capital_Letters;

        /// <summary> Create new processor giving the rule </summary>
        public Processor_SpaceAdd(Rule rbBuild)
            : base(rbBuild)
        {
            _pExpWhere = rbBuild.ExpandWhere;

            _strSpecificChars = rbBuild.SpecificCharacters;
            _ccExpSource = rbBuild.ExpandSource;
        }


        /// <summary> Apply the Selected rules </summary>
        /// <param name="fiFile">The file to process the name for</param>
        /// <param name="strSource">The name to process</param>
        /// <returns>The new name, with all rules applied</returns>
        public override string ProcessString(ProcessorContext processorContext, string strSource)
        {
            StringBuilder sbTemp = new StringBuilder();
            if (_ccExpSource == Rule.CharacterClass.Punctuation)
            {
                foreach (char cVal in strSource)
                {
                    // After and Around both put a space after the punctuation once the next character
                    // is seen, unless that one is a space, so none goes at the end of the string.
                    if (_pExpWhere != Rule.Placement.Before && cVal != ' ' && sbTemp.Length > 0 && char.IsPunctuation(sbTemp[sbTemp.Length - 1]))
                    {
                        sbTemp.Append(' ');
                    }
                    if (char.IsPunctuation(cVal))
                    {
                        // Adds the leading space unless one is already there or this is the first
                        // character, so runs of punctuation do not get doubled spaces before them.
                        if (_pExpWhere != Rule.Placement.After && sbTemp.Length > 0 && sbTemp[sbTemp.Length - 1] != ' ')
                        {
                            sbTemp.Append(' ');
                        }
                        sbTemp.Append(cVal);
                    }
                    else
                        sbTemp.Append(cVal);
                }
            }
            else
            {
                List<char> lstSpecific = null;
                if (_ccExpSource == Rule.CharacterClass.Specific_Characters)
                {
                    // Built once per call; the list is null for every other class, which ShouldAdd
                    // reads as no match.
                    lstSpecific = new List<char>(_strSpecificChars.ToCharArray());
                }
                foreach (char cSource in strSource)
                {
                    char cVal = cSource;
                    Rule.Placement pTemp = _pExpWhere;
                    switch (pTemp)
                    {
                        case Rule.Placement.Before:
                            // If last char was not a space, then add one between last char and this char
                            if (sbTemp.Length > 0 && sbTemp[sbTemp.Length - 1] != ' ')
                            {
                                if (ShouldAdd(lstSpecific, cVal))
                                {
                                    sbTemp.Append(' ');
                                }
                            }
                            break;
                        case Rule.Placement.After:
                            // After writes the space once the next character is seen,
                            // so the shared Append below writes this char after it.
                            if (cVal != ' ')
                            {
                                // If the last char matched and this char is not a space, then add one between them
                                if (sbTemp.Length > 0 && ShouldAdd(lstSpecific, sbTemp[sbTemp.Length - 1]))
                                {
                                    sbTemp.Append(' ');
                                }
                            }
                            break;
                    }
                    sbTemp.Append(cVal);
                }
            }
            return sbTemp.ToString();
        }

        /// <summary> do we insert a space? </summary>
        private bool ShouldAdd(List<char> lstSpecific, char chValue)
        {
            switch (_ccExpSource)
            {
                case Rule.CharacterClass.Numbers: return char.IsNumber(chValue);
                case Rule.CharacterClass.Letters: return char.IsLetter(chValue);
                case Rule.CharacterClass.Lower_Letters: return char.IsLower(chValue);
                case Rule.CharacterClass.Capital_Letters: return char.IsUpper(chValue);
                case Rule.CharacterClass.Specific_Characters: return (lstSpecific != null && lstSpecific.Contains(chValue));
            }
            // Punctuation never reaches here with a match because it is handled separately;
            // unknown classes add nothing.
            return false;
        }

    }
}
