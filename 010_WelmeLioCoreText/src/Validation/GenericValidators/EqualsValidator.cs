using System;
using WelmeLio.Core.Text.Validation.Interfaces;

namespace WelmeLio.Core.Text.Validation.GenericValidators
{
  /// <summary>
  /// Passes when the value compares equal to the configured value. If bNot is set, the result is
  /// reversed.
  /// </summary>
  public class EqualsValidator<T> : IValidationRule
    where T : IComparable<T>
  {
    private readonly bool _bNot;
    private readonly T _tValue;

    public EqualsValidator(T tValue, bool bNot)
    {
      _tValue = tValue;
      _bNot = bNot;
    }

    public static bool Validate(T tTest, T tValue, bool bNot)
    {
      // The comparison calls CompareTo on the stored value, so the value being tested may be null
      // for reference types.
      bool bResult = (tValue.CompareTo(tTest) == 0);
      if (!bNot)
      {
        return (bResult);
      }
      return (!bResult);
    }

    /// <summary>
    /// The cast throws when the value is not of type T.
    /// </summary>
    public bool IsValid(object objTest)
    {
      return (Validate((T) objTest, _tValue, _bNot));
    }

    public string MakeMessage(string strObjectName)
    {
      return (strObjectName + " should" + (_bNot ? " not" : string.Empty) + " be equal to " + _tValue);
    }
  } // end class
} // end namespace
