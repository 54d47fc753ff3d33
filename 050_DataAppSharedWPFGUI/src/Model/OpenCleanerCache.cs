using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DataApp.Shared.Engine.DataClean;
using DataApp.Shared.Engine.DataClean.Interface;

namespace DataApp.Shared.WPFGUI.Model
{
    /// <summary>
    /// The cleaners open in the application, shared by everything that shows or runs them: one
    /// entry per cleaner file (or embedded cleaner), kept while any handle to it is open.
    /// </summary>
    public class OpenCleanerCache
    {
        private readonly List<CacheEntry> _entries = new List<CacheEntry>();
        private readonly object _syncLock = new object();

        /// <summary>
        /// One open cleaner and the number of handles to it.
        /// </summary>
        public class CacheEntry
        {
            internal CacheEntry(string fileName, bool isEmbedded, DataCleanRules dataCleaner)
            {
                FileName = fileName;
                IsEmbedded = isEmbedded;
                DataCleaner = dataCleaner;
            }

            public string FileName { get; internal set; }

            public bool IsEmbedded { get; }

            public DataCleanRules DataCleaner { get; }

            internal int HandleCount { get; set; }
        }

        /// <summary>
        /// A handle to the cleaner a reference leads to; its DataCleaner is null when the cleaner
        /// cannot be opened.
        /// </summary>
        public OpenCleanerHandle Open(ICleanerReference cleanerReference)
        {
            if (cleanerReference == null)
                return new OpenCleanerHandle(this, null);

            if (cleanerReference.IsEmbedded)
            {
                DataCleanRules embedded = cleanerReference.OpenCleaner();
                if (embedded == null)
                    return new OpenCleanerHandle(this, null);
                // An embedded cleaner is read with its Job; opened, it records its edits as a file's does.
                embedded.UndoEnabled = true;
                return Acquire(entry => entry.DataCleaner == embedded, () => new CacheEntry(cleanerReference.CleanerFileName, true, embedded));
            }

            string fileName = cleanerReference.CleanerFileName;
            if (string.IsNullOrEmpty(fileName) || !File.Exists(fileName))
                return new OpenCleanerHandle(this, null);
            return Open(fileName, cleanerReference.OpenCleaner);
        }

        /// <summary>
        /// A handle to the cleaner of a file, opened with openCleaner when it is not open yet.
        /// </summary>
        public OpenCleanerHandle Open(string fileName, Func<DataCleanRules> openCleaner)
        {
            string fullName = Path.GetFullPath(fileName);
            return Acquire(entry => !entry.IsEmbedded && string.Equals(entry.FileName, fullName, StringComparison.OrdinalIgnoreCase),
                           () => new CacheEntry(fullName, false, openCleaner()));
        }

        /// <summary>
        /// A handle to a cleaner made in memory (or newly saved).
        /// </summary>
        public OpenCleanerHandle Wrap(DataCleanRules dataCleaner)
        {
            return Acquire(entry => entry.DataCleaner == dataCleaner,
                           () => new CacheEntry(string.IsNullOrEmpty(dataCleaner.FileName) ? null : Path.GetFullPath(dataCleaner.FileName), false, dataCleaner));
        }

        /// <summary>
        /// True when the cleaner is open here and has unsaved changes.
        /// </summary>
        public bool HasChanged(DataCleanRules dataCleaner)
        {
            lock (_syncLock)
            {
                return _entries.Any(entry => entry.DataCleaner == dataCleaner && dataCleaner.HasChanged());
            }
        }

        public IEnumerable<CacheEntry> Entries
        {
            get
            {
                lock (_syncLock)
                {
                    return _entries.ToList();
                }
            }
        }

        internal void AddHandle(CacheEntry entry)
        {
            lock (_syncLock)
            {
                entry.HandleCount++;
            }
        }

        internal void ReleaseHandle(CacheEntry entry)
        {
            lock (_syncLock)
            {
                if (--entry.HandleCount <= 0)
                    _entries.Remove(entry);
            }
        }

        private OpenCleanerHandle Acquire(Func<CacheEntry, bool> match, Func<CacheEntry> create)
        {
            lock (_syncLock)
            {
                CacheEntry entry = _entries.FirstOrDefault(match);
                if (entry == null)
                {
                    entry = create();
                    if (entry.DataCleaner == null)
                        return new OpenCleanerHandle(this, null);
                    _entries.Add(entry);
                }
                entry.HandleCount++;
                return new OpenCleanerHandle(this, entry);
            }
        }
    }
}
