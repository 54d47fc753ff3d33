/*
 * Declares the view model behind the home edit panel. It is a zone-bound component view model that
 * implements IPanelCenter and holds no state of its own.
 */
using WelmeLio.Core.Architecture.ZoneManager;
using DataTools.WPFGUI.WindowView.Main.Interface;
using WelmeLio.ApplicationCore.WPF.ViewModel;
using WelmeLio.Core.MVVM.Extensions;
using WelmeLio.Core.MVVM.ViewModelList;
using DataTools.WPFGUI.Model;
using DataTools.Engine.Macro;
using DataTools.Engine.Operation.Events;
using DataApp.Shared.Engine.FormatList;
using WelmeLio.Core.TextTable.Storage.Shared.Interface;
using System.Windows;
using WelmeLio.Core.MVVM.Helper;
using System.Windows.Threading;
using WelmeLio.Core.TextTable.Storage.TextStore.Storage;
using WelmeLio.Core.WPFGUI.Messages;
using static DataTools.WPFGUI.WindowView.Main.PanelEdit.EditPanel_HomeModel;
using WelmeLio.Core.MVVM.Messages;
using WelmeLio.Core.TextTable;
using WelmeLio.Core.Collections;
using System.Configuration.Assemblies;
using DataTools.Engine.Operation.Definition;
using System.Windows.Controls;
using DataTools.WPFGUI.WindowView.Main.PanelEdit.SubPanels.SplitRow;
using DataTools.Engine.Operation.Definition.RowSplit;
using DataTools.Engine.Operation.Definition.Shared;
using DataTools.WPFGUI.WindowView.Main.PanelEdit.SubPanels.Shared;
using DataTools.WPFGUI.ViewControl.PreviewSource;
using DataApp.Shared.WPFGUI.Shared;
using DataTools.WPFGUI.ViewControl.TextFileOutput;
using DataTools.WPFGUI.ViewControl.ColumnSelectMulti;
using DataTools.WPFGUI.WindowView.Main.PanelEdit.SubPanels.Mapper;
using DataTools.WPFGUI.ViewControl.TextFileInput;

namespace DataTools.WPFGUI.WindowView.Main.PanelEdit
{
    /// <summary>
    /// It carries no properties or commands of its own, so anything the home view binds to must
    /// come from BaseComponentViewModel or IPanelCenter members supplied by the base.
    /// </summary>
    public class EditPanel_HomeModel : BaseComponentViewModel, IPanelCenter
    {
        /// <summary>
        /// The zone is only handed to the base; nothing else is set up, so there are no
        /// subscriptions to undo later.
        /// </summary>
        public EditPanel_HomeModel(ZoneBase zoneArea) : base(zoneArea)
        {
        }

        /// <summary>
        /// Overridden with an empty body because this model attaches no handlers and owns no
        /// disposable objects.
        /// </summary>
        protected override void DisposeObject()
        {
        }
    }
}
