/*
 * Three string fields, each null until the caller sets it.
 */
namespace WelmeLio.Product.Descriptor.Online
{
	public class ErrorResponse
	{
		public string LatestVersion;
		public string ErrorMessage;
		public string UserMessage;
	}
}
