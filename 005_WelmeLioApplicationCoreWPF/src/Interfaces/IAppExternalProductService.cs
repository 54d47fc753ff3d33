using WelmeLio.ApplicationCore.Boot.Model;
using WelmeLio.Core.Architecture.Interface;
using System.Collections.Generic;

namespace WelmeLio.ApplicationCore.WPF.Interfaces
{
    /// <summary>
    /// Service that handles detection of other products that are installed on
    /// the same machine.
    /// </summary>
    public interface IAppExternalProductService : Boot.Interfaces.IAppExternalProductService
    {
        /// <summary>
        /// Products found installed on the same machine; product codes are used as the lookup key
        /// below.
        /// </summary>
        IReadOnlyList<ExternalProductInfo> ExternalProducts { get; }

        bool IsProductVisible(string productCode);

        bool IsInitialised();

        /// <summary>
        /// Starts detection; use IsInitialised to know when the results are ready.
        /// </summary>
        bool StartInitialise();

        bool IsInstalled(string productCode);

        ExternalProductInfo GetProduct(string productCode);
    }
}
