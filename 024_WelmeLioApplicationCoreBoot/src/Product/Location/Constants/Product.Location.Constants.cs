/*
 * Locale signature statuses, which stop at 3 with no bad-computer-ID case, and place key strings.
 */
namespace WelmeLio.ApplicationCore.Boot.Product.Location.Constants
{
	public enum LocaleStatus
	{
		Unsigned = 0,
		BadSignature = 1,
		SignedInvalid = 2,
		SignedValid = 3
	}

	public static class KnownPlaces
	{
		public const string PLACE_COMPANY_HOME = "COMPANY_HOME";
		public const string PLACE_PRODUCT_API = "PRODUCT_API";
	}
}
