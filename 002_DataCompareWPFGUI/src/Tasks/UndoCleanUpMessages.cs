/*
 * Request and result for the undo clean-up task: the root folder, an optional document folder name
 * and the retention period in hours go in; the root path and the count of deleted folders come
 * out.
 */
namespace DataCompare.WPFGUI.Tasks
{
    public class UndoCleanUpMessage
    {
        public string DirectoryPath { get; set; }

        public string DocumentID { get; set; }

        public int HoursToKeep { get; set; }
    }

    public class UndoCleanUpReply
    {

        public string DirectoryPath { get; set; }

        public int DirectoriesRemoved { get; set; }
    }
}
