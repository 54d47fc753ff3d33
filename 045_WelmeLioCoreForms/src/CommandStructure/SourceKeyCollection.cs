using WelmeLio.Core.Forms.CommandStructure.Interfaces;
using WelmeLio.Core.Forms.CommandStructure.Sources;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace WelmeLio.Core.Forms.CommandStructure {
    /// <summary>
    /// Source Key Collection.
    /// </summary>
    public class SourceKeyCollection : ISourceEntryCollection {
        private readonly CommandBroker _cbParent;
        /// <summary>
        /// Keys holds the key code and its modifiers together, so Ctrl+S and S are separate
        /// entries.
        /// </summary>
        private readonly Dictionary<Keys, KeySource> _dictSources = new Dictionary<Keys, KeySource>();
        /// <summary>
        /// Present only while at least one key is registered; CheckKeyFilter creates and removes
        /// it.
        /// </summary>
        private KeyMessageFilter _keyMessageFilter;

        internal SourceKeyCollection(CommandBroker cbParent) {
            this._cbParent = cbParent;
        }

        internal CommandBroker Broker {
            get {
                return this._cbParent;
            }
        }

        #region ISourceEntryCollection Implementation

        CommandBroker ISourceEntryCollection.Broker {
            get {
                return this._cbParent;
            }
        }

        #endregion

        /// <summary>
        /// Find the source information for a key index.
        /// </summary>
        /// <param name="keyIndex">Key Index</param>
        /// <returns></returns>
        internal KeySource this[Keys keyIndex] {
            get {
                KeySource ksFind;
                if (this._dictSources.TryGetValue(keyIndex, out ksFind)) {
                    return ksFind;
                }

                return null;
            }
        }

        /// <summary>
        /// Add a key to the item.
        /// </summary>
        /// <param name="keyAdd">The key to handle.</param>
        /// <param name="typCommand">Its command type.</param>
        public void Add(Keys keyAdd, Type typCommand) {
            this.Add(keyAdd, typCommand, null, null);
        }

        /// <summary>
        /// Add a key to the item.
        /// </summary>
        /// <param name="keyAdd">The key to handle.</param>
        /// <param name="typCommand">Its command type.</param>
        /// <param name="delInitialize">Method to call on selection</param>
        public void Add(Keys keyAdd, Type typCommand, InitializeCommandDelegate delInitialize) {
            this.Add(keyAdd, typCommand, delInitialize, null);
        }

        /// <summary>
        /// Add a key to the item.
        /// </summary>
        /// <param name="keyAdd">The key to handle.</param>
        /// <param name="typCommand">Its command type.</param>
        /// <param name="aobjParams">Parameter</param>
        public void Add(Keys keyAdd, Type typCommand, object[] aobjParams) {
            this.Add(keyAdd, typCommand, null, aobjParams);
        }

        /// <summary>
        /// Add a key to the item.
        /// </summary>
        /// <param name="keyAdd">The key to handle.</param>
        /// <param name="typCommand">Its command type.</param>
        /// <param name="delInitialize">Method to call on selection</param>
        /// <param name="aobjParams">Parameter</param>
        public void Add(Keys keyAdd, Type typCommand, InitializeCommandDelegate delInitialize, object[] aobjParams) {
            // Adding a key that is already registered replaces its dictionary entry with the new
            // source.
            KeySource ksUse = new KeySource(this, keyAdd, typCommand, delInitialize);
            ksUse.Params = aobjParams;
            this._dictSources[keyAdd] = ksUse;
            ksUse.Bind();
            // Runs after the entry is stored, so the first Add sees a count above zero and
            // installs the filter.
            CheckKeyFilter();
        }

        /// <summary>
        /// Remove an expected command.
        /// </summary>
        /// <param name="keyRemove">The key to remove.</param>
        public void Remove(Keys keyRemove) {
            KeySource ksRemove;
            if (this._dictSources.TryGetValue(keyRemove, out ksRemove)) {
                // The entry leaves the dictionary before it is unbound. When the last key goes,
                // the filter is removed.
                this._dictSources.Remove(keyRemove);
                ksRemove.UnBind();
                CheckKeyFilter();
            }
        }

        /// <summary>
        /// Clear the key handlers.
        /// </summary>
        public void Clear() {
            // A copy is enumerated, so the loop does not fail if the dictionary changes while
            // entries are unbound.
            foreach (KeySource ksUnbind in this._dictSources.Values.ToArray()) {
                ksUnbind.UnBind();
            }

            this._dictSources.Clear();
            CheckKeyFilter();
        }

        /// <summary>
        /// Processes a keystroke message.
        /// </summary>
        /// <param name="keyProcess">The key pressed.</param>
        /// <returns>True if the key was processed.</returns>
        internal bool ProcessKey(Keys keyProcess) {
            KeySource ksExecute;
            if (this._dictSources.TryGetValue(keyProcess, out ksExecute)) {
                // A disabled key returns false without reaching the broker, the same as an
                // unregistered key. Otherwise the broker's result decides.
                return ksExecute.Enabled && this._cbParent.Execute(ksExecute);
            }

            return false;
        }

        #region Explicit Interfaces

        void ISourceEntryCollection.Remove(ISourceEntry isRemove) {
            // Source must hold the entry's Keys value for the right dictionary entry to be
            // removed.
            this._dictSources.Remove((Keys)isRemove.Source);
            isRemove.UnBind();
        }
        #endregion

        /// <summary>
        /// Determines if the key-filter should be established.
        /// </summary>
        private void CheckKeyFilter() {
            // Application.AddMessageFilter works on the calling thread's message loop, so keys are
            // seen there only. Only one filter is ever installed per collection.
            if (this._dictSources.Count > 0) {
                if (this._keyMessageFilter == null) {
                    this._keyMessageFilter = new KeyMessageFilter(this);
                    Application.AddMessageFilter(this._keyMessageFilter);
                }
            }
            else if (this._keyMessageFilter != null) {
                Application.RemoveMessageFilter(this._keyMessageFilter);
                this._keyMessageFilter = null;
            }
        }
    }
}
