namespace WelmeLio.ApplicationCore.Boot.Interfaces
{
    using System.Collections.Generic ;

    using WelmeLio.ApplicationCore.Boot.Model ;
    using WelmeLio.Core.Architecture.Interface ;

    /// <summary>
    ///     Boot-side abstraction over the external product list and
    ///     installation status.
    /// </summary>
    public interface IAppExternalProductService : IService
    {
        /// <summary>The cached external product list.</summary>
        IReadOnlyList<ExternalProductInfo> ExternalProducts
        {
            // Readers see the live contents, which may change when a later locate completes.
            get ;
        }

        /// <summary>True once the first refresh has produced a result.</summary>
        bool IsInitialised() ;

        /// <summary>Starts an async initial locate.</summary>
        bool StartInitialise() ;

        /// <summary>
        ///     True when the named external product is registered as installed.
        ///     Equivalent to looking up the external product map for
        ///     the product code and reading its
        ///     <see cref="ExternalProductInfo.IsInstalled" />
        ///     field.
        /// </summary>
        bool IsInstalled(string productCode) ;

        /// <summary>
        ///     Returns the external product
        ///     entry for the given external product code, or null when
        ///     not found / not yet initialised.
        /// </summary>
        ExternalProductInfo GetProduct(string productCode) ;
    }
}
