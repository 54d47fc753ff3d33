using System;
using WelmeLio.Core.Text.Validation.Interfaces;

namespace WelmeLio.Core.Text.Validation.GenericValidators
{
  /// <summary>
  /// Checks that a value lies within the range from lower to upper, with both ends included. If
  /// bNot is set, the result is reversed.
  /// </summary>
  public class BetweenValidator<T> : IValidationRule
    where T : IComparable<T>
  {
    private readonly bool _bNot;
    private readonly T _tLower;
    private readonly T _tUpper;

    public BetweenValidator(T tLower, T tUpper, bool bNot)
    {
      _tLower = tLower;
      _tUpper = tUpper;
      _bNot = bNot;
    }

    public static bool Validate(T tTest, T tLower, T tUpper, bool bNot)
    {
      // This is true when the value falls outside the range. For example, with the range 1 to 5,
      // the value 0 gives true and the value 5 gives false.
      bool bResult = (tLower.CompareTo(tTest) > 0 || tUpper.CompareTo(tTest) < 0);
      if (!bNot)
      {
        return (!bResult);
      }
      return (bResult);
    }

    /// <summary>
    /// The cast throws if the value is not of type T, or if it is null and T is a value type.
    /// </summary>
    public bool IsValid(object objTest)
    {
      return (Validate((T) objTest, _tLower, _tUpper, _bNot));
    }

    public string MakeMessage(string strObjectName)
    {
      return (strObjectName + " should" + (_bNot ? " not" : string.Empty) + " be between " + _tLower + " and " + _tUpper);
    }
  } // end class
} // end namespace
