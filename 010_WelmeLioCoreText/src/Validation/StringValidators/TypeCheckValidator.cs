using System;
using System.Globalization;
using WelmeLio.Core.Text.Validation.Interfaces;

namespace WelmeLio.Core.Text.Validation.StringValidators
{
  /// <summary>
  /// Passes when a string can be converted to the required type, using the format provider set in
  /// Culture.
  /// </summary>
  public class TypeCheckValidator : IValidationRule
  {
    private readonly Type _typRequired;
    /// <summary>
    /// The current culture is read when the object is built, so changes made to it later are not
    /// picked up unless Culture is set.
    /// </summary>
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

    public static bool Validate(string strTest, Type typRequired)
    {
      return (Validate(strTest, typRequired, CultureInfo.CurrentCulture));
    } // end method

    /// <summary>
    /// The result of the conversion is thrown away. Only whether it succeeds matters, and any
    /// exception counts as a failure.
    /// </summary>
    public static bool Validate(string strTest, Type typRequired, IFormatProvider formatProvider)
    {
      try
      {
        Convert.ChangeType(strTest, typRequired, formatProvider);
        return (true);
      }
      catch (Exception)
      {
        return (false);
      }
    } // end method

    /// <summary>
    /// A value that is not a string, or is null, fails before any conversion is tried.
    /// </summary>
    public bool IsValid(object objTest)
    {
      var strTest = objTest as string;
      return (strTest != null && Validate(strTest, _typRequired, _formatProvider));
    }

    public string MakeMessage(string strObjectName)
    {
      return (strObjectName + " is not a " + _typRequired.Name);
    }
  } // end class
} // end namespace
