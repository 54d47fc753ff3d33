/*
 * Carries an optional help ID. HaveHelpID treats default(T), such as null or zero, as no ID.
 */
using System;

namespace WelmeLio.Core.Forms.HelpStructure {
    public class HelpRequiredEventArgs<T> : EventArgs {
        private T _tHelpID;

        public HelpRequiredEventArgs() { }

        public HelpRequiredEventArgs(T tHelpId) { _tHelpID = tHelpId; }

        public T HelpID { get { return _tHelpID; } }

        public bool HaveHelpID() { return !Equals(_tHelpID, default(T)); }
    }
}
