/*
 * Backs the page that edits one Job by wrapping a JobRules object and an EditorJobModel it owns,
 * passing itself to that editor twice. It tracks unsaved changes across the Job and its embedded
 * cleaners. The title is rebuilt from the file name and that changed state when the rules raise
 * JobChanged, when the editor reports a change, and after a save. A Job with no file is saved
 * through a save dialog sent over the application mediator. After any save, the embedded cleaners'
 * change flags are reset. The document container is located lazily through the zone and told about
 * edits and cleaner-open requests.
 */
using System;
using System.IO;
using System.Linq;
using DataStream.Engine.Job;
using DataStream.Engine.Job.CleanerManagement;
using DataStream.Engine.Job.Events;
using DataStream.WPFGUI.EditorJob.Interface;
using DataStream.WPFGUI.EditorJobGroup;
using DataStream.WPFGUI.EditorJobGroup.Interface;
using DataStream.WPFGUI.WindowView.Main.Interface;
using WelmeLio.ApplicationCore.WPF.Helper;
using WelmeLio.ApplicationCore.WPF.ViewModel;
using WelmeLio.Core.Architecture.ZoneManager;
using WelmeLio.Core.WPFGUI.Messages;

namespace DataStream.WPFGUI.WindowView.Main.Page.EditJob
{
    /// <summary>
    /// The page editing one Job (and the cleaners embedded in it).
    /// </summary>
    public class PageEditorJobModel : BaseComponentViewModel, IStreamPageDocument, IJobContainer, IEditJobParent
    {
        private readonly JobRules _jobRules;
        private readonly EditorJobModel _editor;
        private IDocumentContainer _documentContainer;
        private string _strInstanceTitle = "New Job";

        public PageEditorJobModel(ZoneBase modelZone, JobRules jobRules) : base(modelZone)
        {
            _jobRules = jobRules;
            // Removed again in DisposeObject; otherwise the rules object's event would keep
            // referencing this page and keep updating its title.
            _jobRules.JobChanged += _jobRules_JobChanged;
            _editor = new EditorJobModel(this, this);
            // Replaces the placeholder field value with a title built by TitleHelper from the file
            // name and the current change state.
            UpdateTitle();
        }

        protected override void DisposeObject()
        {
            _jobRules.JobChanged -= _jobRules_JobChanged;
            _editor.Dispose();
            base.DisposeObject();
        }

        public static PageEditorJobModel Job_New(ZoneArea zoneArea, JobRules jobRules)
        {
            return new PageEditorJobModel(zoneArea, jobRules);
        }

        public static PageEditorJobModel Job_Open(ZoneArea zoneArea, string fileName)
        {
            // If JobRules.FromFile throws, no page is created.
            return new PageEditorJobModel(zoneArea, JobRules.FromFile(fileName));
        }

        public JobRules JobRules => _jobRules;

        public EditorJobModel Editor => _editor;

        public string Class => "Job";

        public string Title
        {
            get => _strInstanceTitle;
            set => SetAndNotify(ref _strInstanceTitle, value);
        }

        /// <summary>
        /// The Job's file (what the recent list keeps).
        /// </summary>
        public string Name => _jobRules.FileName;

        public string FileName => _jobRules.FileName;

        public bool ShowClose => true;

        /// <summary>
        /// Located through the zone once and then cached. While Zone is null or nothing is found,
        /// it stays null and is looked up again on the next access.
        /// </summary>
        public IDocumentContainer Document => _documentContainer ?? (_documentContainer = Zone?.Locate<IDocumentContainer>());

        public void UpdateTitle()
        {
            // Example: a FileName of Jobs\Daily.datajob gives the instance name Daily, and an
            // empty or null name gives New Job.
            string strInstance = string.IsNullOrEmpty(FileName) ? "New Job" : Path.GetFileNameWithoutExtension(FileName);
            Title = TitleHelper.MakeFileTitle("Job", strInstance, Document_HasChanged());
        }

