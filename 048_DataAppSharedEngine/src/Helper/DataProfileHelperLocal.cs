using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using DataApp.Shared.Engine.FormatList;
using DataApp.Shared.Engine.FormatList.Helper;
using WelmeLio.ApplicationCore.Boot.Interfaces;
using WelmeLio.Core.Text.Serialisation.JSON;

namespace DataApp.Shared.Engine.Helper
{
    /// <summary>
    /// Keeps the user's data profiles as JSON in the user data folder; without that file the
    /// default profiles are used.
    /// </summary>
    public static class DataProfileHelperLocal
    {
        private const string PROFILE_FILE_NAME = "DataProfiles.json";

        public static DataProfileCollection LoadProfiles(IAppEnvironmentService environment)
        {
            string strFile = Path.Combine(environment.UserDataPath, PROFILE_FILE_NAME);
            if (!File.Exists(strFile))
                return DataProfileHelper.CreateDefaults();

            List<DataProfile> profiles = JSON.Decode<List<DataProfile>>(File.ReadAllText(strFile, Encoding.UTF8));
            return new DataProfileCollection(profiles ?? new List<DataProfile>());
        }

        public static void SaveProfiles(IAppEnvironmentService environment, DataProfileCollection profiles)
        {
            Directory.CreateDirectory(environment.UserDataPath);
            File.WriteAllText(Path.Combine(environment.UserDataPath, PROFILE_FILE_NAME), JSON.Encode(profiles.ToList()), Encoding.UTF8);
        }
    }
}
