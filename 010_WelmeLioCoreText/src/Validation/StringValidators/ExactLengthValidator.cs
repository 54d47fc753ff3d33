using WelmeLio.Core.Text.Validation.Interfaces;

namespace WelmeLio.Core.Text.Validation.StringValidators
{
  /// <summary>
  /// Passes only when a string's length is exactly the configured value.
  /// </summary>
  public class ExactLengthValidator : IValidationRule
  {
    private readonly int _intLength;

    public ExactLengthValidator(int intLength)
    {
      _intLength = intLength;
    }

    /// <summary>
    /// strTest must not be null here. IsValid checks for null before calling this.
    /// </summary>
    public static bool Validate(string strTest, int intLength)
    {
      return (strTest.Length == intLength);
    }

    /// <summary>
    /// A value that is not a string, or is null, fails.
    /// </summary>
    public bool IsValid(object objTest)
    {
      var strTest = objTest as string;
      return (strTest != null && Validate(strTest, _intLength));
    }

    public string MakeMessage(string strObjectName)
    {
      return (strObjectName + " must be " + _intLength + " characters long");
    }
  } // end class
} // end namespace
