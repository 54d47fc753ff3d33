/*
 * Keeps an ordered list of controls and answers which target should run a given command type. Each
 * control is either paired with an ITarget or held as a marker with no target. A control is placed
 * before its ancestors, and lookups scan from the front, so the innermost control whose target can
 * act is chosen first. Each change to the list raises TargetChanged, unless HoldUpdates is set, in
 * which case changes are counted and a single event is raised when holding ends.
 */
using WelmeLio.Core.Forms.CommandStructure.Interfaces;
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;

namespace WelmeLio.Core.Forms.CommandStructure
{
    public class TargetCollection
    {
        #region Private Variables [6]

        private readonly CommandBroker _cbParent;

        /// <summary>
        /// Ordered with descendants before their ancestors; see FindLocation.
        /// </summary>
        private readonly List<_Entry> _lstTargets = new List<_Entry>();
        private bool _bHoldUpdates;
        /// <summary>
        /// Number of changes held back while HoldUpdates is true; reset whenever TargetChanged
        /// fires.
        /// </summary>
        private int _intChangeCount;

        #endregion

        #region Contructors [1]

        internal TargetCollection(CommandBroker cbParent)
        {
            _cbParent = cbParent;
        }

        #endregion

        #region Public Event Members [2]

        public event EventHandler TargetChanged;
        public event EventHandler TargetStatusChanged;

        #endregion

        #region Public Properties [2]

        internal CommandBroker Broker => _cbParent;

        public bool HoldUpdates
        {
            set
            {
                if (_bHoldUpdates != value)
                {
                    _bHoldUpdates = value;

                    // Example: three removals while holding raise no event; setting HoldUpdates to
                    // false then raises one TargetChanged and resets the count.
                    if ((!_bHoldUpdates) && (_intChangeCount > 0))
                        FireChangeEvent();
                }
            }
            get => _bHoldUpdates;
        }

        #endregion

        #region Public Methods [9]

        public void AddMarker(Control cntrParent)
        {
            // A control that is already present, as a marker or a target, is left unchanged, and
            // adding a marker raises no change event.
            if (!Contains(cntrParent))
                _lstTargets.Insert(FindLocation(cntrParent), new _Entry(cntrParent));
        }

        public void AddTarget(ITarget ceAdd)
        {
            int intAdd = IndexOf(ceAdd.Control);

            // Any existing entry for the same control, marker or target, is removed first, so each
            // control appears at most once.
            if (intAdd > -1) _lstTargets.RemoveAt(intAdd);

            // FindLocation runs after the removal, so the old entry does not affect the new
            // position.
            _lstTargets.Insert(FindLocation(ceAdd.Control), new _Entry(ceAdd.Control, ceAdd));
            FireChangeEvent();
        }

        public void Remove(Control cntrAscociated)
        {
            int intRemoved = IndexOf(cntrAscociated);

            if (intRemoved > -1)
            {
                _lstTargets.RemoveAt(intRemoved);
                FireChangeEvent();
            }
        }

        public void RemoveChildren(Control cntrParent)
        {
            int i = 0;
            _Entry ceSofar;

            int intStart = _lstTargets.Count;

            while (i < _lstTargets.Count)
            {
                ceSofar = _lstTargets[i];

                // IsChildOf is true only for descendants, so the parent's own entry stays. The
                // index advances only when nothing is removed, because RemoveAt shifts the next
                // entry into slot i.
                if (IsChildOf(cntrParent, ceSofar.Ascociated))
                    _lstTargets.RemoveAt(i);
                else
                    i++;
            }

            if (intStart != _lstTargets.Count) FireChangeEvent();
        }

        public void RemoveControlType(Type typTarget)
        {
            int intIndex = 0;
            _Entry ceRemove;
            int intStart = _lstTargets.Count;

            while (intIndex < _lstTargets.Count)
            {
                ceRemove = _lstTargets[intIndex];

                // IsInstanceOfType also matches subclasses of typTarget.
                if (typTarget.IsInstanceOfType(ceRemove.Ascociated))
                    _lstTargets.RemoveAt(intIndex);
                else
                    intIndex++;
            }

            if (intStart != _lstTargets.Count) FireChangeEvent();
        }

