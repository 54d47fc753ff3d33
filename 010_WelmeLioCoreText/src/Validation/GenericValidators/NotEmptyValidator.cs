using System;
using WelmeLio.Core.Text.Validation.Interfaces;

namespace WelmeLio.Core.Text.Validation.GenericValidators
{
  /// <summary>
  /// Treats null, the empty string and DBNull as empty. Any other value, including whitespace or
  /// zero, counts as not empty.
  /// </summary>
  public class NotEmptyValidator : IValidationRule
  {
    public static bool Validate(object objTest)
    {
      if (objTest == null)
      {
        return (false);
      }
      else if (objTest is string)
      {
        return (!string.IsNullOrEmpty((string) objTest));
      }
      else
      {
        // DBNull is compared by value so that database null values count as empty.
        return (!Equals(objTest, DBNull.Value));
      }
    } // end method

    public static bool IsNotEmpty(object objTest)
    {
      return (Validate(objTest));
    }

    public static bool IsEmpty(object objTest)
    {
      return (!Validate(objTest));
    }

    public bool IsValid(object objTest)
    {
      return (Validate(objTest));
    } // end method

    public string MakeMessage(string strObjectName)
    {
      return (strObjectName + " should not be empty");
    } // end method
  } // end class
} // end namespace
