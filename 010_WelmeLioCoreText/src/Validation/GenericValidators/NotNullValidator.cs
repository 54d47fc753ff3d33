using WelmeLio.Core.Text.Validation.Interfaces;

namespace WelmeLio.Core.Text.Validation.GenericValidators
{
  /// <summary>
  /// Passes for any value that is not null. Empty strings and DBNull both pass.
  /// </summary>
  public class NotNullValidator : IValidationRule
  {
    public static bool Validate(object objTest)
    {
      return (objTest != null);
    } // end method

    public bool IsValid(object objTest)
    {
      return (Validate(objTest));
    } // end method

    public string MakeMessage(string strObjectName)
    {
      return (strObjectName + " is null");
    } // end method
  } // end class
} // end namespace