        public void RemoveTargetType(Type typTarget)
        {
            int intIndex = 0;
            _Entry ceRemove;
            int intStart = _lstTargets.Count;

            while (intIndex < _lstTargets.Count)
            {
                ceRemove = _lstTargets[intIndex];

                // Markers have a null Target, which IsInstanceOfType rejects, so markers are never
                // removed here.
                if (typTarget.IsInstanceOfType(ceRemove.Target))
                    _lstTargets.RemoveAt(intIndex);
                else
                    intIndex++;
            }

            if (intStart != _lstTargets.Count) FireChangeEvent();
        }

        public void Clear()
        {
            int intCountStart = _lstTargets.Count;

            _lstTargets.Clear();

            // Clearing a list that is already empty raises no event.
            if (intCountStart != _lstTargets.Count) FireChangeEvent();
        }

        internal TargetEntry FindCommandTarget(Type tpyCommand)
        {
            TargetEntry teRequest = null;

            // Only an entry whose handler reports Executable ends this search; an entry reporting
            // only Block does not, unlike in GetCommandState.
            for (int i = 0; i < _lstTargets.Count; i++)
            {
                teRequest = _lstTargets[i].PrepareCommand(tpyCommand, _cbParent);
                if (teRequest != null) return teRequest;
            }

            return null;
        }

        internal CommandState GetCommandState(Type tpyCommand)
        {
            for (int i = 0; i < _lstTargets.Count; i++)
            {
                _Entry ceEntry = _lstTargets[i];
                CommandState csRequest = ceEntry.CommandExecuteState(tpyCommand, _cbParent);

                // The first entry reporting Executable or Block decides the state, so a Block on
                // an inner control hides any outer target that could run the command.
                if ((csRequest & (CommandState.Executable | CommandState.Block)) != 0) return csRequest;
            }

            return CommandState.None;
        }

        public void NotifyTargetStatusChanged()
        {
            // HoldUpdates does not affect this event; it is raised at once on each call.
            TargetStatusChanged?.Invoke(this, EventArgs.Empty);
        }

        public override string ToString()
        {
            // Writes one line per entry: the index, then the control, then the target or the
            // marker label.
            StringBuilder sbHold = new StringBuilder();
            int i = 0;

            sbHold.AppendLine("Targets");

            while (i < _lstTargets.Count)
            {
                _Entry ceSoFar = _lstTargets[i];

                sbHold.Append("\t");
                sbHold.Append(i);
                sbHold.Append(": ");
                sbHold.Append(ceSoFar.Ascociated.ToString());

                if (ceSoFar.Target != null)
                {
                    sbHold.Append(" > ");
                    sbHold.AppendLine(ceSoFar.Target.ToString());
                }
                else
                    sbHold.AppendLine(" > #-Marker-#");

                i++;
            }

            return sbHold.ToString();
        }

        #endregion

        #region Private Methods [5]

        /// <summary>
        /// Either counts the change or raises TargetChanged and clears the count, so the count only
        /// holds changes made while holding.
        /// </summary>
        private void FireChangeEvent()
        {
            if (_bHoldUpdates)
            {
                _intChangeCount++;
                return;
            }

            TargetChanged?.Invoke(this, EventArgs.Empty);

            _intChangeCount = 0;
        }

        private int IndexOf(Control cntrAscociated)
        {
            // Compares controls with object.Equals and returns the first match.
            for (int i = 0; i < _lstTargets.Count; i++)
                if (Equals(_lstTargets[i].Ascociated, cntrAscociated)) return i;

            return -1;
        }

        /// <summary>
        /// Walks back from the end, first past entries that are ancestors of the new control,
        /// then on to the last entry that is a descendant of it. The result is the slot just after
        /// that descendant, or 0 if there is none.
        /// </summary>
        private int FindLocation(Control cntrAscociated)
        {
            // Example: with [Panel, Form], adding a TextBox inside Panel steps past Form and then
            // past Panel, returning 0 and giving [TextBox, Panel, Form]. A Button placed directly
            // on Form steps past Form in the first loop and past Panel in the second, and also
            // lands at 0.
            int i = _lstTargets.Count;

            while ((i > 0) && (IsChildOf(_lstTargets[i - 1].Ascociated, cntrAscociated)))
                i--;

            while ((i > 0) && (!IsChildOf(cntrAscociated, _lstTargets[i - 1].Ascociated)))
                i--;

            return Math.Max(i, 0);
        }

