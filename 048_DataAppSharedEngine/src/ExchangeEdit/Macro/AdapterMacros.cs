using DataApp.Shared.Engine.ExchangeEdit.Configuration;
using DataApp.Shared.Engine.ExchangeEdit.File;
using DataApp.Shared.Engine.ExchangeEdit.Interface;
using DataApp.Shared.Engine.Helper;

namespace DataApp.Shared.Engine.ExchangeEdit.Macro
{
    public static class AdapterMacros
    {
        /// <summary>
        /// An adapter for a delimited text file; without a CSV configuration the default load
        /// configuration is used. The configuration is copied, so reading does not change the
        /// caller's.
        /// </summary>
        public static IAdapter CreateCSVFileAdaptor(string fileName, IConfiguration configuration, ExchangeOptionsCSV autoDetectOptions)
        {
            ConfigurationCSV configCSV = (configuration as ConfigurationCSV) ?? (ConfigurationCSV)ConfigurationExtensions.CreateDefault_LoadCSV();
            return new AdapterFileCSV(fileName, (ConfigurationCSV)configCSV.Clone(), autoDetectOptions);
        }
    }
}
