/*
 * Holds a directory path together with a count of files removed.
 */
namespace WelmeLio.ApplicationCore.Boot.Tasks.Messages
{
    public class FileCleanUpReply
    {
        public string DirectoryPath { get; set; }

        public int FilesRemoved { get; set; }
    }
}
