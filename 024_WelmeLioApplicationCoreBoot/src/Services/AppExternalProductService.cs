/*
 * Caches the external product list produced by a background locate task and answers lookups by
 * product code. StartInitialise starts the locate only while the list is empty and no tracker is
 * pending. The completion callback clears the tracker, then rebuilds the map and the list under
 * the same lock that every reader takes. Until a locate completes with products, lookups return
 * false or null.
 */
namespace WelmeLio.ApplicationCore.Boot.Services
{
    using System.Collections.Generic ;
    using System.Collections.ObjectModel ;

    using WelmeLio.ApplicationCore.Boot.Action ;
    using WelmeLio.ApplicationCore.Boot.Interfaces ;
    using WelmeLio.ApplicationCore.Boot.Model ;
    using static WelmeLio.Core.Architecture.Background ;
    using WelmeLio.Core.Architecture.Interface ;
    using WelmeLio.Core.WEB.Action ;

    /// <summary>
    ///     Boot-side service that locates external products through
    ///     <see cref="AsyncLocateExternalProducts" /> and caches the
    ///     result, indexed by product code.
    /// </summary>
    public class AppExternalProductService : IAppExternalProductService
    {
        /// <summary>Read-only externalProduct list.</summary>
        private readonly IReadOnlyList<ExternalProductInfo>
                _externalProductsRO ;
        /// <summary>Sync lock.</summary>
        private readonly object _syncLock = new object() ;
        /// <summary>Code-indexed externalProduct dictionary.</summary>
        private readonly Dictionary<string , ExternalProductInfo>
                _externalProductMap =
                new Dictionary<string , ExternalProductInfo>() ;
        /// <summary>Mutable externalProduct list.</summary>
        private readonly List<ExternalProductInfo> _externalProducts =
                new List<ExternalProductInfo>() ;
        /// <summary>Trackers.</summary>
        private ITracker<AsyncLocateExternalProductsResult> _trackersLoad ;

        /// <summary>Constructor.</summary>
        public AppExternalProductService()
        {
            // The read-only wrapper is made once over the mutable list, so callers see later
            // rebuilds through the same object rather than a snapshot; the getter's lock only
            // guards handing out the reference, not later iteration.
            _externalProductsRO =
                    new ReadOnlyCollection<ExternalProductInfo>(
                            _externalProducts) ;
        }

        /// <inheritdoc />
        public IReadOnlyList<ExternalProductInfo> ExternalProducts
        {
            get
            {
                lock(_syncLock) { return _externalProductsRO ; }
            }
        }


        /// <inheritdoc />
        public bool IsInitialised()
        {
            // A locate that returned no products or failed leaves this false, which also lets
            // StartInitialise try again.
            lock(_syncLock) { return _externalProducts.Count > 0 ; }
        }

        /// <inheritdoc />
        public bool StartInitialise()
        {
            lock(_syncLock)
            {
                // Both conditions keep repeat calls from starting a second load while one is
                // pending; this returns true whenever StartLocateProducts is called, even if that
                // call returns early because the task is already running.
                if(_externalProducts.Count == 0 && _trackersLoad == null)
                {
                    StartLocateProducts() ;
                    return true ;
                }

                return false ;
            }
        }

        /// <inheritdoc />
        public bool IsInstalled(string productCode)
        {
            lock(_syncLock)
            {
                ExternalProductInfo e ;
                // An unknown code short-circuits to false without reading IsInstalled; a null code
                // makes the dictionary throw ArgumentNullException.
                return _externalProductMap.TryGetValue(productCode , out e)
                       && e.IsInstalled ;
            }
        }

        /// <inheritdoc />
        public ExternalProductInfo GetProduct(string productCode)
        {
            lock(_syncLock)
            {
                ExternalProductInfo e ;
                return _externalProductMap.TryGetValue(productCode , out e) ?
                               e :
                               null ;
            }
        }

        /// <summary>Starts locating external products.</summary>
        private void StartLocateProducts()
        {
            // Locating External Products can only be a singleton runner.
            var type = typeof(AsyncLocateExternalProducts) ;
            // When a locate of this type is already running, no tracker is stored, so
            // _trackersLoad stays null.
            if(Messenger.IsTaskRunning(type)) return ;

            var param = new AsyncLocateExternalProductsParams() ;

            // Runs inside the lock held by StartInitialise; storing the tracker is what makes
            // later StartInitialise calls return false until completion.
            _trackersLoad = Messenger
                    .Start(param , ()
                                   => new AsyncLocateExternalProducts() ,
                            AsyncStartLocateProductsComplete) ;
        }

        /// <summary>
        ///     Completion callback started by
        ///     <see cref="StartLocateProducts" />.
        /// </summary>
        private void AsyncStartLocateProductsComplete(
                ITracker<AsyncLocateExternalProductsResult> tracker)
        {
            lock(_syncLock)
            {
                // Cleared before reading the result, so a failed locate still permits another
                // start.
                _trackersLoad = null ;

                try
                {
                    // Extract result from tracker
                    var externalProducts =
                            tracker.Result.ExternalProducts ;

                    // The result is read before clearing, so if reading tracker.Result throws, the
                    // catch keeps the previous list and map intact.
                    _externalProductMap.Clear() ;
                    _externalProducts.Clear() ;

                    foreach(var externalProduct in externalProducts)
                    {
                        // The first product with a given code wins; for codes A, B, A the list and
                        // map hold two entries, with the first A kept in both.
                        if(_externalProductMap
                                .ContainsKey(externalProduct.Code))
                            continue ;

                        _externalProductMap[externalProduct.Code] =
                                externalProduct ;

                        _externalProducts
                                .Add(externalProduct) ;
                    }
                }
                catch
                {
                    // No usable product list
                }
            }
        }
    }
}
