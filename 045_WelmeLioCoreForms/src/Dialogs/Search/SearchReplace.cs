/*
 * Holds the find and replace settings for a text search and owns at most one modeless
 * SearchReplace_Form at a time. Show copies the settings into a new form, and the form's Closing
 * handler copies them back. In between, Form_ReadUpdate re-reads the form whenever its
 * ChangeVersion differs from the version recorded at the last copy. Before it raises SearchAction
 * or builds the search Regex, the class reads the form this way, so handlers see what the user has
 * entered. The compiled Regex is cached, and the cache is cleared when the find text or one of the
 * four TextSearch-backed options is assigned, or when the form is read.
 */
using WelmeLio.Core.Forms.Collections;
using WelmeLio.Core.Text.Common;
using WelmeLio.Core.Text.Helper;
using System;
using System.ComponentModel;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace WelmeLio.Core.Forms.Dialogs.Search {
    public class SearchReplace {
        // Form fields
        private SearchReplace_Form srfCurrent;
        /// <summary>
        /// ChangeVersion of the form as of the last Form_Write or Form_Read, or -1 after Hide. With
        /// no form, Form_HasChanged returns false whatever this holds.
        /// </summary>
        private int nFormVersion = -1;

        /// <summary>
        /// The form maps Document to its whole-document radio and anything else to the
        /// selected-text radio.
        /// </summary>
        public enum Scope {
            Document,
            Selection
        }

        private string strFindWhat = string.Empty;
        /// <summary>
        /// MRU lists are kept as the single string that MRUList.GetList returns and SetList takes;
        /// the current find text is held apart from it.
        /// </summary>
        private string strFindWhatMRU = string.Empty;
        private string strReplaceWith = string.Empty;
        private string strReplaceWithMRU = string.Empty;
        /// <summary>
        /// Kept only here: Form_Write and Form_Read never copy it to or from the form.
        /// </summary>
        private string strSearchIn = string.Empty;

        public SearchReplace() {
        }

        // Visible/Enabled properties...
        public bool IsDialogVisible() {
            return srfCurrent != null && srfCurrent.Visible;
        }

        /// <summary>
        /// Only one form exists at a time. A repeated call activates the open form, and shows its
        /// replace fields when ReplaceEnabled is set (the form constructor hides them otherwise).
        /// </summary>
        public void Show(Form frmParent) {
            // No form yet: build it, let DialogOpened handlers adjust the settings, and only then
            // copy them into the controls, so values set by those handlers appear in the new form.
            if (srfCurrent == null) {
                srfCurrent = new SearchReplace_Form(this) {
                    Owner = frmParent, // This makes the form just float above the window
                };
                OnDialogOpened(EventArgs.Empty);
                // Form_Write records the version before it sets the controls, and those setters
                // increase it, so the first Form_ReadUpdate after opening reads the form back
                // once.
                Form_Write();
                srfCurrent.Closing += new CancelEventHandler(this.srfCurrent_Closing);
                srfCurrent.Closed += new EventHandler(this.srfCurrent_Closed);
                // Show is modeless, so this returns at once and the owner window stays usable
                // while the form floats.
                srfCurrent.Show();
            } else if (bReplaceEnabled) {
                srfCurrent.ShowReplace();
            }

            // Runs on both paths, so a second Show brings the existing form to the front instead
            // of opening another.
            srfCurrent.Activate();
        }

        public void Activate() {
            if (srfCurrent != null) {
                srfCurrent.Activate();
            }
        }

        public void Hide() {
            if(srfCurrent != null) {
                // Close raises the form's Closing and Closed events, so Form_Read keeps the last
                // values and DialogClosed fires before the field is cleared here.
                srfCurrent.Close();
            }
            srfCurrent = null;
            nFormVersion = -1;
        }

        /// <summary>
        /// Each Fire method raises SearchAction with its action; OnSearchAction reads any changed
        /// form values first, and an exception from a handler reaches the caller.
        /// </summary>
        public void FireFindNext() {
            OnSearchAction(new SearchActionEventArgs(SearchActionEventArgs.Action.FindNext));
        }


        public void FireReplace() {
            OnSearchAction(new SearchActionEventArgs(SearchActionEventArgs.Action.Replace));
        }


        public void FireReplaceAll() {
            OnSearchAction(new SearchActionEventArgs(SearchActionEventArgs.Action.ReplaceAll));
        }

        // Read/Write properties...
        public string FindWhat {
            get { return strFindWhat; }
            // Dropping the cached expression makes the next GetSearchRegex build it from the new
            // text.
            set { strFindWhat = value; reSearchExp = null; }
        }

        public string FindWhatMRU {
            get { return strFindWhatMRU; }
            set {
                strFindWhatMRU = value;
                // The find text becomes the entry that MRUList.GetTop picks from the new list,
                // replacing whatever FindWhat held.
                strFindWhat = MRUList.GetTop(strFindWhatMRU);
                reSearchExp = null;
            }
        }

        private bool bReplaceEnabled;
        public bool ReplaceEnabled {
            get { return bReplaceEnabled; }
            // Read by the form's constructor to decide whether to hide the replace row, and by
            // Show to reveal that row on an open form; setting it alone does not change an open
            // form.
            set { bReplaceEnabled = value; }
        }

        public string ReplaceWith {
            get { return strReplaceWith; }
            set { strReplaceWith = value; }
        }

        public string ReplaceWithMRU {
            get { return strReplaceWithMRU; }
            set {
                strReplaceWithMRU = value;
                // As with FindWhatMRU, the replace text becomes the entry MRUList.GetTop picks
                // from the new list.
                strReplaceWith = MRUList.GetTop(strReplaceWithMRU);
            }
        }

        /// <summary>
        /// Computed on each read from the replace text as last copied from the form; it does not
        /// re-read the form itself, but SearchAction handlers get fresh values because
        /// OnSearchAction reads first.
        /// </summary>
        public string ReplaceWithExp => _textSearch.GetReplaceWithExp(strReplaceWith);

        private Scope scopeSearch;
        public Scope SearchScope {
            get { return scopeSearch; }
            // Scope is not passed to TextSearch when the expression is built, so setting it leaves
            // the cached Regex alone.
            set { scopeSearch = value; }
        }

        public string SearchIn {
            get { return strSearchIn; }
            set { strSearchIn = value; }
        }

        public bool WholeWordOnly {
            get { return _textSearch.WholeWordOnly; }
            // These four options live in _textSearch, which builds the expression, so each setter
            // clears the cached one.
            set { _textSearch.WholeWordOnly = value; reSearchExp = null; }
        }

        public bool MatchCase {
            get { return _textSearch.MatchCase; }
            set { _textSearch.MatchCase = value; reSearchExp = null; }
        }

        public TextSearch.Meathod SearchMeathod {
            get { return _textSearch.SearchMeathod; }
            set { _textSearch.SearchMeathod = value; reSearchExp = null; }
        }

        public TextSearch.Direction SearchDirection {
            get { return _textSearch.SearchDirection; }
            set { _textSearch.SearchDirection = value; reSearchExp = null; }
        }

        /// <summary>
        /// Holds the four match options and is asked for both the search Regex and ReplaceWithExp.
        /// </summary>
        private readonly TextSearch _textSearch = new TextSearch();

        // Helper function to get regular expression
        public Regex GetSearchRegex() {
            // The cached expression is cleared in Form_Read and when a search setting is set.
            // It is rebuilt here only after it has been cleared.
            Form_ReadUpdate();
            // Once set, the same Regex instance is returned until a setter or Form_Read clears it.
            return reSearchExp ?? (reSearchExp = _textSearch.GetSearchRegex(strFindWhat));
        }

        /// <summary>
        /// Null means the expression must be rebuilt on the next GetSearchRegex.
        /// </summary>
        private Regex reSearchExp;

        //------------------------------------------------------------------------
        // DoSearch event that passes a SearchEventsArgs object
        //------------------------------------------------------------------------
        #region SearchAction event declaration
        private event SearchActionDelegate eventSearchAction;
        
        // Declare the delegate (if using non-generic pattern).
        public delegate void SearchActionDelegate(object sender, SearchActionEventArgs saeaArguments);

        // Add or remove event handler
        public event SearchActionDelegate SearchAction {
            // Handlers are kept in a private event so OnSearchAction can check for none before it
            // reads the form.
            add { eventSearchAction += value; }
            remove { eventSearchAction -= value; }
        }

        // SearchAction event
        protected virtual void OnSearchAction(SearchActionEventArgs saeaArguments) {
            // With no handler nothing happens, and the form is not read either.
            if (eventSearchAction != null) {
                // Reading first lets handlers call FindWhat, GetSearchRegex and the rest and get
                // what the dialog shows.
                Form_ReadUpdate();
                eventSearchAction(this, saeaArguments);
            }
        }

        #endregion
        //------------------------------------------------------------------------

        #region DialogOpened event declaration
        //------------------------------------------------------------------------
        // DialogOpened event that passes EventArgs object
        //------------------------------------------------------------------------
        private event EventHandler eventDialogOpened;
        public event EventHandler DialogOpened {
            add { eventDialogOpened += value; }
            remove { eventDialogOpened -= value; }
        }
        // DialogOpened event
        protected virtual void OnDialogOpened(EventArgs e) {
            if (eventDialogOpened != null)
                eventDialogOpened(this, e);
        }
        #endregion
        //------------------------------------------------------------------------

        #region DialogClosed Event declaration
        //------------------------------------------------------------------------
        // DialogClosed event that passes EventArgs object
        //------------------------------------------------------------------------
        private event EventHandler eventDialogClosed;
        public event EventHandler DialogClosed {
            add { eventDialogClosed += value; }
            remove { eventDialogClosed -= value; }
        }
        // DialogClosed event
        protected virtual void OnDialogClosed(EventArgs e) {
           eventDialogClosed?.Invoke(this, e);
        }
        #endregion
        //------------------------------------------------------------------------

        #region Event handlers
        private void srfCurrent_Closing(object sender, CancelEventArgs e) {
            // Closing is never vetoed; the settings are read now, while the controls still hold
            // the user's last values.
            e.Cancel = false;
            Form_Read();
        }

        private void srfCurrent_Closed(object sender, EventArgs e) {
            if (srfCurrent != null) {
                // Return focus to the window the form floated above.
                srfCurrent.Owner.Activate();
            }

            // Cleared so the next Show builds a new form; Hide clearing it again afterwards
            // changes nothing.
            srfCurrent = null;
            // Raised after the field is cleared, so IsDialogVisible is false inside DialogClosed
            // handlers.
            OnDialogClosed(EventArgs.Empty);
        }
        #endregion

        #region Form data transfer handlers
        private bool Form_HasChanged() {
            return srfCurrent != null && nFormVersion != srfCurrent.ChangeVersion;
        }

        private void Form_Write() {
            if (srfCurrent != null) {
                nFormVersion = srfCurrent.ChangeVersion;
                srfCurrent.FindWhatMRU = strFindWhatMRU;
                srfCurrent.FindWhat = strFindWhat;
                srfCurrent.ReplaceWithMRU = strReplaceWithMRU;
                srfCurrent.ReplaceWith = strReplaceWith;
                srfCurrent.SearchScope = scopeSearch;
                srfCurrent.WholeWordOnly = _textSearch.WholeWordOnly;
                srfCurrent.MatchCase = _textSearch.MatchCase;
                srfCurrent.SearchMeathod = _textSearch.SearchMeathod;
                srfCurrent.SearchDirection = _textSearch.SearchDirection;
            }
        }

        /// <summary>
        /// Reads only when the form has changed since the last copy, so an untouched form keeps the
        /// cached Regex.
        /// </summary>
        private void Form_ReadUpdate() {
            if (Form_HasChanged()) {
                Form_Read();
            }
        }

        private void Form_Read() {
            if (srfCurrent != null) {
                strFindWhat = srfCurrent.FindWhat;
                strFindWhatMRU = srfCurrent.FindWhatMRU;
                strReplaceWith = srfCurrent.ReplaceWith;
                strReplaceWithMRU = srfCurrent.ReplaceWithMRU;
                scopeSearch = srfCurrent.SearchScope;
                _textSearch.WholeWordOnly = srfCurrent.WholeWordOnly;
                _textSearch.MatchCase = srfCurrent.MatchCase;
                _textSearch.SearchMeathod = srfCurrent.SearchMeathod;
                _textSearch.SearchDirection = srfCurrent.SearchDirection;
                // Recording the version keeps Form_HasChanged false until the next edit.
                nFormVersion = srfCurrent.ChangeVersion;
                reSearchExp = null;     // Invalidate any previous Expression
            }
        }
        #endregion

        public class SearchActionEventArgs : EventArgs {
            public enum Action {
                FindNext,
                Replace,
                ReplaceAll
            }

            private Action actEvent;
            /// <summary>
            /// Internal, so only this assembly creates these arguments, through the Fire methods.
            /// </summary>
            internal SearchActionEventArgs(Action actEvent) {
                this.actEvent = actEvent;
            }

            public Action SearchAction => actEvent;
        }

        /// <summary>
        /// Used for exceptions thrown when there is a Regular Expression searching error
        /// </summary>
        public class FindExpressionException : ApplicationException {
            /// <summary>
            /// The ArgumentException travels as InnerException, so a catcher can show its message.
            /// </summary>
            public FindExpressionException(string strMessage, ArgumentException expRegex)
                : base(strMessage, expRegex) { }
        }
    }
}
