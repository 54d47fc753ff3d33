using System.Linq;
using System.Windows.Forms;
using WelmeLio.Core.DynamicTable.Grid.EditorGrid;
using WelmeLio.Core.DynamicTable.GUI.Commands;
using WelmeLio.Core.DynamicTable.GUI.Dialogs;
using WelmeLio.Core.DynamicTable.ReportSource;
using WelmeLio.Core.Forms.CommandStructure;
using WelmeLio.Core.Forms.CommandStructure.Commands;
using WelmeLio.Core.Forms.Dialogs.Search;
using WelmeLio.Core.Text.Helper;

namespace WinFormsGrid
{
    /// <summary>
    /// The grid as the target of the search commands: 045's general commands run as 044's view commands.
    /// </summary>
    public class GridTarget : Target
    {
        public GridTarget(EditorGridView grid) : base(grid)
        {
            Add(typeof(CmdFindNext), typeof(CmdFindNextView));
            Add(typeof(CmdReplace), typeof(CmdReplaceView));
            Add(typeof(CmdReplaceAll), typeof(CmdReplaceAllView));
        }
    }

    /// <summary>
    /// A table in 043's editor grid, with Find (Ctrl+F), Find Next (F3) and Replace (Ctrl+H) opening
    /// 045's search dialog through 044's GridSearchInstance.
    /// </summary>
    public class GridForm : Form
    {
        private readonly Table _table;
        private readonly EditorGridView _grid = new EditorGridView { Dock = DockStyle.Fill };
        private readonly CommandBroker _broker;
        private GridSearchInstance _gsiSearch;

        public GridForm(Table table)
        {
            _table = table;
            _broker = new CommandBroker(this);
            _broker.Targets.AddTarget(new GridTarget(_grid));
            _broker.Loading = false;

            ToolStripMenuItem tsmiEdit = new ToolStripMenuItem("&Edit");
            // ShortcutKeys set as a property: Mono's WinForms ignores the keys given to the constructor.
            tsmiEdit.DropDownItems.Add(new ToolStripMenuItem("&Find...", null, (s, e) => Search().ShowFind()) { ShortcutKeys = Keys.Control | Keys.F });
            tsmiEdit.DropDownItems.Add(new ToolStripMenuItem("Find &Next", null, (s, e) => FindNext()) { ShortcutKeys = Keys.F3 });
            tsmiEdit.DropDownItems.Add(new ToolStripMenuItem("&Replace...", null, (s, e) => Search().ShowReplace()) { ShortcutKeys = Keys.Control | Keys.H });
            MenuStrip msMain = new MenuStrip();
            msMain.Items.Add(tsmiEdit);

            Controls.Add(_grid);
            Controls.Add(msMain);
            MainMenuStrip = msMain;
            ClientSize = new System.Drawing.Size(720, 420);
            _grid.DataSource = table.CreateSimpleView();
        }

        public Table Table => _table;

        public EditorGridView Grid => _grid;

        /// <summary>
        /// A search instance serves one dialog session (it disposes itself when its dialog closes).
        /// </summary>
        public GridSearchInstance Search()
        {
            if (_gsiSearch == null || !IsSearchOpen())
                _gsiSearch = new GridSearchInstance(this, _broker, _grid);
            return _gsiSearch;
        }

        private void FindNext()
        {
            // A bad expression shows its message, as the dialog's Find Next does.
            if (_gsiSearch != null && IsSearchOpen())
            {
                try
                {
                    _gsiSearch.FindNext();
                }
                catch (TextSearch.FindExpressionException f)
                {
                    MessageBox.Show(this, f.InnerException.Message, "Search/Replace Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
            else
            {
                Search().ShowFind();
            }
        }

        private bool IsSearchOpen() => Application.OpenForms.OfType<SearchReplace_Form>().Any(frm => frm.Owner == this);
    }
}
