/*
 * Holds the end-marker string that StartDownload passes to the product-download call.
 */
namespace WelmeLio.ApplicationCore.UpdateDownload.Constant
{
    static class UpdateConstants
    {
        public const string DOWNLOAD_END_MARKER   = @"#RSP:EM#";
    }
}
