/*
 * Registers WinForms buttons, tool strip items and link labels as sources that run a command
 * through the broker. Each Add overload forwards to the four-argument form for its control kind.
 * That form wraps the control in a matching source entry, stores its parameters, indexes the entry
 * by the control object and calls Bind. Removal unbinds entries, and UpdateControls sets each
 * entry's Enabled and Checked from the state the targets report for its command type.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Windows.Forms;

using WelmeLio.Core.Forms.CommandStructure.Interfaces;
using WelmeLio.Core.Forms.CommandStructure.Sources;

namespace WelmeLio.Core.Forms.CommandStructure
{
    public class SourceControlCollection : ISourceEntryCollection
    {
        private readonly CommandBroker _cbParent;
        /// <summary>
        /// Keyed by the control or tool strip item object itself, not by name.
        /// </summary>
        private readonly Dictionary<object, ISourceEntry> _dictSources = new Dictionary<object, ISourceEntry>();

        internal SourceControlCollection(CommandBroker cbParent)
        {
            _cbParent = cbParent;
        }

        CommandBroker ISourceEntryCollection.Broker
        {
            get { return _cbParent; }
        }

        /// <summary>
        /// Returns null instead of throwing when the object has no entry.
        /// </summary>
        internal ISourceEntry this[object objIndex]
        {
            get
            {
                ISourceEntry seEntry;

                if (_dictSources.TryGetValue(objIndex, out seEntry))
                {
                    return seEntry;
                }

                return null;
            }
        }

        public void Add(Button btnAdd, Type typCommand)
        {
            Add(btnAdd, typCommand, null, null);
        }

        public void Add(Button btnAdd, Type typCommand, InitializeCommandDelegate delInitialize)
        {
            Add(btnAdd, typCommand, delInitialize, null);
        }

        public void Add(Button btnAdd, Type typCommand, object[] aobjParams)
        {
            Add(btnAdd, typCommand, null, aobjParams);
        }

        /// <summary>
        /// The shorter overloads arrive here with null for the missing initializer or params.
        /// Assigning through the indexer means adding the same control again leaves only the newest
        /// entry stored.
        /// </summary>
        public void Add(Button btnAdd, Type typCommand, InitializeCommandDelegate delInitialize, object[] aobjParams)
        {
            ButtonSource chhHandler = new ButtonSource(this, btnAdd, typCommand, delInitialize);

            chhHandler.Params = aobjParams;

            _dictSources[btnAdd] = chhHandler;
            chhHandler.Bind();
        }

        public void Add(ToolStripButton tsiAdd, Type typCommand)
        {
            Add(tsiAdd, typCommand, null, null);
        }

        public void Add(ToolStripButton tsiAdd, Type typCommand, InitializeCommandDelegate delInitialize)
        {
            Add(tsiAdd, typCommand, delInitialize, null);
        }

        public void Add(ToolStripButton tsiAdd, Type typCommand, object[] aobjParams)
        {
            Add(tsiAdd, typCommand, null, aobjParams);
        }

        public void Add(ToolStripButton tsiAdd, Type typCommand, InitializeCommandDelegate delInitialize, object[] aobjParams)
        {
            ToolStripButtonSource chhHandler = new ToolStripButtonSource(this, tsiAdd, typCommand, delInitialize);

            chhHandler.Params = aobjParams;

            _dictSources[tsiAdd] = chhHandler;
            chhHandler.Bind();
        }

        public void Add(ToolStripSplitButton tsiAdd, Type typCommand)
        {
            Add(tsiAdd, typCommand, null, null);
        }

        public void Add(ToolStripSplitButton tsiAdd, Type typCommand, InitializeCommandDelegate delInitialize)
        {
            Add(tsiAdd, typCommand, delInitialize, null);
        }

        public void Add(ToolStripSplitButton tsiAdd, Type typCommand, object[] aobjParams)
        {
            Add(tsiAdd, typCommand, null, aobjParams);
        }

        /// <summary>
        /// Split buttons get their own source type, separate from plain tool strip buttons,
        /// although all tool strip kinds are keyed the same way.
        /// </summary>
        public void Add(ToolStripSplitButton tsiAdd, Type typCommand, InitializeCommandDelegate delInitialize, object[] aobjParams)
        {
            ToolStripSplitButtonSource chhHandler = new ToolStripSplitButtonSource(this, tsiAdd, typCommand, delInitialize);

            chhHandler.Params = aobjParams;

            _dictSources[tsiAdd] = chhHandler;
            chhHandler.Bind();
        }

        public void Add(ToolStripDropDownButton tsiAdd, Type typCommand)
        {
            Add(tsiAdd, typCommand, null, null);
        }

        public void Add(ToolStripDropDownButton tsiAdd, Type typCommand, InitializeCommandDelegate delInitialize)
        {
            Add(tsiAdd, typCommand, delInitialize, null);
        }

        public void Add(ToolStripDropDownButton tsiAdd, Type typCommand, object[] aobjParams)
        {
            Add(tsiAdd, typCommand, null, aobjParams);
        }

        public void Add(ToolStripDropDownButton tsiAdd, Type typCommand, InitializeCommandDelegate delInitialize, object[] aobjParams)
        {
            ToolStripDropDownButtonSource chhHandler = new ToolStripDropDownButtonSource(this, tsiAdd, typCommand, delInitialize);

            chhHandler.Params = aobjParams;

            _dictSources[tsiAdd] = chhHandler;
            chhHandler.Bind();
        }

        public void Add(ToolStripMenuItem tsiAdd, Type typCommand)
        {
            Add(tsiAdd, typCommand, null, null);
        }

        public void Add(ToolStripMenuItem tsiAdd, Type typCommand, InitializeCommandDelegate delInitialize)
        {
            Add(tsiAdd, typCommand, delInitialize, null);
        }

        public void Add(ToolStripMenuItem tsiAdd, Type typCommand, object[] aobjParams)
        {
            Add(tsiAdd, typCommand, null, aobjParams);
        }

        public void Add(ToolStripMenuItem tsiAdd, Type typCommand, InitializeCommandDelegate delInitialize, object[] aobjParams)
        {
            ToolStripMenuItemSource chhHandler = new ToolStripMenuItemSource(this, tsiAdd, typCommand, delInitialize);

            chhHandler.Params = aobjParams;

            _dictSources[tsiAdd] = chhHandler;
            chhHandler.Bind();
        }

        public void Add(LinkLabel llblAdd, Type typCommand)
        {
            Add(llblAdd, typCommand, null, null);
        }

        public void Add(LinkLabel llblAdd, Type typCommand, InitializeCommandDelegate delInitialize)
        {
            Add(llblAdd, typCommand, delInitialize, null);
        }

        public void Add(LinkLabel llblAdd, Type typCommand, object[] aobjParams)
        {
            Add(llblAdd, typCommand, null, aobjParams);
        }

        public void Add(LinkLabel llblAdd, Type typCommand, InitializeCommandDelegate delInitialize, object[] aobjParams)
        {
            LinkLabelSource chhHandler = new LinkLabelSource(this, llblAdd, typCommand, delInitialize);

            chhHandler.Params = aobjParams;

            _dictSources[llblAdd] = chhHandler;
            chhHandler.Bind();
        }

        /// <summary>
        /// The entry leaves the dictionary before UnBind, so the indexer no longer finds it while
        /// it unbinds; a control without an entry is ignored.
        /// </summary>
        public void Remove(Button btnRemove)
        {
            ISourceEntry chhRemove;
            if (_dictSources.TryGetValue(btnRemove, out chhRemove))
            {
                _dictSources.Remove(btnRemove);
                chhRemove.UnBind();
            }
        }

        /// <summary>
        /// Takes any ToolStripItem, so it covers every tool strip kind the Add overloads accept.
        /// </summary>
        public void Remove(ToolStripItem tsiRemove)
        {
            ISourceEntry chhRemove;
            if (_dictSources.TryGetValue(tsiRemove, out chhRemove))
            {
                _dictSources.Remove(tsiRemove);
                chhRemove.UnBind();
            }
        }

        /// <summary>
        /// Items without an entry are skipped; the item collection itself is only read, not
        /// changed.
        /// </summary>
        public void Remove(ToolStripItemCollection tsicRemove)
        {
            ISourceEntry chhRemove;
            foreach (ToolStripItem tsiRemove in tsicRemove)
            {
                if (_dictSources.TryGetValue(tsiRemove, out chhRemove))
                {
                    _dictSources.Remove(tsiRemove);
                    chhRemove.UnBind();
                }
            }
        }

        /// <summary>
        /// Only indexes from intStartPos up are handled: with five items and a start of 2, items 2,
        /// 3 and 4 are checked. A start of zero or less covers all items, and a start past the end
        /// removes nothing.
        /// </summary>
        public void Remove(ToolStripItemCollection tsicRemove, int intStartPos)
        {
            ISourceEntry chhRemove;
            ToolStripItem tsiRemove;
            for (int i = 0; i < tsicRemove.Count; ++i)
            {
                if (i >= intStartPos)
                {
                    tsiRemove = tsicRemove[i];
                    if (_dictSources.TryGetValue(tsiRemove, out chhRemove))
                    {
                        _dictSources.Remove(tsiRemove);
                        chhRemove.UnBind();
                    }
                }
            }
        }

        public void Remove(LinkLabel llblRemove)
        {
            ISourceEntry chhRemove;
            if (_dictSources.TryGetValue(llblRemove, out chhRemove))
            {
                _dictSources.Remove(llblRemove);
                chhRemove.UnBind();
            }
        }

        /// <summary>
        /// Enumerates a copy of the values, so the dictionary may change during UnBind without
        /// breaking the loop, then empties the dictionary.
        /// </summary>
        public void Clear()
        {
            foreach (ISourceEntry chhRemove in _dictSources.Values.ToArray())
            {
                chhRemove.UnBind();
            }

            _dictSources.Clear();
        }

        /// <summary>
        /// Called through the interface with an entry rather than a control; the entry's Source is
        /// the key, and UnBind runs even when nothing was stored under it.
        /// </summary>
        void ISourceEntryCollection.Remove(ISourceEntry isRemove)
        {
            _dictSources.Remove(isRemove.Source);
            isRemove.UnBind();
        }

        /// <summary>
        /// Walks a copy of the values as well. Example: a state of Executable plus Checked with
        /// bForceDisable false gives Enabled true and Checked true; with bForceDisable true,
        /// Enabled becomes false while Checked stays true.
        /// </summary>
        internal void UpdateControls(TargetCollection tcCheck, bool bForceDisable)
        {
            CommandState csEnabled;

            foreach (ISourceEntry chhCheck in _dictSources.Values.ToArray())
            {
                csEnabled = tcCheck.GetCommandState(chhCheck.CommandType);

                chhCheck.Enabled = !bForceDisable && (csEnabled & CommandState.Executable) != 0;
                chhCheck.Checked = (csEnabled & CommandState.Checked) != 0;
            }
        }
    }

}
