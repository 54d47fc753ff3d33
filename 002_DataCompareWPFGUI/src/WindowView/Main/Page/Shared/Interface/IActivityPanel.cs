/*
 * Contracts for panels in a compare page's activity area. A panel exposes its title, type, minimum
 * height, owning page, an active flag, update-all and refresh commands, and calls to save and load
 * its state. The navigable variant adds four move commands: first, previous, next and last.
 */
using System;
using System.ComponentModel;
using System.Windows.Input;
using WelmeLio.Core.MVVM.EntityRelationship.Interface;
using WelmeLio.Core.Text.Serialisation;
using WelmeLio.Core.Text.Serialisation.Collections.ValueBag;
using WelmeLio.Core.WPFGUI.FileCollection;
using DataApp.Shared.Engine.FormatList;
using DataCompare.WPFGUI.WindowView.Main.Constant;

namespace DataCompare.WPFGUI.WindowView.Main.Page.Shared.Interface
{
    public interface IActivityPanel : IViewModel, INotifyPropertyChanged, IDisposable
    {
        bool ShowClose { get; }
        string Title { get; }
        ActivityPanelType PanelType { get; }
        /// <summary>
        /// The name is misspelled, but callers must use it exactly as written.
        /// </summary>
        int MinuminHeight { get; }
        WindowView.Main.Interface.IPageCompare DocumentPage { get; }
        bool IsActive { get; set; }
        ICommand CommandUpdateAll { get; }
        ICommand CommandRefresh { get; }

        void SaveState();
        void LoadState();
    }

    /// <summary>
    /// Navigable panels add first, previous, next and last movement on top of the base panel
    /// contract.
    /// </summary>
    public interface IActivityPanelNavigable : IActivityPanel, IViewModel, INotifyPropertyChanged, IDisposable
    {
        ICommand CommandMoveFirst { get; }
        ICommand CommandMovePrevious { get; }
        ICommand CommandMoveNext { get; }
        ICommand CommandMoveLast { get; }
    }

}