        private bool IsChildOf(Control cntrParent, Control cntrAscociated)
        {
            // Walks up from cntrAscociated, checking each parent in turn. The result is true for
            // any ancestor, not just the direct parent, and false when both arguments are the same
            // control.
            for (Control cntrCheck = cntrAscociated; cntrCheck != null; cntrCheck = cntrCheck.Parent)
                if (ReferenceEquals(cntrCheck.Parent, cntrParent)) return true;

            return false;
        }

        private bool Contains(Control cntrAscociated)
        {
            return IndexOf(cntrAscociated) != -1;
        }

        #endregion

        #region Nested Types [2]

        /// <summary>
        /// One list slot: the control that fixes its position and an optional ITarget. A null
        /// Target marks a marker entry, which never reports a command state or prepares a command.
        /// </summary>
        private struct _Entry
        {
            #region Public Variables [2]

            public readonly Control Ascociated;
            public readonly ITarget Target;

            #endregion

            #region Constructors [2]

            public _Entry(Control cntrAscociated)
            {
                Ascociated = cntrAscociated;
                Target = null;
            }

            public _Entry(Control cntrAscociated, ITarget ieTarget)
            {
                Ascociated = cntrAscociated;
                Target = ieTarget;
            }

            #endregion

            #region Public Methods [3]

            public CommandState CommandExecuteState(Type tpyCommand, CommandBroker cbParent)
            {
                if (Target != null)
                {
                    Type tpyHandler = Target.HandlesCommand(tpyCommand);

                    // A null handler type from HandlesCommand means this target gives no state for
                    // the command. Otherwise the handler's cache entry, obtained through
                    // Cache.Add, reports the state for this target.
                    if (tpyHandler != null) return cbParent.Cache.Add(tpyHandler).GetCommandState(Target);
                }

                return CommandState.None;
            }

            public TargetEntry PrepareCommand(Type tpyCommand, CommandBroker cbParent)
            {
                if (Target != null)
                {
                    Type tpyHandler = Target.HandlesCommand(tpyCommand);

                    if (tpyHandler != null)
                    {
                        CommandCache.CacheEntry ceHandler = cbParent.Cache.Add(tpyHandler);

                        // A handler that is not Executable for this target yields null, so the
                        // search moves on to the next entry.
                        if ((ceHandler.GetCommandState(Target) & CommandState.Executable) != 0)
                            return new TargetEntry(Target, tpyHandler, ceHandler);
                    }
                }

                return null;
            }

            public override bool Equals(object obj)
            {
                return Equals(Ascociated, obj);
            }

            public override int GetHashCode()
            {
                return Ascociated.GetHashCode();
            }

            #endregion
        }

        /// <summary>
        /// Result of FindCommandTarget: the chosen target, the handler type it named and that
        /// handler's cache entry, from which PrepareCommand creates the command.
        /// </summary>
        internal class TargetEntry
        {
            #region Private Variables [3]

            private readonly CommandCache.CacheEntry _caAccessor;
            private readonly Type _typSpecific;
            private readonly ITarget _tgtOwner;

            #endregion

            #region Constructor [1]

            internal TargetEntry(ITarget tgtOwner, Type typSpecific, CommandCache.CacheEntry caAccessor)
            {
                _tgtOwner = tgtOwner;
                _typSpecific = typSpecific;
                _caAccessor = caAccessor;
            }

            #endregion

            #region Public Method [2]

            public ITarget Target => _tgtOwner;

            public Type Specific => _typSpecific;

            public CommandCache.CacheEntry Accessor => _caAccessor;

            #endregion

            internal ICommand PrepareCommand()
            {
                return Accessor.CreateCommand();
            }
        }

        #endregion
    }
}
