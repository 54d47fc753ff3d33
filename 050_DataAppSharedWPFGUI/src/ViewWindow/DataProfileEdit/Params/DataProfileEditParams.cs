using System;
using System.Linq;
using DataApp.Shared.Engine.FormatList;

namespace DataApp.Shared.WPFGUI.ViewWindow.DataProfileEdit.Params
{
    /// <summary>
    /// The profiles to edit, as copies, and what to do with the edited set when it is saved.
    /// </summary>
    public class DataProfileEditParams
    {
        private readonly Action<DataProfileCollection> _saveProfiles;

        public DataProfileEditParams(DataProfileCollection profiles, Action<DataProfileCollection> saveProfiles)
        {
            Profiles = new DataProfileCollection();
            Profiles.SetFromCopy(profiles ?? Enumerable.Empty<DataProfile>());
            _saveProfiles = saveProfiles;
        }

        public DataProfileCollection Profiles { get; }

        public void Save()
        {
            _saveProfiles?.Invoke(Profiles);
        }
    }
}
