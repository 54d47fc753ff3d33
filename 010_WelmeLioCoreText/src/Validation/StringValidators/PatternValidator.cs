using System.Text.RegularExpressions;
using WelmeLio.Core.Text.Validation.Interfaces;

namespace WelmeLio.Core.Text.Validation.StringValidators
{
  /// <summary>
  /// Checks a string against a regular expression that the caller supplies. An invalid expression
  /// throws in the constructor.
  /// </summary>
  public class PatternValidator : IValidationRule
  {
    private readonly Regex _regexCheck;

    public PatternValidator(string strRegexEpression)
    {
      _regexCheck = new Regex(strRegexEpression, RegexOptions.Compiled);
    } // end method

    /// <summary>
    /// Only the options passed here are used, so the Compiled option is not added for this
    /// overload.
    /// </summary>
    public PatternValidator(string strRegexEpression, RegexOptions regexOptions)
    {
      _regexCheck = new Regex(strRegexEpression, regexOptions);
    } // end method


    /// <summary>
    /// Builds and compiles a new regex on every call. The pattern comes first and the tested string
    /// second.
    /// </summary>
    public static bool Validate(string strRegexEpression, string strTest)
    {
      var oPatternValidator = new PatternValidator(strRegexEpression);
      return (oPatternValidator.IsValid(strTest));
    }

    public bool IsValid(string strTest)
    {
      // Null and empty strings fail even when the pattern would accept an empty string.
      if (string.IsNullOrEmpty(strTest))
      {
        return (false);
      }
      else
      {
        // Any exception thrown during matching is treated as a failure.
        try
        {
          return (_regexCheck.IsMatch(strTest));
        }
        catch
        {
        }
      }
      return (false);
    } // end method

    public bool IsValid(object objTest)
    {
      return (IsValid(objTest as string));
    } // end method

    public string MakeMessage(string strObjectName)
    {
      return (strObjectName + " is not in the correct email format");
    } // end method
  } // end class
} // end namespace
