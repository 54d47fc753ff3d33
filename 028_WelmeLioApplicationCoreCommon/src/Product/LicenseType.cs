namespace WelmeLio.ApplicationCore.Common.Product
{
  // ATTENTION: do not change order, numerical values map to old enums
  public enum LicenseType
  {
    /// <summary>
    /// The numbers are stored or compared, so existing values must not change.
    /// </summary>
    None = 0,
    Beta = 1,
    Evaluation = 2,
    Personal = 3,
    Professional = 4
  }
} // LicenseType
