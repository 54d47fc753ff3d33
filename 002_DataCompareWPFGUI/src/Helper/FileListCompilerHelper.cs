/*
 * Extension methods that fill a FileListCompiler with file-type groups, each group being a name
 * with a list of extensions. AddStandardExtensions adds fixed delimited and text extensions under
 * the product name or "Text Files" unless they are already listed. AddSettingExtensions adds every
 * extension from the data profiles, both to the profile's own group and to a combined "All
 * <product name>" group, which is then moved to the top. Both methods get the product name from
 * the IAppEnvironmentService located through ApplicationInstance.Current.Services.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WelmeLio.Core.Architecture.EntityRelationship;
using WelmeLio.Core.WPFGUI.FileCollection;
using DataApp.Shared.Engine.FormatList;
using DataApp.Shared.Engine.FormatList.Helper;
using WelmeLio.ApplicationCore.Boot.Interfaces;

namespace DataCompare.WPFGUI.Helper
{
    public static class FileListCompilerHelper
    {
        public static void AddStandardExtensions(this FileListCompiler flcTarget)
        {
            IAppEnvironmentService appEvironment;

            appEvironment = ApplicationInstance.Current.Services.Locate<IAppEnvironmentService>();
            // The set is a snapshot taken before any adds and compares case-insensitively, so an
            // existing "CSV" stops "csv" from being added again.
            HashSet<string> hashSetExtension = new HashSet<string>(flcTarget.ListEntensions(), StringComparer.OrdinalIgnoreCase);

            // Delimited Value File
            if(!hashSetExtension.Contains("csv"))
                flcTarget.Add(appEvironment.ProductName, false).Add("csv");

            if(!hashSetExtension.Contains("tsv"))
                flcTarget.Add(appEvironment.ProductName, false).Add("tsv");

            if(!hashSetExtension.Contains("psv"))
                flcTarget.Add(appEvironment.ProductName, false).Add("psv");

            if(!hashSetExtension.Contains("tab"))
                flcTarget.Add(appEvironment.ProductName, false).Add("tab");

            // Text files
            if(!hashSetExtension.Contains("txt"))
                flcTarget.Add("Text Files", false).Add("txt");

            if(!hashSetExtension.Contains("log"))
                flcTarget.Add("Text Files", false).Add("log");
        }

        /// <summary>
        /// Each profile extension is added twice: once to its profile's group and once to the
        /// combined group, which is added with true, unlike the per-profile groups. A profile with
        /// csv and tsv adds two entries to its own group and two to "All &lt;product name&gt;".
        /// This method does no duplicate check against existing entries.
        /// </summary>
        public static void AddSettingExtensions(this FileListCompiler flcTarget, DataProfileCollection separatorFormats)
        {
            IAppEnvironmentService appEvironment;

            appEvironment = ApplicationInstance.Current.Services.Locate<IAppEnvironmentService>();
            string allDataFilesSting = "All " + appEvironment.ProductName;

            foreach(DataProfile profile in DataProfileHelper.GetAllExtensionProfiles(separatorFormats, false))
            {
                foreach(string extension in profile.GetExtensions())
                {
                    flcTarget.Add(profile.DisplayNameFile, false).Add(extension);
                    flcTarget.Add(allDataFilesSting, true).Add(extension);
                }
            }

            // Moving the combined group runs after the loop, once it holds every extension, so it
            // is listed first.
            flcTarget.MoveTop(allDataFilesSting);
        }
    }
}
