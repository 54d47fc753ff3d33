/*
 * Contract for the window-level container of pages. It exposes the instance title, the page
 * collection, the current page and current compare page, the selected super and sub panels with
 * their current instances, clipboard view profiles and the two recently used file lists. Its calls
 * open a compare, react after a save, show options, reset close-pending state, and refresh the
 * title, page state, progress, status and the lite message.
 */
using DataCompare.WPFGUI.WindowView.Main.Model;
using DataCompare.WPFGUI.WindowView.Main.Page.Shared.Panel;
using WelmeLio.Core.MVVM.EntityRelationship.Interface;
using WelmeLio.Core.MVVM.ViewModel;
using WelmeLio.Core.Text.Serialisation;
using WelmeLio.Core.WPFGUI.FileCollection;
using DataApp.Shared.Engine.FormatList;
using DataCompare.WPFGUI.WindowView.Main.Constant;

namespace DataCompare.WPFGUI.WindowView.Main.Interface
{
    public interface IPageContainer : IViewModel
    {
        string InstanceTitle { get; }
        CenterPageCollection Pages { get; }
        IPage PageCurrent { get; set; }
        /// <summary>
        /// A typed accessor for the current compare page, beside the settable PageCurrent.
        /// </summary>
        IPageCompare CompareCurrent { get; }

        SuperPanelType SuperPanelType { get; set; }
        ISuperPanel SuperPanelCurrent { get; }

        SubPanelType SubPanelType { get; set; }
        ISubPanel SubPanelCurrent { get; }

        BoundCollection<DataProfile> ClipboardViewProfiles { get;}

        #region File History

        MRUFileCollection DocumentMRULocations { get;}
        MRUFileCollection DocumentMRUFiles { get; }

        #endregion

        void Compare_Open(string fileName);
        void Document_AfterSave(PanelDocumentModel documentModel);

        void Options_Show();

        bool ResetClosePending();
        void UpdateApplicationTitle();
        void CheckPageState();
        void UpdateProgress();
        void UpdateStatus();

        void UpdateLiteMessage();

    }
}
