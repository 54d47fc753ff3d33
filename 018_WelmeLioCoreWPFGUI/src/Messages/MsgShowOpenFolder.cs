using System;

// ReSharper disable once CheckNamespace
namespace WelmeLio.Core.WPFGUI.Messages
{
    // Messages from a view model to show a folder dialog
    public class MsgShowOpenFolder
    {
        public MsgShowOpenFolder()
        {
            // The root is the whole computer unless changed, and the new-folder button is hidden.
            RootFolder = Environment.SpecialFolder.MyComputer;
            ShowNewFolderButton = false;
        }

        // Optional title for the dialog
        public string Description { get; set; }

        // Initial folder
        public Environment.SpecialFolder RootFolder { get; set; }

        //  The user can create a new folder from the displayed dialog box. 
        public bool ShowNewFolderButton { get; set; }

        // Used when choosing a folder
        public string SelectedPath { get; set; }

        // User choice - proceed beyond the dialog
        public bool Proceed { get; set; }
    }
}
