/*
 * Names of known places as string constants, each equal to its own name without the PLACE_ prefix.
 */
namespace WelmeLio.ApplicationCore.Common.Location.Constants
{
    public static class KnownPlaces
    {
        public const string PLACE_COMPANY_HOME = "COMPANY_HOME";
        public const string PLACE_PRODUCT_API = "PRODUCT_API";
        public const string PLACE_SYNC_API = "SYNC_API";
    }
}