        public void ShowGuide()
        {
            _editor.ShowGuide();
        }

        public void RefreshCleaner()
        {
            _editor.RefreshCleaner();
        }

        /// <summary>
        /// Changed when the Job or a cleaner embedded in it has unsaved changes.
        /// </summary>
        public bool Document_HasChanged()
        {
            // The Cleaner?.HasChanged() == true check counts a reference with no loaded cleaner as
            // unchanged. Any stops at the first changed cleaner.
            return _jobRules.HasChanged() || EmbeddedCleaners().Any(reference => reference.Cleaner?.HasChanged() == true);
        }

        public bool Document_Save()
        {
            // A Job that has never been saved has no file, so saving falls through to the dialog
            // and returns its answer.
            if (string.IsNullOrEmpty(FileName))
                return Document_SaveAs();
            _jobRules.Save();
            AfterSave();
            return true;
        }

        public bool Document_CanSave() => true;

        public bool Document_SaveAs()
        {
            MsgShowSaveFile msgSaveFile = new MsgShowSaveFile()
            {
                Title = "Save Cleaning Job",
                Filter = "Cleaning Job (*.datajob)|*.datajob|All Files (*.*)|*.*",
                InitialDirectory = AppFacilities.GetLastLocation("Application/LastFileOpened", Environment.SpecialFolder.Personal)
            };
            // The Job is written only when SendOne succeeds and the dialog reports Proceed;
            // otherwise nothing is written and false is returned.
            if (ZoneApplication.Current.Mediator.SendOne(this, msgSaveFile) && msgSaveFile.Proceed)
            {
                // Stored under the same key that was read for InitialDirectory above, so the next
                // dialog starts from the chosen file's location.
                AppFacilities.UpdateLastLocation("Application/LastFileOpened", msgSaveFile.FileName);
                _jobRules.SaveAs(msgSaveFile.FileName);
                AfterSave();
                return true;
            }
            return false;
        }

        public bool Document_CanSaveAs() => true;

        public void Document_Close()
        {
            // Closing only clears the editor's selected rule; the rules subscription stays until
            // DisposeObject.
            _editor.SelectedRule = null;
        }

        /// <summary>
        /// Saves the Job when the cleaner is embedded in it; false when it is not.
        /// </summary>
        public bool Document_SaveEmbeddedCleaner(Guid cleanerID)
        {
            // Only embedded, loaded cleaners are matched by ID; any other cleaner gives false.
            if (!EmbeddedCleaners().Any(reference => reference.Cleaner?.ID == cleanerID))
                return false;
            // The whole Job is saved, and AfterSave then resets every embedded cleaner's flag.
            // This can still return false if a Job with no file goes to the dialog and the user
            // cancels.
            return Document_Save();
        }

        public void EditCleaner(CleanerReference cleanerReference)
        {
            // Does nothing while no document container has been located.
            Document?.CleanerOpen(cleanerReference);
        }

        public void JobChanged(EditorJobModel editorCleanerModel)
        {
            UpdateTitle();
            // The container is notified after the title is refreshed; with no container, only the
            // title changes.
            Document?.OnJobChanged(this);
        }

        private void AfterSave()
        {
            // Without clearing these flags, Document_HasChanged would keep reporting changes after
            // a save.
            foreach (CleanerReferenceEmbedded reference in EmbeddedCleaners())
                reference.Cleaner?.ResetChanged();
            UpdateTitle();
        }

        private System.Collections.Generic.IEnumerable<CleanerReferenceEmbedded> EmbeddedCleaners()
        {
            // OfType keeps only embedded references and drops any other kind of CleanerReference.
            return _jobRules.CleanerReferences.OfType<CleanerReferenceEmbedded>();
        }

        private void _jobRules_JobChanged(JobRules sender, JobChangeEventArgs args)
        {
            UpdateTitle();
        }
    }
}
