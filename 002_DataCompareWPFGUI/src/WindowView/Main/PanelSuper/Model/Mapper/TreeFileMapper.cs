/*
 * Extension method that turns a FileRecord into a tree node. A directory record becomes a
 * StoreTreeDirectory, which starts with a placeholder child.
 */
using DataApp.Shared.Engine.DataLocation.Container.Model;

namespace DataCompare.WPFGUI.WindowView.Main.PanelSuper.Model.Mapper
{
    public static class TreeFileMapper
    {
        public static StoreTreeFile ToTreeFile(this FileRecord fileRecord)
        {
            if (fileRecord.IsDirectory())
            {
                return new StoreTreeDirectory(fileRecord);
            }
            else
            {
                return new StoreTreeFile(fileRecord);
            }
        }
    }
}
