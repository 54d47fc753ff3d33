/*
 * Holds a directory path, a file filter mask and a day count.
 */
namespace WelmeLio.ApplicationCore.Boot.Tasks.Messages
{
    public class FileCleanUpMessage
    {
        public string DirectoryPath { get; set; }

        public string FileFilterMask { get; set; }

        public int DaysToKeep { get; set; }
    }
}
