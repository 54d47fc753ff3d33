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
            Profiles = new DataProfileCollection((profiles ?? new DataProfileCollection()).Select(Copy));
            _saveProfiles = saveProfiles;
        }

        public DataProfileCollection Profiles { get; }

        public void Save()
        {
            _saveProfiles?.Invoke(Profiles);
        }

        private static DataProfile Copy(DataProfile profile)
        {
            return new DataProfile
            {
                Name = profile.Name,
                Extensions = profile.Extensions,
                FieldSeparate = profile.FieldSeparate,
                FieldOpen = profile.FieldOpen,
                FieldClose = profile.FieldClose,
                EscapeCharacter = profile.EscapeCharacter,
                FirstRowHeader = profile.FirstRowHeader,
                AlwaysSurround = profile.AlwaysSurround,
                ClipboardIncludeHeader = profile.ClipboardIncludeHeader
            };
        }
    }
}
