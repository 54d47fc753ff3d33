/*
 * Fills the page-document contract for the start page with fixed values: it never reports changes,
 * hides the close button, has no file name, and its title and guide methods do nothing.
 */
using DataStream.WPFGUI.WindowView.Main.Interface;
using WelmeLio.ApplicationCore.WPF.ViewModel;
using WelmeLio.Core.Architecture.ZoneManager;

namespace DataStream.WPFGUI.WindowView.Main.Page.Start
{
    /// <summary>
    /// The page shown while no document is open.
    /// </summary>
    public class PageStartModel : BaseComponentViewModel, IStreamPageDocument
    {
        public PageStartModel(ZoneBase modelZone) : base(modelZone)
        {
        }

        public string Class => "Start";

        public string Title => "Start";

        public string Name => "Start";

        public string FileName => string.Empty;

        public bool ShowClose => false;

        public void UpdateTitle()
        {
        }

        public void ShowGuide()
        {
        }

        public bool Document_HasChanged() => false;

        /// <summary>
        /// Reports success while writing nothing, even though Document_CanSave returns false for
        /// this page.
        /// </summary>
        public bool Document_Save() => true;

        public bool Document_CanSave() => false;

        /// <summary>
        /// Save As is refused here, in line with Document_CanSaveAs returning false.
        /// </summary>
        public bool Document_SaveAs() => false;

        public bool Document_CanSaveAs() => false;

        public void Document_Close()
        {
        }
    }
}
