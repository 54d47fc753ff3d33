/*
 * View model for a cleaner editor page that owns an EditorCleanerModel, tracks the open cleaner
 * handle supplying its rules, and carries out save, save-as and close requests. Setting
 * CleanerHandle disposes the previous handle, pushes the new rules into the editor and refreshes
 * the title. A save is first offered to the located document container, then done in place when
 * auto-save is allowed, otherwise through a save-file dialog sent via the mediator.
 */
using System;
using System.IO;
using DataApp.Shared.Engine.DataClean;
using DataApp.Shared.WPFGUI.EditorCleanerGroup;
using DataApp.Shared.WPFGUI.EditorCleanerGroup.Interface;
using DataApp.Shared.WPFGUI.Model;
using DataStream.WPFGUI.WindowView.Main.Interface;
using WelmeLio.ApplicationCore.WPF.Helper;
using WelmeLio.ApplicationCore.WPF.ViewModel;
using WelmeLio.Core.Architecture.ZoneManager;
using WelmeLio.Core.MVVM;
using WelmeLio.Core.Text.Serialisation;
using WelmeLio.Core.WPFGUI.Messages;

namespace DataStream.WPFGUI.WindowView.Main.Page.EditCleaner
{
    public class PageEditorCleanerModel : BaseComponentViewModel, IStreamPageDocument,
        IEditCleanerParent
    {
        #region Members

        private IDocumentContainer _documentContainer;

        private string _strInstanceTitle = "New Cleaner";
        private readonly EditorCleanerModel _cleanerModel;
        private  OpenCleanerHandle _cleanerHandle;
        #endregion //Members


        /// <summary>
        /// Constructor
        /// </summary>
        public PageEditorCleanerModel(ZoneBase modelZone)
            : base(modelZone)
        {
            Zone.Registery.Add<PageEditorCleanerModel>(this);

            _cleanerModel = new EditorCleanerModel(this);
            // The title can only be derived after the editor exists, because it reads DataCleaner
            // through _cleanerModel.
            Cleaner_UpdateTitle();
            InDesignMode();

        }

        protected override void DisposeObject()
        {
            // Goes through the setter so the current handle is disposed and the editor's rules are
            // set to null.
            CleanerHandle = null;
            base.DisposeObject();
        }

        #region Instance Properties

        public string Class { get { return "Cleaner"; } }

        public string Title
        {
            get { return _strInstanceTitle; }
            set { SetAndNotify(ref _strInstanceTitle, value); }
        }

        public string Name => DataCleaner?.Name;
        public string FileName => DataCleaner?.FileName;
        public bool ShowClose => true;

        public EditorCleanerModel Editor => _cleanerModel;

        #endregion //Instance Properties

        #region Definition Properties

        public IDocumentContainer Document
        {
            get
            {
                // Located lazily and cached; a failed lookup is retried on the next access, since
                // a null result is not kept.
                if (_documentContainer == null)
                {
                    _documentContainer = Zone.Locate<IDocumentContainer>();
                }
                return _documentContainer;
            }
        }

        public OpenCleanerHandle CleanerHandle
        {
            get => _cleanerHandle;
            set
            {
                // Assigning the same handle again does nothing, so it is neither disposed nor
                // announced again.
                if (!object.Equals(_cleanerHandle, value))
                {
                    if (_cleanerHandle != null)
                    {
                        // The page owns the handle: replacing or clearing it disposes the old one.
                        _cleanerHandle.Dispose();
                        _cleanerHandle = null;
                    }

                    _cleanerHandle = value;

                    _cleanerModel.DataCleaner = _cleanerHandle?.DataCleaner;
                    Cleaner_UpdateTitle();
                    RaisePropertyChanged(nameof(CleanerHandle));
                }
            }
        }

        public DataCleanRules DataCleaner => _cleanerModel.DataCleaner;
        public bool HaveCleaner => DataCleaner != null;

        #endregion //Definition Properties

        #region Embedded Execution

        public bool IsEmbedded()
        {
            // Only a handle whose cache entry is flagged embedded counts; with no handle or no
            // entry the cleaner is not embedded.
            return _cleanerHandle?.CacheEntry != null && _cleanerHandle.CacheEntry.IsEmbedded;
        }
        #endregion //Embedded Execution

        #region Document Handlers

        public void UpdateTitle()
        {
            Cleaner_UpdateTitle();
        }

        public void ShowGuide()
        {
            _cleanerModel.ShowGuide();
        }

        public bool Document_HasChanged()
        {
            if (DataCleaner == null)
            {
                return false;
            }

            return DataCleaner.HasChanged();
        }

        /// <summary>
        /// Returns true when there is nothing to save, the container took over, or the save
        /// happened; false only when Save As does not complete.
        /// </summary>
        public bool Document_Save()
        {
            if (DataCleaner == null)
            {
                return true;
            }

            if (Document != null)
            {
                if (Document.OnCleanerSaving(this))
                {
                    // The document container has taken over the saving process
                    return true;
                }
            }

            // When the rules cannot be saved in place, the user is asked for a file through Save
            // As.
            if (DataCleaner.CanAutoSave())
            {
                DataCleaner.Save();
                Cleaner_CheckHandle();
                Cleaner_UpdateTitle();
                Document?.OnCleanerSaved(this);
                return true;
            }

            return Document_SaveAs();
        }

        public bool Document_CanSave()
        {
            if (DataCleaner == null)
            {
                return false;
            }

            return true;
        }

        public bool Document_SaveAs()
        {
            if (DataCleaner == null)
            {
                return true;
            }

            MsgShowSaveFile msgSaveFile = new MsgShowSaveFile()
            {
                Title = "New Data Cleaner File",
                Filter = "Data Cleaner (*.dataclean)|*.dataclean|" +
                         "All Files (*.*)|*.*",
                InitialDirectory = AppFacilities.GetLastLocation("Application/LastUtilityOpened",
                    Environment.SpecialFolder.Personal)
            };
            // A false result from SendOne or an unconfirmed dialog both leave the rules unsaved
            // and return false.
            if (ZoneApplication.Current.Mediator.SendOne(this, msgSaveFile))
            {
                if (msgSaveFile.Proceed)
                {
                    // Stores the chosen path under the same key read above, so the next dialog
                    // opens there.
                    AppFacilities.UpdateLastLocation("Application/LastUtilityOpened", msgSaveFile.FileName);

                    DataCleaner.SaveAs(msgSaveFile.FileName);
                    // A new file name no longer matches the handle's cache entry, so the handle is
                    // released before the title is rebuilt and the title then shows the new file.
                    Cleaner_CheckHandle();
                    Cleaner_UpdateTitle();
                    Document?.OnCleanerSaved(this);
                    return true;
                }
            }

            return false;
        }

        public bool Document_CanSaveAs()
        {
            if (DataCleaner == null)
            {
                return false;
            }

            return true;
        }

        public void Document_Close()
        {
            if (DataCleaner != null)
            {
                // The container hears about the close only while rules are loaded; the handle is
                // cleared in every case.
                Document?.OnCleanerClosing(this);
            }

            CleanerHandle = null;
        }

        #endregion // Document Handlers

        private void Cleaner_UpdateTitle()
        {
            string strTitle = "Cleaner";
            string strInstance = "No Cleaner";

            bool bChanged = false;

            if (DataCleaner != null)
            {
                // Embedded cleaners get "Embedded Cleaner" with no instance name; others use the
                // file name without extension, so "C:\x\rules.dataclean" gives "rules", or "New
                // Cleaner" when unnamed.
                if (IsEmbedded())
                {
                    strTitle = "Embedded Cleaner";
                    strInstance = string.Empty;
                }
                else
                {
                    strInstance = string.IsNullOrEmpty(DataCleaner.FileName) ? "New Cleaner" : Path.GetFileNameWithoutExtension(DataCleaner.FileName);
                }

                bChanged = DataCleaner.HasChanged();
            }

            Title = TitleHelper.MakeFileTitle(strTitle, strInstance, bChanged);
        }

        private void Cleaner_CheckHandle()
        {
            if (_cleanerHandle != null)
            {
                // Names are compared case-insensitively, so "Rules.dataclean" and
                // "rules.dataclean" keep the handle; on a mismatch the field is cleared directly,
                // bypassing the setter, so the editor keeps its rules and no change notification
                // is raised.
                if (!string.Equals(_cleanerHandle.CacheEntry.FileName,
                        DataCleaner.FileName, StringComparison.CurrentCultureIgnoreCase))
                {
                    _cleanerHandle.Dispose();
                    _cleanerHandle = null;
                }
            }
        }

        /// <summary>
        /// Called back by the editor when its rules change, and passed on to the container if one
        /// is located.
        /// </summary>
        public void CleanerChanged(EditorCleanerModel editorCleanerModel)
        {
            Document?.OnCleanerChanged(this);
        }
    }

}
