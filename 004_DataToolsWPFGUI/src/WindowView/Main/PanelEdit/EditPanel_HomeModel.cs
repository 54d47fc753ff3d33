using WelmeLio.Core.Architecture.ZoneManager;
using DataTools.WPFGUI.WindowView.Main.Interface;
using DataApp.Shared.Engine.Exchange.Database;
using WelmeLio.ApplicationCore.WPF.ViewModel;
using DataTools.WPFGUI.Engine.Extensions;
using WelmeLio.Core.MVVM.Extensions;
using DataTools.WPFGUI.Outside;
using WelmeLio.Core.MVVM.ViewModelList;
using WelmeLio.Core.MVVM.TreeList;
using DataTools.WPFGUI.Model;
using DataTools.Engine.FormatList.Data;
using DataTools.Engine.Service.Column;
using DataTools.Engine.Operation.Logic.Specific;
using DataTools.WPFGUI.WindowView.Helper;
using DataTools.Engine.Macro;
using DataTools.Engine.Format;
using DataTools.Engine.Operation.Extensions;
using DataTools.Engine.Operation.Events;
using DataApp.Shared.Engine.FormatList;
using DataTools.Engine.Sequence.Extensions;
using WelmeLio.Core.Architecture.Zone;
using DataApp.Shared.WPFGUI.DialogView.ViewControl.ColumnSelect;
using WelmeLio.Core.TextTable.Storage.Shared.Interface;
using WelmeLio.ApplicationCore.WPF.View;
using WelmeLio.Core.MVVM.Model;
using System.Windows;
using WelmeLio.Core.MVVM.Helper;
using System.Windows.Threading;
using WelmeLio.Core.TextTable.Storage.TextStore.Storage;
using DataApp.Shared.Engine.Operation.Logic.Extensions;
using WelmeLio.Core.WPFGUI.Messages;
using DataApp.Shared.Engine.Core.Table;
using static DataTools.WPFGUI.WindowView.Main.PanelEdit.EditPanel_HomeModel;
using DataApp.Shared.Engine.Exchange.Stage.Model;
using WelmeLio.Core.MVVM.Messages.Lifecycle;
using WelmeLio.Core.MVVM.Messages;
using WelmeLio.Core.TextTable;
using WelmeLio.Core.MVVM.Enum;
using WelmeLio.Core.Collections;
using WelmeLio.Core.WPFGUI.Messages.Lifecycle;
using DataApp.Shared.Engine.Core.Shared;
using DataTools.Engine.Operation.Events.Model;
using WelmeLio.Core.Designer;
using System.Configuration.Assemblies;
using DataTools.Engine.Operation.Definition.RowDeduplicate;
using WelmeLio.Core.WPFGUI.TextEditor.Utility;
using DataTools.Engine.Operation.Definition;
using WelmeLio.Core.MVVM.ExtUi;
using System.Windows.Controls;
using WelmeLio.Core.TextTable.Addressable.Temporary;
using DataTools.WPFGUI.WindowView.Main.PanelEdit.SubPanels.SplitRow;
using DataTools.Engine.Operation.Definition.RowSplit;
using WelmeLio.Core.WPFGUI.AttachedProperties.Actions.Support;
using DataTools.Engine.Operation.Definition.Shared;
using DataTools.WPFGUI.WindowView.Main.PanelEdit.SubPanels.Shared;
using DataTools.WPFGUI.ViewControl.ScriptEdit;
using DataTools.WPFGUI.ViewControl.PreviewSource;
using DataApp.Shared.WPFGUI.Shared;
using DataTools.WPFGUI.ViewControl.TextFileOutput;
using DataTools.WPFGUI.ViewControl.ColumnSelectMulti;
using DataTools.WPFGUI.ViewControl.ColumnSelectInput;
using DataTools.WPFGUI.ViewControl.ColumnSelectOutput;
using DataTools.WPFGUI.ViewControl.ColumnSelectTabBar;
using WelmeLio.Core.Designer.ObjJson;
using DataTools.WPFGUI.WindowView.Main.PanelEdit.SubPanels.Mapper;
using WelmeLio.Core.WPFGUI.Extensions.ObjectExtensions;
using DataApp.Shared.Engine.Operation.Model.Shared;
using DataTools.WPFGUI.ViewControl.TextFileInput;

namespace DataTools.WPFGUI.WindowView.Main.PanelEdit
{
    /// <summary>
    /// Placeholder centre panel with no state and nothing to dispose.
    /// </summary>
    public class EditPanel_HomeModel : BaseComponentViewModel, IPanelCenter
    {
        /// <summary>
        /// Everything is handled by the base view model.
        /// </summary>
        public EditPanel_HomeModel(ZoneBase zoneArea) : base(zoneArea)
        {
        }

        /// <summary>
        /// There is nothing to release here, and the base disposal is not called.
        /// </summary>
        protected override void DisposeObject()
        {
        }
    }
}
