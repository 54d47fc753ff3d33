/*
 * Enums for license type and validation outcome, keeping Unknown apart from Invalid.
 */
namespace WelmeLio.ApplicationCore.Boot.Product.Licensing.Record
{
	public enum LicenseType
	{
		None,
		Free,
		Evaluation,
		Personal,
		Professional
	}

	public enum LicenseValidationStatus
	{
		Unknown,
		Invalid,
		Valid
	}
}
