/*
 * Finds date, and optionally date-time, substrings with a regex built once from the rule's
 * settings, parses each under the match culture and rewrites the matches the rule selects. The
 * constructor copies every rule setting into fields and then calls Initialize, which builds both
 * the regex and the composite format string, so both exist before IsMatch or ProcessString run.
 * ProcessString walks the matches in order, copying the text between them unchanged, and either
 * reformats a selected match under the output culture or copies it back as found. The
 * StringBuilder field is shared by Initialize and ProcessString and is cleared before each use.
 */
using System;
using System.Text;
using System.Text.RegularExpressions;
using System.Runtime.Serialization;
using System.Globalization;

using WelmeLio.Core.Text;
using WelmeLio.Core.Text.Common;
using WelmeLio.Core.Text.RuleEngine.Rules;

namespace WelmeLio.Core.Text.RuleEngine.RuleProcessors
{
	public class Processor_DateTimeReplace : Processor_Base
	{
    #region Member Variables

    private Rule_DateTimeReplace.ReplaceMatch     _rmMatch;
    private DateTime                              _dtMatchDateTime;
    private bool                                  _bMatchIncludeTime;
    private bool                                  _bMatchWholeDateTime;
    private CultureInfo                           _ciMatchRegion;
    private int                                   _intMatchOffset;
    private Rule_DateTimeReplace.OffsetPosition   _opMatchOffsetAnchor;

    private Rule_DateTimeReplace.ReplaceOperation _roAction;
    private DateTime                              _dtActionDateTime;
    private bool                                  _bActionIncludeTime;
    private TimeSpan                              _tsActionTimeSpan;
  
    private Rule_DateTimeReplace.Format           _fmtOutput;
    private string                                _strFormatCustom;
    private CultureInfo                           _ciFormatRegion;
    private string                                _strFormat;
    
    StringBuilder _sbBuffer = new StringBuilder();
    Regex _reDateTime = null;
    
    /// <summary>
    /// Matches each run of one or more non-digit characters; used to swap whatever separators the
    /// text used for the match culture's own separators before parsing.
    /// </summary>
    Regex _reNotNumbers = new Regex(@"[^0-9]+", RegexOptions.Compiled);
    #endregion

