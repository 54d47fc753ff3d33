/*
 * Defines the contract for the main window's centre pages and a document variant. Every page is
 * disposable and exposes its class, title, name and close-button flag. Document pages add a file
 * name, change, save, save-as and close operations, with Can methods to query before saving.
 */
using System;

namespace DataStream.WPFGUI.WindowView.Main.Interface
{
    public interface IStreamPage : IDisposable
    {
        string Class { get; }

        string Title { get; }

        string Name { get; }

        /// <summary>
        /// If a close button should be shown for all the pages.
        /// </summary>
        bool ShowClose { get; }

        void UpdateTitle();
    }

    public interface IStreamPageDocument : IStreamPage
    {

        string FileName { get; }

        #region Document Related 

        //------------------------------

        void ShowGuide();

        bool Document_HasChanged();

        bool Document_Save();

        bool Document_CanSave();

        bool Document_SaveAs();

        bool Document_CanSaveAs();

        void Document_Close();

        #endregion

    }


}
