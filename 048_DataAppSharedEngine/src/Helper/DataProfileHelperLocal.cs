using System.IO;
using DataApp.Shared.Engine.FormatList;
using DataApp.Shared.Engine.FormatList.Helper;
using WelmeLio.ApplicationCore.Boot.Interfaces;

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

            return DataProfileCollection.FromFile(strFile);
        }

        public static void SaveProfiles(IAppEnvironmentService environment, DataProfileCollection profiles)
        {
            Directory.CreateDirectory(environment.UserDataPath);
            DataProfileCollection.ToFile(profiles, Path.Combine(environment.UserDataPath, PROFILE_FILE_NAME), false);
        }
    }
}
