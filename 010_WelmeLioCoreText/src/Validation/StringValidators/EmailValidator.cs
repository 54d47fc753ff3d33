using System.Text.RegularExpressions;
using WelmeLio.Core.Text.Validation.Interfaces;

namespace WelmeLio.Core.Text.Validation.StringValidators
{
  /// <summary>
  /// Checks that a value has an e-mail address shape. Letters are matched without regard to case.
  /// </summary>
  public class EmailValidator : IValidationRule
  {
    private readonly Regex _regexEmail;

    /// <summary>
    /// Each instance builds its own compiled pattern, so a rule object should be reused rather than
    /// created for every check.
    /// </summary>
    public EmailValidator()
    {
      // validate email format
      _regexEmail =
        new Regex(
          @"\A(?:[a-z0-9!#$%&'*+/=?^_`{|}~-]+(?:\.[a-z0-9!#$%&'*+/=?^_`{|}~-]+)*@(?:[a-z0-9](?:[a-z0-9-]*[a-z0-9])?\.)+[a-z0-9](?:[a-z0-9-]*[a-z0-9])?)\Z",
          RegexOptions.IgnoreCase | RegexOptions.Compiled);
    } // end method


    /// <summary>
    /// Builds a new validator, and so compiles the pattern again, on every call.
    /// </summary>
    public static bool Validate(string strEmail)
    {
      var oEmailValidator = new EmailValidator();
      return (oEmailValidator.IsValid(strEmail));
    }

    public bool IsValid(string strEmail)
    {
      // Null and empty strings always fail.
      if (string.IsNullOrEmpty(strEmail))
      {
        return (false);
      }
      else
      {
        // Any exception thrown during matching is treated as a failure instead of being passed on.
        try
        {
          return (_regexEmail.IsMatch(strEmail));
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
