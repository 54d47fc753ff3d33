using WelmeLio.ApplicationCore.Boot.Constant;
using WelmeLio.ApplicationCore.Boot.Product.Location;
using WelmeLio.Core.Architecture.Interface;
using WelmeLio.Core.WEB.ProxyManager.Model;

namespace WelmeLio.ApplicationCore.Boot.Interfaces
{
    public interface IAppEnvironmentService : IService
    {
        string ExePath { get; }
        string ExeName { get; }
        string ExeDirectory { get; }
        /// <summary>
        /// An int rather than the EnvironmentInformation enum; the shown code does not define its
        /// meaning.
        /// </summary>
        int Architecture { get; }
        string AppDataPath { get; }
        string UserDataPath { get; }
        string TempDataPath { get; }
        string CompanyName { get; }
        string ProductName { get; }
        string ProductVersion { get; }
        Locale OnlineLocale { get; }
        ProxyConfig ProxyConfig { get; }

        string GetCompanyPathName();
        string GetCompanyUserRoot();
        string GetCompanyApplicationRoot();
        string GetExeSubDirectory(string strDirName);
        string MakeUserSubDirectory(string strDirName);

        /// <summary>
        ///     <para>Gets and optionally creates a fully qualified log filename based on the specified variables.</para>
        /// </summary>
        /// <param name="strDirName">The name of the log directory.</param>
        /// <param name="strFileName">The name of the log file.</param>
        /// <returns>
        ///		A fully qualified log file name.
        ///	</returns>
        /// <remarks>
        ///		<para>If the specified directory does not exist for the location returned it will be created.</para>
        /// </remarks>
        string MakeUserLogName(string strDirName, string strFileName);

        string MakeApplicationSubDirectory(string strDirName);
        string MakeApplicationTempDirectory(string strDirName);
        bool IsInstalled();
        bool IsInstalledSystem();
        InstallType InstallMode();
        void StartMemoryCleanup();
        void RefreshSettings();
    }
}
