/*
 * Event data naming the kind of change (Added, Changed or Removed) and the Field it happened to;
 * both are fixed by the internal constructor and are read-only afterwards.
 */
using System;
using WelmeLio.Core.Data.Schema.Structure;

namespace WelmeLio.Core.Data.Schema.Events
{
    public class FieldChangeArgs : EventArgs
    {
        public enum Action
        {
            Added,
            Changed,
            Removed
        }

        private readonly Action _actChange;
        private readonly Field _fldChanged;

        internal FieldChangeArgs(Action actChange, Field fldChanged)
        {
            _actChange = actChange;
            _fldChanged = fldChanged;
        }

        public Action Change => _actChange;

        public Field Field=> _fldChanged;
    }
}
