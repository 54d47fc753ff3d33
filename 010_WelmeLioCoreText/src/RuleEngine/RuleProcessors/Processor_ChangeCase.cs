/*
 * Rewrites the case of a whole string using the case mode copied from its rule when the processor
 * is built. Upper and lower use the framework conversions under the current culture, while the
 * sentence, title and capitalise modes are handed to the Format helpers.
 */
using System;

using WelmeLio.Core.Text.Common;
using WelmeLio.Core.Text.RuleEngine.Rules;

namespace WelmeLio.Core.Text.RuleEngine.RuleProcessors
{
	public class Processor_ChangeCase : Processor_Base
	{
    #region Member Variables
    private Rule_ChangeCase.CaseChange _ccNewCase = Rule_ChangeCase.CaseChange.Title;
    #endregion

    #region Constructors
    public Processor_ChangeCase(Rule_ChangeCase rbBuild) : base(rbBuild)
    {
      _ccNewCase = rbBuild.NewCase;
    }
    #endregion
    #region Properties
    #endregion

    #region Methods
    public override string ProcessString(ProcessorContext processorContext, string strSource)
    {
      switch(_ccNewCase)
      {
        case Rule_ChangeCase.CaseChange.Upper:
          return strSource.ToUpper();
        case Rule_ChangeCase.CaseChange.Lower:
          return strSource.ToLower();
        case Rule_ChangeCase.CaseChange.Sentence:
          return Format.CaseSentence(strSource);
        case Rule_ChangeCase.CaseChange.Title:
          return Format.CaseTitle(strSource);
        case RuleEngine.Rules.Rule_ChangeCase.CaseChange.Capitalise:
          return Format.CaseCapitalise(strSource);
        // A mode value outside the five handled cases produces an empty string, not the unchanged
        // input.
        default:
          return string.Empty;
      }
    }
    #endregion
  }
}
