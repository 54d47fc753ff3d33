using System.Linq;
using DataApp.Shared.Engine.DataClean;
using DataApp.Shared.Engine.DataClean.Interface;

namespace DataApp.Shared.WPFGUI.Model.Helper
{
    /// <summary>
    /// Links the open cleaners with the documents (Jobs) that use them.
    /// </summary>
    public static class OpenCleanerHelper
    {
        /// <summary>
        /// True when one of the host's references leads to the cleaner: embedded in it, or the
        /// cleaner open for a referenced file.
        /// </summary>
        public static bool IsContainingJob(OpenCleanerCache openCleaners, ICleanerHost cleanerHost, DataCleanRules dataCleaner)
        {
            if (cleanerHost == null || dataCleaner == null)
                return false;
            return cleanerHost.CleanerReferences.Any(reference => ResolveOpen(openCleaners, reference) == dataCleaner);
        }

        /// <summary>
        /// Saves the host when the cleaner is embedded in it (the cleaner is saved with it).
        /// </summary>
        public static bool SaveToContainingJob(OpenCleanerCache openCleaners, ICleanerHost cleanerHost, DataCleanRules dataCleaner)
        {
            if (cleanerHost == null || dataCleaner == null || string.IsNullOrEmpty(cleanerHost.FileName))
                return false;
            if (!cleanerHost.CleanerReferences.Any(reference => reference.IsEmbedded && reference.OpenCleaner() == dataCleaner))
                return false;
            cleanerHost.Save();
            return true;
        }

        /// <summary>
        /// Marks the host's references to the cleaner by its unsaved changes; true when it has one.
        /// </summary>
        public static bool RefreshContainingJob(OpenCleanerCache openCleaners, ICleanerHost cleanerHost, DataCleanRules dataCleaner)
        {
            if (!IsContainingJob(openCleaners, cleanerHost, dataCleaner))
                return false;
            UpdateReferenceDirty(openCleaners, cleanerHost);
            return true;
        }

        /// <summary>
        /// Sets each reference dirty while its cleaner is open with unsaved changes.
        /// </summary>
        public static void UpdateReferenceDirty(OpenCleanerCache openCleaners, ICleanerHost cleanerHost)
        {
            if (cleanerHost == null)
                return;
            foreach (ICleanerReference reference in cleanerHost.CleanerReferences)
            {
                DataCleanRules cleaner = ResolveOpen(openCleaners, reference);
                reference.IsDirty = cleaner != null && cleaner.HasChanged();
            }
        }

        private static DataCleanRules ResolveOpen(OpenCleanerCache openCleaners, ICleanerReference reference)
        {
            if (reference.IsEmbedded)
                return reference.OpenCleaner();
            if (string.IsNullOrEmpty(reference.CleanerFileName))
                return null;
            return openCleaners?.Entries.FirstOrDefault(entry => !entry.IsEmbedded && !string.IsNullOrEmpty(entry.FileName)
                && string.Equals(entry.FileName, System.IO.Path.GetFullPath(reference.CleanerFileName), System.StringComparison.OrdinalIgnoreCase))?.DataCleaner;
        }
    }
}
