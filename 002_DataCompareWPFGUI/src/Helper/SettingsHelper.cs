/*
 * Reads user settings into decisions and options for loading delimited data. ShouldAutoDetectFile
 * checks a file name's extension against a comma list of wildcards. FetchExchangeOptionsFile
 * builds file options, with auto-detect settings read only when the caller asks for them.
 * FetchExchangeOptionsClipboard builds clipboard options. Every method falls back to false or
 * ExchangeOptionsCSV.Default() when the settings object is null.
 */
using System;
using System.IO;
using WelmeLio.Core.Text.Extensions;
using WelmeLio.Core.Architecture.Settings;
using WelmeLio.Core.IO.Helper;
using DataApp.Shared.Engine.ExchangeEdit.Configuration;
using DataApp.Shared.Engine.FormatList.Helper;

#pragma warning disable CA1416 // Validate platform compatibility

namespace DataCompare.WPFGUI.Helper
{
    public static class SettingsHelper
    {
        /// <summary>
        /// Returns true only if the settings exist, the name is non-empty and its extension matches
        /// one of the configured wildcards; every other path returns false.
        /// </summary>
        public static bool ShouldAutoDetectFile(this Setting userSettings, string fileName)
        {
            if(userSettings == null)
                return false;

            if(!string.IsNullOrEmpty(fileName))
            {
                // With no stored value the list is "csv,txt,log"; an empty stored value skips
                // matching and returns false.
                string filesCommaList = userSettings.GetValue<string>("Defaults/AutoDetectFile/Extensions", "csv,txt,log");
                if (!string.IsNullOrEmpty(filesCommaList))
                {
                    string extension;

                    // The name goes through RemoveCompressedExtension before the extension is
                    // taken. Path.GetExtension returns the dot, e.g. ".csv", which TrimStart turns
                    // into "csv"; a name with no extension gives an empty string.
                    extension = Path.GetExtension(CompressionHelper.RemoveCompressedExtension(fileName)).TrimStart('.');

                    // RemoveEmptyEntries drops blanks such as the middle of "csv,,txt", but
                    // entries are not trimmed, so " txt" keeps its leading space when matched.
                    string[] wildcardArray = filesCommaList.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                    foreach (string wildcard in wildcardArray)
                    {
                        if (extension.IsWildcardMatch(wildcard, true))
                            return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// All three auto-detect flags start off, and the settings are read only when
        /// shouldAutoDetect is true; MaxCellSize is read either way, with a default of 128.
        /// </summary>
        public static ExchangeOptionsCSV FetchExchangeOptionsFile(this Setting userSettings, bool shouldAutoDetect)
        {
            if(userSettings == null)
                return ExchangeOptionsCSV.Default();

            ExchangeOptionsCSV options = new ExchangeOptionsCSV
            {
                AutoDetectEnabled = false,
                UseProfileOpenClose = false,
                UseProfileEscape = false,
                MaxCellSize = userSettings.GetValue<int>("File/MaxCellSize", 128)
            };

            if (shouldAutoDetect)
            {
                // The defaults differ per flag: Enable and UseProfileOpenClose default to true,
                // UseProfileEscape to false.
                options.AutoDetectEnabled = userSettings.GetValue<bool>("Defaults/AutoDetectFile/Enable", true);
                options.UseProfileOpenClose = userSettings.GetValue<bool>("Defaults/AutoDetectFile/UseProfileOpenClose", true);
                options.UseProfileEscape = userSettings.GetValue<bool>("Defaults/AutoDetectFile/UseProfileEscape", false);
            }

            return options;
        }

        /// <summary>
        /// Clipboard options always read the auto-detect settings, from the AutoDetectClipboard
        /// keys instead of AutoDetectFile.
        /// </summary>
        public static ExchangeOptionsCSV FetchExchangeOptionsClipboard(this Setting userSettings)
        {
            if(userSettings == null)
                return ExchangeOptionsCSV.Default();

            return new ExchangeOptionsCSV
            {
                AutoDetectEnabled = userSettings.GetValue<bool>("Defaults/AutoDetectClipboard/Enable", DataProfileHelper.LocalListSeparator == ","),
                UseProfileOpenClose = userSettings.GetValue<bool>("Defaults/AutoDetectClipboard/UseProfileOpenClose", true),
                UseProfileEscape = userSettings.GetValue<bool>("Defaults/AutoDetectClipboard/UseProfileEscape", false),
                MaxCellSize = userSettings.GetValue<int>("File/MaxCellSize", 128),
            };
        }

    }
}

#pragma warning restore CA1416 // Validate platform compatibility
