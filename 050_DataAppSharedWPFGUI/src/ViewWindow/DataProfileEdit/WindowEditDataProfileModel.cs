/*
 * Holds a DataProfileEditParams and mirrors its profile collection into ProfilesView, so the
 * window lists copies that the add and remove commands change. Each change reloads the whole view
 * from the collection, and the save command passes the edited collection back through the
 * parameters' save action.
 */
using System.Linq;
using DataApp.Shared.Engine.FormatList;
using DataApp.Shared.WPFGUI.ViewWindow.DataProfileEdit.Params;
using WelmeLio.ApplicationCore.WPF.ViewModel;
using WelmeLio.Core.MVVM.Helper;
using WelmeLio.Core.MVVM.ViewModel;

namespace DataApp.Shared.WPFGUI.ViewWindow.DataProfileEdit
{
    /// <summary>
    /// Edits copies of the data profiles; Save hands them back through the parameters.
    /// </summary>
    public class WindowEditDataProfileModel : BaseWindowViewModel
    {
        private readonly BoundCollection<DataProfile> _profilesView = new BoundCollection<DataProfile>();
        private DataProfileEditParams _parameters;
        private RelayCommand _cmdAdd;
        private RelayCommand _cmdRemove;
        private RelayCommand _cmdSave;

        public DataProfileEditParams Parameters
        {
            get => _parameters;
            set
            {
                // SetAndNotify returns true only when the value changed; new parameters bring a
                // new collection, so Profiles is announced and the view reloaded.
                if (SetAndNotify(ref _parameters, value))
                {
                    RaisePropertyChanged(nameof(Profiles));
                    RefreshView();
                }
            }
        }

        public DataProfileCollection Profiles => _parameters?.Profiles;

        /// <summary>
        /// The profiles as the window lists them, following adds and removes.
        /// </summary>
        public BoundCollection<DataProfile> ProfilesView => _profilesView;

        /// <summary>
        /// Enabled only once Parameters is set, because Profiles is null before that; after adding,
        /// RefreshView reloads the view so the new profile is listed.
        /// </summary>
        public RelayCommand CommandAdd => _cmdAdd ??= new RelayCommand(
            objParam => { Profiles.Add(new DataProfile { Name = "New Profile" }); RefreshView(); }, objParam => Profiles != null);

        public RelayCommand CommandRemove => _cmdRemove ??= new RelayCommand(
            objParam => { Profiles.Remove((DataProfile)objParam); RefreshView(); }, objParam => objParam is DataProfile);

        public RelayCommand CommandSave => _cmdSave ??= new RelayCommand(
            objParam => _parameters.Save(), objParam => _parameters != null);

        private void RefreshView()
        {
            // With no parameters the view is loaded from an empty sequence, so Load never gets a
            // null argument.
            _profilesView.Load(Profiles ?? Enumerable.Empty<DataProfile>());
        }
    }
}
