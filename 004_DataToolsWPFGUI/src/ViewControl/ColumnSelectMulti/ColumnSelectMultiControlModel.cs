using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using DataTools.WPFGUI.Model;
using WelmeLio.Core.MVVM.Helper;
using WelmeLio.Core.MVVM.ViewModel;
using WelmeLio.Core.TextTable.Storage.Shared.Interface;

namespace DataTools.WPFGUI.ViewControl.ColumnSelectMulti
{
    /// <summary>
    /// Picks several columns of a source table: the available columns and the selected ones, in
    /// the order picked. A new source drops selections whose column it no longer has, unless the
    /// picker only declares columns. A column is moved into the selected list, or out of it, by
    /// the commands, with the column as the parameter.
    /// </summary>
    public class ColumnSelectMultiControlModel : BaseViewModel
    {
        private readonly bool _declareOnly;
        private readonly ColumnItemCollection _viewColumnsSource = new ColumnItemCollection(true);
        private readonly ObservableCollection<ColumnItem> _viewColumnsSelected = new ObservableCollection<ColumnItem>();
        private string _selectedTitle = string.Empty;
        private RelayCommand _cmdSelectColumn;
        private RelayCommand _cmdRemoveColumn;

        public ColumnSelectMultiControlModel(bool declareOnly)
        {
            _declareOnly = declareOnly;
        }

        public string SelectedTitle
        {
            get => _selectedTitle;
            set => SetAndNotify(ref _selectedTitle, value);
        }

        public ColumnItemCollection ViewColumnsSource => _viewColumnsSource;

        public ObservableCollection<ColumnItem> ViewColumnsSelected => _viewColumnsSelected;

        public ICommand CommandSelectColumn => _cmdSelectColumn ?? (_cmdSelectColumn = new RelayCommand(
            o => _viewColumnsSelected.Add((ColumnItem)o),
            o => o is ColumnItem item && !_viewColumnsSelected.Contains(item)));

        public ICommand CommandRemoveColumn => _cmdRemoveColumn ?? (_cmdRemoveColumn = new RelayCommand(
            o => _viewColumnsSelected.Remove((ColumnItem)o),
            o => o is ColumnItem item && _viewColumnsSelected.Contains(item)));

        public IDataColumnCollection SourceColumns
        {
            get => _viewColumnsSource.SourceColumns;
            set
            {
                _viewColumnsSource.SourceColumns = value;
                if (!_declareOnly)
                {
                    // Selections are kept by column name, so a reloaded table keeps the same picks.
                    var names = _viewColumnsSelected.Select(item => item.Name).ToList();
                    _viewColumnsSelected.Clear();
                    foreach (string name in names)
                    {
                        ColumnItem item = _viewColumnsSource.FirstOrDefault(c => c.Name == name);
                        if (item != null)
                            _viewColumnsSelected.Add(item);
                    }
                }
                RaisePropertyChanged(nameof(SourceColumns));
            }
        }
    }
}
