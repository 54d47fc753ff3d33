using System;
using WelmeLio.Core.Text.Validation.Interfaces;

namespace WelmeLio.Core.Text.Validation.StringValidators
{
  /// <summary>
  ///   Compare email domains. Returns true if the greatest common
  ///   number of suffixes is greater than 1
  /// </summary>
  /// <example>
  ///   "A","B" Returns False (1)
  ///   "A.B.C", "D.C" Returns False (1)
  ///   "A.B.C","D.B.C" Returns True (2)
  /// </example>
  public class EmailDomainValidator : IValidationRule
  {
    private static readonly char[] _acEmailSplit = new[] {'@', '.'};
    private readonly string _domainCheck;

    public EmailDomainValidator(string domainCheck)
    {
      _domainCheck = domainCheck;
    }

    public static bool Validate(string emailTest, string domainCheck)
    {
      // A null or blank input on either side always fails.
      if (string.IsNullOrWhiteSpace(domainCheck) || string.IsNullOrWhiteSpace(emailTest))
      {
        return (false);
      }
      string[] arrayDomain = domainCheck.Split(_acEmailSplit, StringSplitOptions.RemoveEmptyEntries);
      string[] arrayEmail = emailTest.Split(_acEmailSplit, StringSplitOptions.RemoveEmptyEntries);
      int iDomain = arrayDomain.Length - 1;
      int iEmail = arrayEmail.Length - 1;
      int iMatch = 0;
      for (; iDomain >= 0 && iEmail >= 0; iDomain--, iEmail--)
      {
        if (string.Compare(arrayDomain[iDomain], arrayEmail[iEmail], StringComparison.OrdinalIgnoreCase) != 0)
        {
          break;
        }
        iMatch++;
      }
      // A single shared part, such as only the top-level domain, is not enough to count as a
      // match.
      return (iMatch > 1);
    }

    /// <summary>
    /// A value that is not a string, or is null, fails.
    /// </summary>
    public bool IsValid(object objTest)
    {
      var strTest = objTest as string;
      return (strTest != null && Validate(strTest, _domainCheck));
    }

    public string MakeMessage(string strObjectName)
    {
      return (strObjectName + " does not match " + _domainCheck);
    }
  } // end class
} // end namespace
