using System;
using System.Globalization;
using WelmeLio.Core.Text.Validation.Interfaces;

namespace WelmeLio.Core.Text.Validation.OtherValidators
{
  /// <summary>
  /// Passes when any value, not only a string, can be converted to the required type.
  /// </summary>
  public class TypeCheckValidator : IValidationRule
  {
    private readonly Type _typRequired;
    private IFormatProvider _formatProvider = CultureInfo.CurrentCulture;

    public TypeCheckValidator(Type typRequired)
    {
      _typRequired = typRequired;
    } // end method

    public IFormatProvider Culture
    {
      set { _formatProvider = value; }
      get { return (_formatProvider); }
    } // end property

    public static bool Validate(object objTest, Type typRequired)
    {
      return (Validate(objTest, typRequired, CultureInfo.CurrentCulture));
    } // end method

    /// <summary>
    /// Any exception from the conversion counts as a failure. The outcome for null depends on what
    /// Convert.ChangeType does with the target type.
    /// </summary>
    public static bool Validate(object objTest, Type typRequired, IFormatProvider formatProvider)
    {
      try
      {
        Convert.ChangeType(objTest, typRequired, formatProvider);
        return (true);
      }
      catch (Exception)
      {
        return (false);
      }
    } // end method

    /// <summary>
    /// The value is passed on unchanged, with no null or string check first.
    /// </summary>
    public bool IsValid(object objTest)
    {
      return (Validate(objTest, _typRequired, _formatProvider));
    }

    public string MakeMessage(string strObjectName)
    {
      return (strObjectName + " is not a " + _typRequired.Name);
    }
  } // end class
} // end namespace
