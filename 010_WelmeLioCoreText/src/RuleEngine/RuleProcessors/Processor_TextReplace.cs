/*
 * Finds and replaces text with one regex built in the constructor from the search text, search
 * mode, case and whole-word settings. If that regex fails to build, the exception is swallowed,
 * and the processor then matches nothing and returns input unchanged.
 */
using System;
using System.Text;
using System.Text.RegularExpressions;

using WelmeLio.Core.Text;
using WelmeLio.Core.Text.Common;
using WelmeLio.Core.Text.Extensions;
using WelmeLio.Core.Text.RuleEngine.Rules;

namespace WelmeLio.Core.Text.RuleEngine.RuleProcessors
{
	public class Processor_TextReplace : Processor_Base
	{
    #region Member Variables
    private string                                _strSearchFor;
    private string                                _strReplaceWith;
    private bool                                  _bMatchCase;
    private bool                                  _bWholeWord;
    private Rule_TextReplace.SearchOptions       _soOptions;

    private Regex _reExpand;
    #endregion

    #region Constructors
    public Processor_TextReplace(Rule_TextReplace rbBuild) : base(rbBuild)
		{
      _strSearchFor   = rbBuild.SearchFor;
      _strReplaceWith = rbBuild.ReplaceWith;
      _bMatchCase     = rbBuild.MatchCase;
      _bWholeWord     = rbBuild.WholeWord;
      _soOptions      = rbBuild.SearchType;

      Initialize();
		}
    #endregion
    #region Properties
    #endregion

    #region Methods
    public override bool SupportsMatch()
    {
      return true;
    }
    
    public override bool IsMatch(string strSource)
    { 
      // An empty search text matches only an empty or null source, and ProcessString never
      // replaces with it.
      if(string.IsNullOrEmpty(_strSearchFor))
      {
        return string.IsNullOrEmpty(strSource);
      }

      return (_reExpand == null)? false: _reExpand.IsMatch(strSource);
    }
    
    public override string ProcessString(ProcessorContext processorContext, string strSource)
    {
      string strReturnValue = strSource;

      if(_strSearchFor.Length > 0 && _reExpand != null)
			{
        // Because Regex.Replace is used, $ sequences in the replacement are treated as group
        // substitutions in every search mode.
        strReturnValue = _reExpand.Replace(strSource, _strReplaceWith);
			}

      return strReturnValue;
    }
    private void Initialize()
    {
      StringBuilder sbBuffer = new StringBuilder();
      RegexOptions ro = RegexOptions.Compiled|RegexOptions.Singleline|RegexOptions.CultureInvariant;

      // CultureInvariant makes case-insensitive matching follow invariant culture rules.
      if (!_bMatchCase)
      {
        ro |= RegexOptions.IgnoreCase;
      }
      if(_bWholeWord)
      {
        sbBuffer.Append(@"\b");
      }

      // Normal text goes through EscapeRegex and Wildcard text through WildCardToRegexString
      // before joining the pattern; Regular_Expression text is used as written, and an unknown
      // mode leaves only the optional word boundaries.
      switch(_soOptions)
      {
        case Rule_TextReplace.SearchOptions.Normal:
          sbBuffer.Append(_strSearchFor.EscapeRegex());
          break;
        case Rule_TextReplace.SearchOptions.Regular_Expression:
          sbBuffer.Append(_strSearchFor);
          break;
        case Rule_TextReplace.SearchOptions.Wildcard:
          sbBuffer.Append(_strSearchFor.WildCardToRegexString());
          break;
      }

      if(_bWholeWord)
      {
        sbBuffer.Append(@"\b");
      }
      
      try
      {
        _reExpand = new Regex(sbBuffer.ToString(), ro);
      }
      catch { }

      // For regular expressions the replacement is unescaped once here, so sequences such as \t or
      // \n written in the rule become real characters.
      switch(_soOptions)
      {
        case Rule_TextReplace.SearchOptions.Regular_Expression:
          _strReplaceWith = System.Text.RegularExpressions.Regex.Unescape(_strReplaceWith);
          break;
      }
    }
    #endregion
  }
}
