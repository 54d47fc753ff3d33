/*
 * Holds the latest version and two message strings in public fields.
 */
namespace WelmeLio.Product.Descriptor.Online
{
	public class VersionResponse
	{
		public string LatestVersion;
		public string ErrorMessage;
		public string UserMessage;

		public VersionResponse()
		{
		}

		/// <summary>
		/// Builds an error result: the message is kept, and the other two fields become empty
		/// rather than null.
		/// </summary>
		public VersionResponse(string strErrorMessage)
		{
			LatestVersion = string.Empty;
			ErrorMessage = strErrorMessage;
			UserMessage = string.Empty;
		}
	}
}
