/*
 * Strips runs of digits from the start, the end and the middle of a string, using three regexes
 * built once in the constructor from the rule's flags. ProcessString removes the leading run, then
 * the trailing run, then handles the middle runs in what remains. When IncludeNonChars is set,
 * non-word characters beside the digits are taken along with them.
 */
using System;
using System.Text.RegularExpressions;

using WelmeLio.Core.Text.RuleEngine.Rules;

namespace WelmeLio.Core.Text.RuleEngine.RuleProcessors
{
	public class Processor_NumbersRemove : Processor_Base
	{
    #region Member Variables
    private bool _bRemoveFront;
    private bool _bRemoveEnd;

    private Rule_NumbersRemove.RemoveCentre _teAction;
    private string _strCollapseTo;

    private bool _bIncludeNonChars;

    Regex _reFront;
    Regex _reCentre;
    Regex _reEnd;
    #endregion

    #region Constructors
    public Processor_NumbersRemove(Rule_NumbersRemove rbBuild) : base(rbBuild)
		{
      _bRemoveFront = rbBuild.RemoveFront;
      _bRemoveEnd   = rbBuild.RemoveEnd;
      _teAction     = rbBuild.CentreAction;
      _strCollapseTo = rbBuild.CentreCollapseTo;
      _bIncludeNonChars = rbBuild.IncludeNonChars;

      Initialize();
		}
    #endregion
    #region Properties
    #endregion

    #region Methods
    public override string ProcessString(ProcessorContext processorContext, string strSource)
    {
      string strReturnValue = strSource;

      if(_bRemoveFront)
      {
        strReturnValue = _reFront.Replace(strReturnValue, string.Empty);
      }
      if(_bRemoveEnd)
      {
        strReturnValue = _reEnd.Replace(strReturnValue, string.Empty);
      }

      // The centre step sees text already trimmed: with front and end removed and Remove chosen,
      // 12ab34cd56 becomes ab34cd56, then ab34cd, then abcd.
      switch(_teAction)
      {
        case Rule_NumbersRemove.RemoveCentre.Collapse:
          strReturnValue = _reCentre.Replace(strReturnValue, _strCollapseTo);
          break;
        case Rule_NumbersRemove.RemoveCentre.Remove:
          strReturnValue = _reCentre.Replace(strReturnValue, string.Empty);
          break;
        case Rule_NumbersRemove.RemoveCentre.Leave:
          break;
      }

      return strReturnValue;
    }
    
    private void Initialize()
    {
      string strDigits;
      string strCentreExpr  = string.Empty;

      if(_bIncludeNonChars)
      {
        strDigits = @"\W*\d+\W*";
      }
      else
      {
        strDigits = @"\d+";
      }

      // When the front is kept, the lookbehind stops the centre pattern from matching inside the
      // leading digit run; when the end is kept, the lookahead does the same for the trailing run.
      // With both kept and Remove chosen, 12ab34cd56 becomes 12abcd56.
      if(!_bRemoveFront)
      {
        strCentreExpr += _bIncludeNonChars ? @"(?<!^\W*\d*)" : @"(?<!^\d*)";
      }
      strCentreExpr += strDigits;
      if(!_bRemoveEnd)
      {
        strCentreExpr += @"(?!\d*$)";
      }

      _reFront  = new Regex("^" + strDigits, 
        RegexOptions.IgnoreCase | 
        RegexOptions.Compiled | 
        RegexOptions.Singleline);
      _reCentre = new Regex(strCentreExpr, 
        RegexOptions.IgnoreCase | 
        RegexOptions.Compiled | 
        RegexOptions.Singleline);
      _reEnd    = new Regex(strDigits + "$", 
        RegexOptions.IgnoreCase | 
        RegexOptions.Compiled | 
        RegexOptions.Singleline);
    }
    #endregion
  }
}
