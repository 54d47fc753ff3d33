using System;
using DataStream.Engine.Job.CleanerManagement;
using DataStream.WPFGUI.WindowView.Main.Interface;
using DataStream.WPFGUI.WindowView.Main.Model;
using DataStream.WPFGUI.WindowView.Main.Page.EditCleaner;
using DataStream.WPFGUI.WindowView.Main.Page.EditJob;
using DataApp.Shared.Engine.DataClean;
using DataApp.Shared.WPFGUI.Model;
using DataApp.Shared.WPFGUI.Model.Helper;

namespace DataStream.WPFGUI.WindowView.Main.Helper;

/// <summary>
/// Extensions for <see cref="CenterPageCollection"/>
/// </summary>
public static class OpenPageHelper
{
    /// <summary>
    /// Finds the first index of a specific page type in a document collection.
    /// </summary>
    /// <typeparam name="T">Document page type to search.</typeparam>
    /// <param name="documentPages">A collection of document pages to search in.</param>
    /// <returns>The first index of all; otherwise -1</returns>
    public static int FindFirstType<T>(this CenterPageCollection documentPages) where T : class, IStreamPage
    {
        // Returns the first page that is a T, counting non-document pages such as the start page
        // as well.
        for (var index = 0; index < documentPages.Count; index++)
        {
            if (documentPages[index] is T documentPage)
                return index;
        }

        return -1;
    }
    
    /// <summary>
    /// Gets the first index of a document with a file name.
    /// </summary>
    /// <typeparam name="T">Document page type to search for.</typeparam>
    /// <param name="documentPages">A collection of document pages to search in.</param>
    /// <param name="fileName">File name to search for.</param>
    /// <returns>The first index of a matching document page.</returns>
    public static int IndexOfFileName<T>(this CenterPageCollection documentPages, string fileName) where T : class, IStreamPageDocument
    {
        // An empty or null name never matches, even when pages with empty names exist.
        if (string.IsNullOrEmpty(fileName))
            return -1;

        for (var index = 0; index < documentPages.Count; index++)
        {
            // Get the document page filename though cast
            if (documentPages[index] is T documentPage && string.Equals(fileName, documentPage.FileName, StringComparison.OrdinalIgnoreCase))
                return index;
        }

        return -1;
    }
    
    /// <summary>
    /// Removes all documents in a collection which has the same name.
    /// </summary>
    /// <param name="documentPages">A collection of document pages to search in.</param>
    /// <param name="fileName">File name to search and delete for.</param>
    /// <returns>An integer that hints on how many removals were done.</returns>
    public static int CloseAllFileName<T>(this CenterPageCollection documentPages, string fileName, Func<T, bool>? checkRemove = null) where T : class, IStreamPageDocument
    {
        // Returns -1 rather than 0 for an empty name, so callers can tell "no name" apart from "no
        // match".
        if (string.IsNullOrEmpty(fileName))
            return -1;

        var index = 0;
        var intRemoveCount = 0;

        // Count is read on every pass because RemoveAt can add a start page, which ends the loop
        // once the list holds only that page.
        while (index < documentPages.Count)
        {
            var removePage = false;

            if (documentPages[index] is T documentPage && string.Equals(fileName, documentPage.FileName, StringComparison.OrdinalIgnoreCase))
            {
                // checkRemove can keep a matching page open, for example one the user chose not to
                // close.
                removePage = checkRemove is null || checkRemove(documentPage);
            }

            if (removePage)
            {
                // Goes through the collection's RemoveAt, so each closed page is disposed and the
                // start page check runs.
                documentPages.RemoveAt(index);
                intRemoveCount++;
            }
            else
            {
                index++;
            }
        }

        return intRemoveCount;
    }

    /// <summary>
    /// Finds the open page index for a specific cleaner reference.
    /// </summary>
    /// <param name="documentPages">A collection of document pages to search in.</param>
    /// <param name="cleanerReference">Cleaner reference type to search for.</param>
    /// <returns>The first index of a matching document page.</returns>
    public static int IndexOfCleanerReference(this CenterPageCollection documentPages, CleanerReference? cleanerReference)
    {
        if (cleanerReference is null)
            return -1;

        for (var index = 0; index < documentPages.Count; index++)
        {
            if (documentPages[index] is PageEditorCleanerModel cleanerPage && cleanerPage.CleanerHandle.Matches(cleanerReference))
                return index;
        }

        return -1;
    }

    /// <summary>
    /// Finds an open job page containing a transient cleaner page in memory using a set of cleaner references.
    /// </summary>
    /// <param name="documentPages">A collection of document pages to search in.</param>
    /// <param name="cleanerPage">Cleaner page to search for in job pages.</param>
    /// <returns>The first matching job page; otherwise null.</returns>
    public static PageEditorJobModel? FindCleanerJobPage(this CenterPageCollection documentPages, OpenCleanerCache openCleaners, PageEditorCleanerModel? cleanerPage)
    {
        if (cleanerPage is null)
            return null;

        for (var index = 0; index < documentPages.Count; index++)
        {
            // Only the first job page that contains the cleaner is returned, even when several are
            // open.
            if (documentPages[index] is PageEditorJobModel jobPage && OpenCleanerHelper.IsContainingJob(openCleaners,jobPage.JobRules, cleanerPage.DataCleaner))
                return jobPage;
        }

        return null;
    }

    /// <summary>
    /// Finds an open job page containing a transient cleaner page in memory using a set of cleaner references.
    /// </summary>
    /// <param name="documentPages">A collection of document pages to search in.</param>
    /// <param name="dataCleaner">Data cleaner reference to search for in job pages.</param>
    /// <returns>The first matching job page; otherwise null.</returns>
    public static PageEditorJobModel? FindCleanerJobPage(this CenterPageCollection documentPages, OpenCleanerCache openCleaners, DataCleanRules? dataCleaner)
    {
        if (dataCleaner is null)
            return null;

        for (var index = 0; index < documentPages.Count; index++)
        {
            if (documentPages[index] is PageEditorJobModel jobPage && OpenCleanerHelper.IsContainingJob(openCleaners, jobPage.JobRules, dataCleaner))
                return jobPage;
        }

        return null;
    }

    /// <summary>
    /// Updates the open cleaner instance in all open job pages.
    /// </summary>
    /// <param name="dataCleaner">Data cleaner reference to search for in job pages.</param>
    /// <returns>The first job page that was found with the cleaner reference; otherwise null.</returns>
    public static PageEditorJobModel? UpdateCleanersToJobPage(this CenterPageCollection documentPages, OpenCleanerCache openCleaners, DataCleanRules? dataCleaner, bool save)
    {
        if (dataCleaner is null)
            return null;

        // Stops at the first job page where the save or refresh reports success, so later job
        // pages that hold the same cleaner are not visited.
        for (var index = 0; index < documentPages.Count; index++)
        {
            if (documentPages[index] is PageEditorJobModel jobPage)
            {
                if (save)
                {
                    if (OpenCleanerHelper.SaveToContainingJob(openCleaners, jobPage.JobRules, dataCleaner))
                        return jobPage;
                }
                else
                {
                    if (OpenCleanerHelper.RefreshContainingJob(openCleaners, jobPage.JobRules, dataCleaner))
                        return jobPage;
                }
            }
        }

        return null;
    }
}
