/*
 * Contract for a page in a window. It provides the title and expanded title, the name, whether a
 * close button shows, whether a close is pending, and a nullable storage state. It also has hooks
 * to activate the page, refresh its title and set the close-pending flag, and it is disposable.
 */
using System;
using DataCompare.Engine.Document.Constant;
using DataCompare.WPFGUI.WindowView.Main.Page.Shared.Model;
using WelmeLio.Core.Architecture;
using WelmeLio.Core.MVVM.EntityRelationship.Interface;
using WelmeLio.Core.Text.Serialisation;
using WelmeLio.Core.Text.Serialisation.Collections.ValueBag;

namespace DataCompare.WPFGUI.WindowView.Main.Interface
{
    public interface IPage : IDisposable
    {
        string Title { get; }
        string TitleExpanded { get; }
        string Name { get; }
        bool ShowClose { get; }
        bool ClosePending { get; }

        StorageState? StorageStatus { get; }

        void PageActivated();
        void UpdateTitle();
        void UpdateClosePending(bool pending);
    }
 


}
