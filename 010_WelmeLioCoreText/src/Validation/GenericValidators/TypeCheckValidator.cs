using System;
using System.Globalization;
using WelmeLio.Core.Text.Validation.Interfaces;

namespace WelmeLio.Core.Text.Validation.GenericValidators
{
  /// <summary>
  /// Passes when a string can be converted to T using the format provider set in Culture.
  /// </summary>
  public class TypeCheckValidator<T> : IValidationRule
  {
    /// <summary>
    /// The current culture is read when the object is built. Set Culture to use a different one.
    /// </summary>
    private IFormatProvider _formatProvider = CultureInfo.CurrentCulture;

    public IFormatProvider Culture
    {
      get { return (_formatProvider); }
      set { _formatProvider = value; }
    } // end property

    public static bool Validate(string strTest)
    {
      return (Validate(strTest, CultureInfo.CurrentCulture));
    } // end method

    /// <summary>
    /// The result of the conversion is thrown away. Any exception counts as a failure.
    /// </summary>
    public static bool Validate(string strTest, IFormatProvider formatProvider)
    {
      try
      {
        Convert.ChangeType(strTest, typeof (T), formatProvider);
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
      return (strTest != null && Validate(strTest, _formatProvider));
    }

    public string MakeMessage(string strObjectName)
    {
      return (strObjectName + " is not a " + typeof (T).Name);
    } // end method
  } // end class
} // end namespace
