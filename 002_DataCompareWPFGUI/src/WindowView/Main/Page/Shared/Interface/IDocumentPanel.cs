/*
 * Contract for a panel shown in a compare page: it exposes the owning page and container, titles,
 * name and a lock flag, plus an activation hook.
 */
using System;
using System.ComponentModel;
using WelmeLio.Core.MVVM.EntityRelationship.Interface;

namespace DataCompare.WPFGUI.WindowView.Main.Page.Shared.Interface
{
    public interface IDocumentPanel : IViewModel, INotifyPropertyChanged, IDisposable
    { 
        WindowView.Main.Interface.IPageCompare DocumentPage { get; }
        WindowView.Main.Interface.IPageContainer PageContainer { get; }

        string Title { get; }
        string TitleExpanded { get; }
        string Name { get; }
        bool DocumentLocked { get; }

        void PageActivated();

    }
}
