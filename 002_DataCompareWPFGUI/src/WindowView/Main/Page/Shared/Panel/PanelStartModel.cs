using DataCompare.Engine.Actions.Constant;
using DataCompare.WPFGUI.WindowView.Main.Interface;
using DataCompare.WPFGUI.WindowView.Main.Page.Shared.Constant;
using DataCompare.WPFGUI.WindowView.Main.Page.Shared.GridView.Shared;
using DataCompare.WPFGUI.WindowView.Main.Page.Shared.Interface;
using WelmeLio.Core.MVVM.Helper;

namespace DataCompare.WPFGUI.WindowView.Main.Page.Shared.Panel
{
    /// <summary>
    /// Shown on a side of a compare page that has no document yet; it opens one for that side.
    /// </summary>
    public class PanelStartModel : PanelBaseModel, IDocumentPanelStart
    {
        private readonly CommandSide _commandSide;
        private RelayCommand _cmdOpen;

        public PanelStartModel(IPageCompare documentPage, CommandSide commandSide)
            : base(documentPage)
        {
            _commandSide = commandSide;
        }

        public CommandSide Side => _commandSide;

        public override string Title => _commandSide == CommandSide.Left ? "Left Document" : "Right Document";

        public override string TitleExpanded => "Open a document to compare";

        public override string Name => null;

        public override bool DocumentLocked => false;

        public override DocumentPanelType ViewType => DocumentPanelType.Home;

        /// <summary>
        /// Asks for a file and opens it on this side.
        /// </summary>
        public RelayCommand CommandOpen => _cmdOpen ??= new RelayCommand(ActionOpen, objParam => DocumentPage?.IsProcessing == false);

        private void ActionOpen(object objParam)
        {
            var dialog = new Microsoft.Win32.OpenFileDialog
            {
                Filter = "Delimited text (*.csv;*.tsv;*.txt)|*.csv;*.tsv;*.txt|All files (*.*)|*.*"
            };
            if (dialog.ShowDialog() == true)
                DocumentPage.Document_Open(_commandSide, dialog.FileName);
        }
    }
}
