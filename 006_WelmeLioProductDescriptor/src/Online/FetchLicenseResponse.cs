/*
 * Holds a license string plus error and user messages, all null by default.
 */
namespace WelmeLio.Product.Descriptor.Online
{
	public class FetchLicenseResponse
	{
		public string License;
		public string ErrorMessage;
		public string UserMessage;
	}
}
