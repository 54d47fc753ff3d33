/*
 * Holds the file name produced by an asynchronous online download.
 */
namespace WelmeLio.Core.WEB.Action
{
    public class AsyncOnlineDownloadResult
    {
        public string FileName { get; set; }
    }
}
