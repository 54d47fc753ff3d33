using System.IO;
using WelmeLio.ApplicationCore.Boot.Interfaces;

namespace DataApp.Shared.Engine.Constant
{
    /// <summary>
    /// Where the data products keep their own files in the user data folder.
    /// </summary>
    public static class FilePath
    {
        private const string LOCATION_FILE_NAME = "Locations.json";
        private const string PROFILES_UPDATE_FILE_NAME = "DataProfiles.update.json";
        private const string GESTURES_UPDATE_FILE_NAME = "Gestures.update.json";
        private const string GESTURES_FILE_NAME = "Gestures.json";

        /// <summary>
        /// The file in targetPath that takes shared profiles until they are merged.
        /// </summary>
        public static string Profiles_GetUpdatePath(string targetPath)
        {
            return Path.Combine(targetPath, PROFILES_UPDATE_FILE_NAME);
        }

        /// <summary>
        /// The file in targetPath that takes shared keyboard gestures until they are merged.
        /// </summary>
        public static string Gestures_GetUpdatePath(string targetPath)
        {
            return Path.Combine(targetPath, GESTURES_UPDATE_FILE_NAME);
        }

        /// <summary>
        /// The file holding the keyboard gestures the user set.
        /// </summary>
        public static string Gestures_GetPath(IAppEnvironmentService environment)
        {
            Directory.CreateDirectory(environment.UserDataPath);
            return Path.Combine(environment.UserDataPath, GESTURES_FILE_NAME);
        }

        /// <summary>
        /// The file holding the folders shown in the navigation panel.
        /// </summary>
        public static string Location_GetPath(IAppEnvironmentService environment)
        {
            Directory.CreateDirectory(environment.UserDataPath);
            return Path.Combine(environment.UserDataPath, LOCATION_FILE_NAME);
        }
    }
}
