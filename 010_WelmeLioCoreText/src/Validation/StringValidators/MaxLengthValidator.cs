using WelmeLio.Core.Text.Validation.Interfaces;

namespace WelmeLio.Core.Text.Validation.StringValidators
{
  /// <summary>
  /// Passes when a string is no longer than the limit. A string of exactly the limit length passes.
  /// </summary>
  public class MaxLengthValidator : IValidationRule
  {
    private readonly int _intLength;

    public MaxLengthValidator(int intLength)
    {
      _intLength = intLength;
    }

    /// <summary>
    /// strTest must not be null here. IsValid checks for null before calling this.
    /// </summary>
    public static bool Validate(string strTest, int intLength)
    {
      return (strTest.Length <= intLength);
    }

    public bool IsValid(object objTest)
    {
      var strTest = objTest as string;
      return (strTest != null && Validate(strTest, _intLength));
    }

    public string MakeMessage(string strObjectName)
    {
      return (strObjectName + " must be " + _intLength + " characters or less long");
    }
  } // end class
} // end namespace
