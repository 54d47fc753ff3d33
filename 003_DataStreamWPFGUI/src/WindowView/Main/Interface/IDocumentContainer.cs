/*
 * Contract for the main document window that pages and side panels call back into. It holds the
 * page collection and current page, the current super and side panels, its own most-recently-used
 * lists, and commands for creating and opening cleaners. Callers use it to show notifications,
 * start processing over descriptor pairs with a cleaner executor, open documents, jobs and
 * cleaners, and resolve a cleaner executor from a job's rules. Pages report cleaner changes, saves
 * and closes back through the OnCleaner methods.
 */
using DataApp.Shared.Engine.DataClean;
using DataApp.Shared.Engine.DataClean.Helper;
using DataApp.Shared.Engine.Exchange.Model;
using DataApp.Shared.Engine.Exchange.Source.Interface;
using DataApp.Shared.Engine.Exchange.Target.Interface;
using DataStream.Engine;
using DataStream.Engine.Constant;
using DataStream.Engine.Job;
using DataStream.WPFGUI.WindowView.Main.Constants;
using DataStream.WPFGUI.WindowView.Main.Model;
using DataStream.WPFGUI.WindowView.Main.Page.EditCleaner;
using DataStream.WPFGUI.WindowView.Main.Page.EditJob;
using WelmeLio.Core.Architecture;
using WelmeLio.Core.Architecture.Interface;
using WelmeLio.Core.Architecture.Logging.Interface;
using WelmeLio.Core.WPFGUI.FileCollection;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;

namespace DataStream.WPFGUI.WindowView.Main.Interface
{
    public interface IDocumentContainer
    {
        CenterPageCollection Pages { get; }

         /// <summary>
        /// The page thats currently open
        /// </summary>
        IStreamPage PageCurrent { get; }

        /// <summary>
        /// Settable, unlike every other property here, so callers can switch which super panel is
        /// shown.
        /// </summary>
        SuperPanelType SuperPanelType { set; get; }

        ISidePanel SidePanelCurrent { get; }

        MRUFileCollection DocumentMRULocations { get; }

        /// <summary>
        /// The Most Recently Used files - Cleaners
        /// </summary>
        MRUFileCollection CleanerMRUFiles { get; }

        /// <summary>
        /// The Most Recently Used files - Jobs 
        /// </summary>
        MRUFileCollection JobMRUFiles { get; }

        //--------------------

        #region Commands


        ICommand CommandCleanerNew { get; }
        ICommand CommandCleanerOpen { get; }

        #endregion


        //---------------------------

        void ShowNotification(Type typeSource, string message, MessageLevel messageLevel);

        /// <summary>
        /// Overload keyed by a unique tag instead of a source type and message level.
        /// </summary>
        void ShowNotification(string uniqueTag, string message);

        void StartProcessing(List<DescriptorPair> listDescriptors, DataCleanExecutor cleanerExecutor, string sourceName);


        void Document_Open(string documentPath);

        /// <summary>
        /// This will try and show a document it already has open
        /// </summary>
        /// <param name="documentPath"></param>
        bool Document_ShowExisting(string documentPath);

        //--------
        void Job_FromFile(string fileName);

        /// <summary>
        /// Folder counterpart of Job_FromFile, taking a folder name instead of a file name.
        /// </summary>
        void Job_FromFolder(string folderName);

        void CleanerOpen(Engine.Job.CleanerManagement.CleanerReference cleanerReference);
                

        DataCleanExecutor ResolveJobCleanersExecutor(JobRules jobRules);


        bool HasCleanerChange(DataCleanRules dataCleaner);



        void OnJobChanged(PageEditorJobModel editorJobModel);

        void UpdateLiteMessage(int taskCount);



        /// <summary>
        /// Of these four hooks, the saving and closing ones return a bool to the calling page,
        /// while the changed and saved ones return nothing.
        /// </summary>
        void OnCleanerChanged(IStreamPage sender);
        bool OnCleanerSaving(IStreamPage sender);
        void OnCleanerSaved(IStreamPage sender);
        bool OnCleanerClosing(IStreamPage sender);
    }



}