    #region Constructors
    public Processor_DateTimeReplace(Rule_DateTimeReplace rbBuild) : base(rbBuild)
		{
      _rmMatch              = rbBuild.Match;
      _dtMatchDateTime      = rbBuild.MatchDateTime;
      _bMatchIncludeTime    = rbBuild.MatchIncludeTime;
      _bMatchWholeDateTime  = rbBuild.MatchWholeDateTime;
      _ciMatchRegion        = rbBuild.MatchRegion;
      _intMatchOffset       = rbBuild.MatchOffset;
      _opMatchOffsetAnchor  = rbBuild.MatchOffsetAnchor;

      _roAction             = rbBuild.Action;
      _dtActionDateTime     = rbBuild.ActionDateTime;
      _bActionIncludeTime   = rbBuild.ActionIncludeTime;
      _tsActionTimeSpan     = rbBuild.ActionTimeSpan;

      _fmtOutput            = rbBuild.OutputFormat;
      _strFormatCustom      = rbBuild.FormatCustom;
      _ciFormatRegion       = rbBuild.FormatRegion;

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
    
    /// <summary>
    /// True when the pattern occurs anywhere in the text; nothing is parsed here, so a match that
    /// would fail to parse as a date still counts.
    /// </summary>
    public override bool IsMatch(string strSource)
    {
      return _reDateTime.IsMatch(strSource);
    }
    
    public override string ProcessString(ProcessorContext processorContext, string strSource)
    {
      // In DateTime mode an unset match value (DateTime.MinValue) disables the rule, and the text
      // is returned without running the regex.
      if(_rmMatch == Rule_DateTimeReplace.ReplaceMatch.DateTime && _dtMatchDateTime == DateTime.MinValue)
      {
        return strSource;
      }

      MatchCollection  mcMatches = _reDateTime.Matches(strSource);
      int              charCount = 0;   // Count of characters copied so far
      int              countOfMatchesCopied = 0;
      // Index, among the matches, of the single match to change in Offset mode, and -1 otherwise.
      // From the end with 5 matches and offset 1 it is 5 - 1 - 1 = 3, the second to last; an
      // offset outside 0 to count-1 selects nothing.
      int              offsetToMatch = -1;

      switch(_rmMatch)
      {
        case Rule_DateTimeReplace.ReplaceMatch.Offset:
          switch(_opMatchOffsetAnchor)
          {
            case Rule_DateTimeReplace.OffsetPosition.Front:
              offsetToMatch = _intMatchOffset;
              break;
            case Rule_DateTimeReplace.OffsetPosition.End:
              offsetToMatch = mcMatches.Count - _intMatchOffset - 1;
              break;
          }
          break;
      }

      _sbBuffer.Length = 0;
      while (countOfMatchesCopied < mcMatches.Count)
      {
        Match mMatch = mcMatches[countOfMatchesCopied];
        Group gRealMatch = mMatch.Groups[0];

        // Copies the unmatched text between the end of the previous match (charCount) and the
        // start of this one.
        _sbBuffer.Append(strSource.Substring(charCount, gRealMatch.Index - charCount));

        // Each run of non-digits in the date group becomes the culture's date separator, so a
        // dotted or dashed date parses as if written with that separator. The ms group is never
        // parsed, yet it lies inside the match span, so a replacement drops it.
        string strDateTime = _reNotNumbers.Replace(mMatch.Groups["date"].Value, _ciMatchRegion.DateTimeFormat.DateSeparator);
        if(_bMatchIncludeTime)
        {
          strDateTime += " ";
          strDateTime += _reNotNumbers.Replace(mMatch.Groups["time"].Value,   _ciMatchRegion.DateTimeFormat.TimeSeparator);
        }

        DateTime dtParsed;

        bool bReplace = false;
        // A failed parse leaves bReplace false, so the match is copied back unchanged.
        if(DateTime.TryParse(strDateTime, 
                          _ciMatchRegion,
                          DateTimeStyles.AllowInnerWhite|DateTimeStyles.AllowLeadingWhite|DateTimeStyles.AllowTrailingWhite|DateTimeStyles.AssumeLocal,
                          out dtParsed))
        {
          switch(_rmMatch)
          {
            case Rule_DateTimeReplace.ReplaceMatch.DateTime:
              if(_bMatchIncludeTime)
              {
                // With time included the comparison is exact; seconds missing from the text parse
                // as zero.
                bReplace = dtParsed == _dtMatchDateTime;
              }
              else
              {
                // Without time only the calendar dates are compared, so any time part of the
                // configured value is ignored.
                bReplace = dtParsed.Date == _dtMatchDateTime.Date;
              }
              break;
            case Rule_DateTimeReplace.ReplaceMatch.Offset:
              // countOfMatchesCopied is the current match's index, so exactly one position is
              // chosen; if that match fails to parse it is left as it was.
              bReplace = countOfMatchesCopied == offsetToMatch;
              break;
            case Rule_DateTimeReplace.ReplaceMatch.All:
              bReplace = true;
              break;
          }
        }

        if(bReplace)
        {
          // do the replacement
          switch(_roAction)
          {// pass pretty part to formatter
            case Rule_DateTimeReplace.ReplaceOperation.Replace:
              // Replace keeps the parsed time of day unless the action includes time, in which
              // case the whole configured value takes over.
              if(_bActionIncludeTime)
              {
                dtParsed = _dtActionDateTime;
              }
              else
              {
                dtParsed = _dtActionDateTime.Date + dtParsed.TimeOfDay;    
              }
              break;
            case Rule_DateTimeReplace.ReplaceOperation.Add:
              dtParsed += _tsActionTimeSpan;
              break;
            case Rule_DateTimeReplace.ReplaceOperation.Subtract:
              dtParsed -= _tsActionTimeSpan;
              break;
            // Keep_Match leaves the value as parsed, so only its formatting changes.
            case Rule_DateTimeReplace.ReplaceOperation.Keep_Match:
              break;
          }

          // The {0:...} string from Initialize is applied under the output culture, not the match
          // culture.
          _sbBuffer.AppendFormat(_ciFormatRegion, _strFormat, dtParsed);
        }
        else
        {
          _sbBuffer.Append(gRealMatch.Value);
        }

        // Moves past this match so the next gap, or the final tail, starts after it.
        charCount = gRealMatch.Index + gRealMatch.Length;

        countOfMatchesCopied++;
      }

      // Copies whatever follows the last match, or the whole input when there were no matches.
      _sbBuffer.Append(strSource.Substring(charCount, strSource.Length - charCount));

      return _sbBuffer.ToString();
    }
    
    private void Initialize()
    {
      // The null checks mean each piece is built once; the constructor is the only caller.
      if(_reDateTime == null)
      {
        _sbBuffer.Length = 0;

        // A leading and trailing \b stop a date from being taken out of a longer run of digits,
        // because there is no boundary between two digits.
        if (_bMatchWholeDateTime)
        {
          _sbBuffer.Append(@"\b");
        }
        // Date shape: 1-4 digits, one separator that is neither a word character nor whitespace,
        // 1-2 digits, a separator, then 1-4 digits, so the four-digit part may come first or last.
        _sbBuffer.Append(@"(" +
                        @"(?<date>[0-9]{1,4}[^\w\s]{1}[0-9]{1,2}[^\w\s]{1}[0-9]{1,4})");
        if(_bMatchIncludeTime)
        {
          // Present only when time is configured: whitespace, hours and minutes with optional
          // seconds, then an optional fractional part captured as ms.
          _sbBuffer.Append(@"\s+" +
                          @"(?<time>[0-9]{1,2}[^\w\s]{1}[0-9]{1,2}([^\w\s]{1}[0-9]{1,2})?)"+
                          @"(?<ms>[^\w\s]{1}[0-9]+)?");
        }
        _sbBuffer.Append(@")");

        if (_bMatchWholeDateTime)
        {
          _sbBuffer.Append(@"\b");
        }

        _reDateTime  = new Regex(_sbBuffer.ToString(), 
                                    RegexOptions.IgnoreCase | 
                                    RegexOptions.Compiled | 
                                    RegexOptions.Singleline);
      }

      if(_strFormat == null)
      {
        _sbBuffer.Length = 0;

        // Builds a composite format string {0:X}, where X is a standard date format specifier or a
        // custom pattern; AppendFormat in ProcessString consumes it.
        _sbBuffer.Append(@"{0:");
        switch(_fmtOutput)
        {
          case Rule_DateTimeReplace.Format.Short_date:
            _sbBuffer.Append(@"d");
            break;
          case Rule_DateTimeReplace.Format.Long_date:
            _sbBuffer.Append(@"D");
            break;
          case Rule_DateTimeReplace.Format.Full_short_time:
            _sbBuffer.Append(@"f");
            break;
          case Rule_DateTimeReplace.Format.Full_long_time:
            _sbBuffer.Append(@"F");
            break;
          case Rule_DateTimeReplace.Format.General_short_time:
            _sbBuffer.Append(@"g");
            break;
          case Rule_DateTimeReplace.Format.General_long_time:
            _sbBuffer.Append(@"G");
            break;
          case Rule_DateTimeReplace.Format.Month_day:
            _sbBuffer.Append(@"M");
            break;
          case Rule_DateTimeReplace.Format.Internet:
            _sbBuffer.Append(@"R");
            break;
          case Rule_DateTimeReplace.Format.Sortable:
            // Sortable uses its own pattern with dots in the time rather than the standard s
            // specifier, so the output contains no colons.
            _sbBuffer.Append(@"yyyy-MM-dd HH.mm.ss");
            break;
          case Rule_DateTimeReplace.Format.Short_time:
            _sbBuffer.Append(@"t");
            break;
          case Rule_DateTimeReplace.Format.Long_time:
            _sbBuffer.Append(@"T");
            break;
          case Rule_DateTimeReplace.Format.Custom:
            // The custom pattern is inserted into the composite string exactly as written.
            _sbBuffer.Append(_strFormatCustom);
            break;
          case Rule_DateTimeReplace.Format.Year_month:
            _sbBuffer.Append(@"Y");
            break;
        }
        _sbBuffer.Append(@"}");
  
         _strFormat = _sbBuffer.ToString();
      }
    }
    #endregion
  }
}
