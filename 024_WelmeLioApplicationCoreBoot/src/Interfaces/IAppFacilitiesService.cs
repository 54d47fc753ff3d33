/*
 * Declares a service with application and user Setting objects, folder-location methods keyed by a
 * setting path with a special folder or file name, and calls that save or refresh settings.
 */
using System;
using WelmeLio.Core.Architecture.Interface;
using WelmeLio.Core.Architecture.Settings;

namespace WelmeLio.ApplicationCore.Boot.Interfaces
{
    public interface IAppFacilitiesService : IService
    {
        Setting AppSettings { get; }
        Setting UserSettings { get; }

        string CheckLocation(string folderPath, string settingPath, Environment.SpecialFolder specialFolder);
        string GetLastLocation(string settingPath, Environment.SpecialFolder specialFolder);
        bool UpdateLastLocation(string settingPath, string fileName);

        void SaveSettings();
        void RefreshSettings();
    }
}
