using System.Windows.Input;
using DataCompare.Engine.Actions.Constant;
using DataCompare.WPFGUI.Commands;
using DataCompare.WPFGUI.WindowView.Main.Interface;
using DataCompare.WPFGUI.WindowView.Main.Page.Shared.Constant;
using DataCompare.WPFGUI.WindowView.Main.Page.Shared.GridView.Shared;
using DataCompare.WPFGUI.WindowView.Main.Page.Shared.Interface;

namespace DataCompare.WPFGUI.WindowView.Main.Page.Shared.Panel
{
    /// <summary>
    /// Shown on a side of a compare page that has no document yet; named for that side.
    /// </summary>
    public class PanelStartModel : PanelBaseModel, IDocumentPanelStart
    {
        private readonly CommandSide _commandSide;

        public PanelStartModel(IPageCompare documentPage, CommandSide commandSide)
            : base(documentPage)
        {
            _commandSide = commandSide;
        }

        public override string Title => _commandSide == CommandSide.Left ? "Left Document" : "Right Document";

        public override string TitleExpanded => "Open a document to compare";

        public override string Name => null;

        public override bool DocumentLocked => false;

        public override DocumentPanelType ViewType => DocumentPanelType.Home;

        /// <summary>
        /// Opens a document on this side (the window's Send Left or Send Right).
        /// </summary>
        public ICommand CommandOpen => _commandSide == CommandSide.Left ? DocumentCommands.DocumentSendLeft : DocumentCommands.DocumentSendRight;
    }
}
