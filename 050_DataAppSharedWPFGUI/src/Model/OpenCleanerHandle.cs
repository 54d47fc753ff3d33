using System;
using System.IO;
using DataApp.Shared.Engine.DataClean;
using DataApp.Shared.Engine.DataClean.Interface;

namespace DataApp.Shared.WPFGUI.Model
{
    /// <summary>
    /// One user's hold on an open cleaner; the cache keeps the cleaner until every handle is
    /// disposed.
    /// </summary>
    public class OpenCleanerHandle : IDisposable
    {
        private readonly OpenCleanerCache _cache;
        private OpenCleanerCache.CacheEntry _cacheEntry;

        internal OpenCleanerHandle(OpenCleanerCache cache, OpenCleanerCache.CacheEntry cacheEntry)
        {
            _cache = cache;
            _cacheEntry = cacheEntry;
        }

        public OpenCleanerCache.CacheEntry CacheEntry => _cacheEntry;

        public DataCleanRules DataCleaner => _cacheEntry?.DataCleaner;

        /// <summary>
        /// The cleaner's change count, to tell when it was edited.
        /// </summary>
        public int TotalChangeCount => _cacheEntry?.DataCleaner?.ChangeCount ?? 0;

        /// <summary>
        /// True when the reference leads to this handle's cleaner.
        /// </summary>
        public bool Matches(ICleanerReference cleanerReference)
        {
            if (_cacheEntry == null || cleanerReference == null)
                return false;
            if (cleanerReference.IsEmbedded)
                return _cacheEntry.IsEmbedded && _cacheEntry.DataCleaner == cleanerReference.OpenCleaner();
            string fileName = cleanerReference.CleanerFileName;
            return !_cacheEntry.IsEmbedded && !string.IsNullOrEmpty(fileName) && !string.IsNullOrEmpty(_cacheEntry.FileName)
                && string.Equals(_cacheEntry.FileName, Path.GetFullPath(fileName), StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Another handle to the same cleaner.
        /// </summary>
        public OpenCleanerHandle Clone()
        {
            if (_cacheEntry != null)
                _cache.AddHandle(_cacheEntry);
            return new OpenCleanerHandle(_cache, _cacheEntry);
        }

        public void Dispose()
        {
            if (_cacheEntry != null)
            {
                _cache.ReleaseHandle(_cacheEntry);
                _cacheEntry = null;
            }
        }
    }
}
