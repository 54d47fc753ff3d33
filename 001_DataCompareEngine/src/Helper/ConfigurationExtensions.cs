/*
 * Maps a data profile and stored settings onto a CSV configuration, and keeps the configuration's
 * compression flag in step with file names. Every method acts only on a ConfigurationCSV. For any
 * other IConfiguration, the methods returning IConfiguration return null, while
 * CompressedToFileName returns the name unchanged. Returning the configuration lets calls be
 * chained, for example ToConfiguration, then ApplySettings, then FileNameToCompressed.
 * ApplySettings and ApplyDefaults read encodings from the same setting keys, and each overwrites
 * the active encoding only when hasEncoding is false.
 */
using DataApp.Shared.Engine.ExchangeEdit.Configuration;
using DataApp.Shared.Engine.FormatList;
using WelmeLio.Core.IO.Helper;
using WelmeLio.Core.Architecture.Settings;
using static WelmeLio.Core.Text.Extensions.LineBreak;
using static WelmeLio.Core.Text.TextFile.TextFileEncoding;
using WelmeLio.Core.TextTable.Shared;
using WelmeLio.Core.TextTable.Storage.Shared.Interface;
using DataApp.Shared.Engine.ExchangeEdit.Interface;
using System.Text;
using System.Windows;
using WelmeLio.Core.TextTable.Storage.Shared.Storage;
using DataCompare.Engine.Actions.Interface;

namespace DataCompare.Engine.Helper
{
    public static class ConfigurationExtensions
    {
        /// <summary>
        /// Starts from a fresh ConfigurationCSV, so the result is never null and carries only the
        /// profile values plus the new object's own defaults.
        /// </summary>
        public static IConfiguration ToConfiguration(
            this DataProfile dataProfile,
            bool          clipboard)
        {
            return UpdateConfiguration(dataProfile,
                new ConfigurationCSV(),
                clipboard);
        }

        public static IConfiguration UpdateConfiguration(
            this DataProfile dataProfile,
            IConfiguration   configuration,
            bool             clipboard)
        {
            // A non-CSV configuration is not passed through: the as-cast gives null, and that null
            // is what gets returned.
            ConfigurationCSV configCSV = configuration as ConfigurationCSV;
            if (configCSV != null)
            {
                configCSV.Delimeters.FieldOpen =
                    DelimeterSet.DecodeChar(dataProfile.FieldOpen);
                configCSV.Delimeters.FieldClose =
                    DelimeterSet.DecodeChar(dataProfile.FieldClose);
                configCSV.Delimeters.FieldSeparate =
                    DelimeterSet.DecodeChar(dataProfile.FieldSeparate);
                configCSV.Delimeters.EscapeCharacter =
                    DelimeterSet.DecodeChar(dataProfile.EscapeCharacter);
                // Built after all four delimiters are assigned, so it is made from the freshly
                // decoded values.
                configCSV.DelimetersProfile =
                    new DelimeterSet(configCSV.Delimeters);
                configCSV.HasHeader =
                    dataProfile.FirstRowHeader;
                configCSV.AlwaysSurround =
                    dataProfile.AlwaysSurround;
                // For clipboard use, ClipboardIncludeHeader replaces the FirstRowHeader value set
                // just above, so copy and paste follow their own header choice.
                if (clipboard)
                {
                    configCSV.HasHeader =
                        dataProfile.ClipboardIncludeHeader;
                }
            }

            return configCSV;
        }

        /// <summary>
        /// Sets Compressed from the file name alone, so a name without a compressed extension turns
        /// compression off.
        /// </summary>
        public static IConfiguration FileNameToCompressed(this IConfiguration configuration,
            string                                                            fileName)
        {
            ConfigurationCSV configCSV = configuration as ConfigurationCSV;
            if(configCSV != null)
            {
                configCSV.Compressed = CompressionHelper.IsCompressedFileName(fileName);
            }

            return configCSV;
        }

        public static string CompressedToFileName(this IConfiguration configuration,
            string                                                    fileName)
        {
            if(configuration is ConfigurationCSV configCSV)
            {
                if(configCSV.Compressed == true)
                {
                    if(!CompressionHelper.IsCompressedFileName(fileName))
                    {
                        // Appends .gz only when the name isn't already a compressed one, so
                        // data.csv becomes data.csv.gz while data.csv.gz stays as it is.
                        fileName += ".gz";
                    }
                }
                else
                {
                    // Strips compressed extensions repeatedly: with .gz recognised as compressed,
                    // data.csv.gz.gz loses both suffixes and becomes data.csv. The loop stops at
                    // the first extension that isn't a compressed one.
                    string extension = System.IO.Path.GetExtension(fileName);
                    while(CompressionHelper.IsCompressedFileName(extension))
                    {
                        fileName = fileName.Remove(fileName.Length - extension.Length);
                        extension = System.IO.Path.GetExtension(fileName);
                    }
                }
            }

            return fileName;
        }

        /// <summary>
        /// The auto-detect fallback encodings are always written from settings, with UTF8 as the
        /// GetValue default. They become the active encoding only when hasEncoding is false.
        /// </summary>
        public static IConfiguration ApplySettings(this IConfiguration configuration,
            Setting                                                    settingRoot,
            bool                                                       hasEncoding)
        {
            ConfigurationCSV configCSV = configuration as ConfigurationCSV;
            if (configCSV != null)
            {
                configCSV.AutoDetectFallbackEncoding = settingRoot.GetValue(
                    "Defaults/Encoding",
                    EncodingSupported.UTF8);
                configCSV.AutoDetectFallbackEncodingSpecific = settingRoot.GetValue(
                    "Defaults/EncodingSpecific",
                    Encoding.UTF8.EncodingName);

                if (!hasEncoding)
                {
                    configCSV.Encoding = configCSV.AutoDetectFallbackEncoding;
                    configCSV.EncodingSpecific = configCSV.AutoDetectFallbackEncodingSpecific;
                }
            }

            return configCSV;
        }

        /// <summary>
        /// Unlike ApplySettings, this leaves the auto-detect fallback untouched and sets the active
        /// encoding straight from settings. Separators use default(Format) and AppendExtraLine uses
        /// false as their GetValue defaults.
        /// </summary>
        public static IConfiguration ApplyDefaults(this IConfiguration configuration,
            Setting settingRoot,
            bool hasEncoding)
        {
            ConfigurationCSV configCSV = configuration as ConfigurationCSV;
            if (configCSV != null)
            {
                configCSV.CellSeperator =
                    settingRoot.GetValue(
                        "Defaults/CellSeperator",
                        default(Format));
                configCSV.LineSeperator =
                    settingRoot.GetValue(
                        "Defaults/LineSeperator",
                        default(Format));
                configCSV.AppendExtraLine = settingRoot.GetValue(
                    "Defaults/AppendExtraLine",
                    false);

                if (!hasEncoding)
                {
                    configCSV.Encoding =
                        settingRoot.GetValue(
                            "Defaults/Encoding",
                            EncodingSupported.UTF8);
                    configCSV.EncodingSpecific =
                        settingRoot.GetValue(
                            "Defaults/EncodingSpecific",
                            Encoding.UTF8.EncodingName);
                }
            }

            return configCSV;
        }
    }
}
