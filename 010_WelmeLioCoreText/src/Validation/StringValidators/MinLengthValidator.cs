using WelmeLio.Core.Text.Validation.Interfaces;

namespace WelmeLio.Core.Text.Validation.StringValidators
{
  /// <summary>
  /// Passes when a string is at least the given length. An empty string passes only when the length
  /// is zero or less.
  /// </summary>
  public class MinLengthValidator : IValidationRule
  {
    private readonly int _intLength;

    public MinLengthValidator(int intLength)
    {
      _intLength = intLength;
    }

    /// <summary>
    /// strTest must not be null here. IsValid checks for null before calling this.
    /// </summary>
    public static bool Validate(string strTest, int intLength)
    {
      return (strTest.Length >= intLength);
    }

    public bool IsValid(object objTest)
    {
      var strTest = objTest as string;
      return (strTest != null && Validate(strTest, _intLength));
    }

    public string MakeMessage(string strObjectName)
    {
      return (strObjectName + " must be at least " + _intLength + " characters long");
    }
  } // end class
} // end namespace
