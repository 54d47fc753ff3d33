/*
 * Wraps a find/replace dialog for an owner form: it shows the dialog in find or replace mode,
 * turns the dialog's search actions into command-broker executions, and restores and stores the
 * dialog's options through an optional Setting. The constructor subscribes to the dialog's three
 * events. SearchAction maps each action to CmdFindNext, CmdReplace or CmdReplaceAll and passes
 * this instance to the broker. Opening the dialog loads settings and then calls OnDialogOpened.
 * Closing it calls OnDialogClosed, saves settings, reactivates the owner and disposes the
 * instance, so one instance serves a single showing of the dialog.
 */
using System;
using System.Windows.Forms;

using WelmeLio.Core.Forms.Dialogs.Search;
using WelmeLio.Core.Forms.SettingsSpecialised;
using WelmeLio.Core.Architecture.Settings;

using WelmeLio.Core.Forms.CommandStructure;
using WelmeLio.Core.Forms.CommandStructure.Commands;

namespace WelmeLio.Core.Forms.Dialogs.Search
{
    /// <summary>
    /// Derived classes supply the five abstract members; OnFindNext, OnReplace and OnReplaceAll are
    /// public, so code outside the class hierarchy can call them.
    /// </summary>
    public abstract class SearchableInstance
    {
        #region Constructors

        /// <summary>
        /// The dialog is created and its handlers attached at once, so its events reach this
        /// instance from construction until Dispose(true) detaches them.
        /// </summary>
        protected SearchableInstance(Form frmOwner, CommandBroker commandBroker)
        {
            _frmOwner = frmOwner;
            _commandBroker = commandBroker;

            _searchReplace = new SearchReplace();
            _searchReplace.SearchAction += SearchReplace_SearchAction;
            _searchReplace.DialogOpened += SearchReplace_DialogOpened;
            _searchReplace.DialogClosed += SearchReplace_DialogClosed;
        }

        #endregion

        #region Abstract Methods

        protected abstract void OnDialogOpened();
        protected abstract void OnDialogClosed();
        public abstract void OnFindNext();
        public abstract void OnReplace();
        public abstract void OnReplaceAll();

        #endregion

        #region Public Methods

        #region IDisposable Members

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// The disposed flag is set even on the finalizer path where bDisposing is false, and a
        /// second call skips the clean-up because the flag is already set. Only the managed path
        /// detaches the dialog handlers and drops references; after either path ShowFind,
        /// ShowReplace and FindNext throw ObjectDisposedException.
        /// </summary>
        protected virtual void Dispose(bool bDisposing)
        {
            if (!_bDisposed)
            {
                if (bDisposing)
                {
                    if (_searchReplace != null)
                    {
                        _searchReplace.SearchAction -= SearchReplace_SearchAction;
                        _searchReplace.DialogOpened -= SearchReplace_DialogOpened;
                        _searchReplace.DialogClosed -= SearchReplace_DialogClosed;
                    }

                    _frmOwner = null;
                    _commandBroker = null;
                    _searchReplace = null;
                    _settingLocal = null;
                }

                //No unmanaged resources
            }
            _bDisposed = true;
        }

        #endregion

        #endregion

        #region Protected Properties

        protected bool _Disposed
        {
            get { return _bDisposed; }
        }

        #endregion

        #region Protected Methods

        /// <summary>
        /// Checks if the base class has been disposed and thows an ObjectDisposedException if it has
        /// </summary>
        /// <exception cref="ObjectDisposedException">Thrown if the class has been disposed</exception>
        protected void _CheckDisposed()
        {
            if (_bDisposed) { throw new ObjectDisposedException(GetType().Name); }
        }

        #endregion

        #region Finalizer

        /// <summary>
        /// Runs only if Dispose() was never called, because Dispose() suppresses finalization; with
        /// bDisposing false it only marks the instance disposed.
        /// </summary>
        ~SearchableInstance()
        {
            // Do not re-create Dispose clean-up code here. 
            // Calling Dispose(false) is optimal in terms of 
            // readibility and maintainability.  
            Dispose(false);
        }

        #endregion

        #region Protected Properties

        protected Form Owner
        {
            get { return _frmOwner; }
        }

        protected SearchReplace SearchReplace
        {
            get { return _searchReplace; }
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Optional; when null, the dialog's options are neither loaded on open nor saved on close.
        /// </summary>
        public Setting Settings
        {
            get { return _settingLocal; }
            set { _settingLocal = value; }
        }

        #endregion

        #region Public Methods

        public void ShowFind()
        {
            _CheckDisposed();

            // The same dialog serves both modes, so ReplaceEnabled is set before Show to have the
            // mode in place when the dialog appears.
            _searchReplace.ReplaceEnabled = false;
            _searchReplace.Show(_frmOwner);
        }

        public void FindNext()
        {
            _CheckDisposed();
            _searchReplace.FireFindNext();
        }

        public void ShowReplace()
        {
            _CheckDisposed();

            _searchReplace.ReplaceEnabled = true;
            _searchReplace.Show(_frmOwner);
        }

        #endregion

        #region Event Handlers

        private void SearchReplace_DialogOpened(object sender, EventArgs e)
        {
            // Settings are loaded under the key "SearchReplace" before OnDialogOpened, so a
            // derived class sees the restored options in its hook.
            if (_settingLocal != null) { SettingsSpecialised.SearchReplace.SearchReplace_LoadSettings(_settingLocal, "SearchReplace", _searchReplace, true); }

            OnDialogOpened();
        }

        private void SearchReplace_DialogClosed(object sender, EventArgs e)
        {
            // OnDialogClosed runs before saving, so anything it changes on the dialog is included
            // in what is stored.
            OnDialogClosed();

            if (_settingLocal != null) { SettingsSpecialised.SearchReplace.SearchReplace_SaveSettings(_settingLocal, "SearchReplace", _searchReplace, true); }

            // The owner is activated before Dispose because Dispose sets _frmOwner to null; from
            // here on the instance is disposed and its public methods throw
            // ObjectDisposedException.
            _frmOwner.Activate();
            Dispose();
        }

        private void SearchReplace_SearchAction(object sender, SearchReplace.SearchActionEventArgs saeaArguments)
        {
            // Any action other than the three listed falls through and executes nothing.
            switch (saeaArguments.SearchAction)
            {
                case SearchReplace.SearchActionEventArgs.Action.FindNext:
                    _commandBroker.Execute(typeof(CmdFindNext), this);
                    break;
                case SearchReplace.SearchActionEventArgs.Action.Replace:
                    _commandBroker.Execute(typeof(CmdReplace), this);
                    break;
                case SearchReplace.SearchActionEventArgs.Action.ReplaceAll:
                    _commandBroker.Execute(typeof(CmdReplaceAll), this);
                    break;
            }
        }

        #endregion

        #region Variables

        private bool _bDisposed = false;
        private Form _frmOwner;
        private CommandBroker _commandBroker;
        private SearchReplace _searchReplace;
        private Setting _settingLocal;

        #endregion
    }
}
