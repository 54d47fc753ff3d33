/*
 * Holds the state the JSON text writers share: the output TextWriter, the options, a caller state
 * value, and a stack of open scopes with their entry counts. Derived writers push a scope on
 * enter, pop it on exit, then count the closed container in the parent. Names and values write
 * their comma through a pending flag plus the entry count. Containers opened inside an array get
 * their comma from the scope check instead.
 */
using System;
using System.Collections.Generic;
using System.IO;
using WelmeLio.Core.Text.SerialObject.Accessor;
using WelmeLio.Core.Text.SerialObject.SerialJSON.Helper;
using WelmeLio.Core.Text.SerialObject.SerialJSON.Interface;
using WelmeLio.Core.Text.SerialObject.Shared.Output;

namespace WelmeLio.Core.Text.SerialObject.SerialJSON.Output
{
    /// <summary>
    /// Abstract base for Binary and Text JSON writers
    /// </summary>
    public abstract class WriterBase<TState> : IJSONWriter<TState>
    {
        #region Class _Entry

        /// <summary>
        /// One open level: whether it is an object or an array, and how many items it holds so far.
        /// That count decides whether a comma is needed.
        /// </summary>
        private class _Entry
        {
            public _Entry(LevelScope levelScope)
            {
                Scope = levelScope;
                EntryCount = 0;
            }

            public LevelScope Scope { get; private set; }
            public int EntryCount { get; set; }
        }

        #endregion
        protected enum LevelScope
        {
            None,
            Object,
            Array,
        }

        private readonly OutputOptions _optionsWrite;
        private readonly TState _tState;
        private readonly TextWriter _textWriter;
        /// <summary>
        /// Used as a stack: the last element is the innermost open scope, and Depth is its count.
        /// </summary>
        private readonly List<_Entry> _stackItems = new List<_Entry>();
        /// <summary>
        /// Set after an item is written and cleared by CheckValueSeparator before the next one.
        /// </summary>
        private bool _bSeparateValue;

        protected WriterBase(TextWriter textWriter)
        {
            _optionsWrite = null;
            _tState = default(TState);
            _textWriter = textWriter;
        }
        protected WriterBase(TextWriter textWriter, OutputOptions optionsWrite)
        {
            _optionsWrite = optionsWrite;
            _tState = default(TState);
            _textWriter = textWriter;
        }
        protected WriterBase(TextWriter textWriter, OutputOptions optionsWrite, TState tState)
        {
            _optionsWrite = optionsWrite;
            _tState = tState;
            _textWriter = textWriter;
        }
        /// <summary>
        /// Null when the writer was built with the TextWriter-only constructor, so readers must
        /// check before use.
        /// </summary>
        public OutputOptions WriteOptions { get { return _optionsWrite; } }

        /// <summary>
        /// A context object included with the caller of the <see cref="ICustomFormatter"/>.
        /// Note, when there are overlapping formatters for properties with different [State]s
        /// the first encounters wins
        /// </summary>
        public TState State { get { return _tState; } }

        /// <summary>
        /// The depth of the JSON state objects
        /// </summary>
        public int Depth { get { return _stackItems.Count; } }

        protected TextWriter Output { get { return _textWriter; } }

        public abstract void EnterObject();
        public abstract void EnterObject(Type typeEnter, bool bAddType);
        public abstract void ExitObject();

        public abstract void EnterCollection();
        public abstract void ExitCollection();

        public abstract void WriteName(string strName);

        public virtual void WriteText(string strValue, bool bSurround)
        {
            CheckValueSeparator();

            if (bSurround)
                FormatterHelper.WriteString(this.Output, strValue, _optionsWrite);
            else
                this.Output.Write(strValue);
            FlagValueSeparator();
            IncEntry();
        }
        public virtual void WriteValue(TypeMeta typeMeta, object objValue)
        {
            CheckValueSeparator();

            FormatterHelper.Write(this.Output, typeMeta, objValue, _optionsWrite);
            FlagValueSeparator();
            IncEntry();
        }

        /// <summary>
        /// Writes the "$type" member right after an opening brace, then sets the flag and counts
        /// the member so the next member gets a comma.
        /// </summary>
        protected void WriteType(Type typeEnter)
        {
            _textWriter.Write("\"$type\":");
            _textWriter.Write("\"");
            _textWriter.Write(typeEnter.AssemblyQualifiedName);
            _textWriter.Write("\"");
            _bSeparateValue = true;
            IncEntry();
        }

        /// <summary>
        /// Outside any scope it reports true, so top-level output never gets a leading comma.
        /// </summary>
        protected bool IsFirstEntry()
        {
            int intIndex = _stackItems.Count - 1;
            if (intIndex >= 0)
            {
                return _stackItems[intIndex].EntryCount == 0;
            }
            return true;
        }
        protected void IncEntry()
        {
            int intIndex = _stackItems.Count - 1;
            if (intIndex >= 0)
                _stackItems[intIndex].EntryCount++;
        }
        protected void EnterScope(LevelScope levelScope)
        {
            _stackItems.Add(new _Entry(levelScope));
        }
        /// <summary>
        /// RemoveAt(-1) throws ArgumentOutOfRangeException on an empty stack, so each ExitScope
        /// must match an EnterScope.
        /// </summary>
        protected void ExitScope()
        {
            _stackItems.RemoveAt(_stackItems.Count - 1);
        }
        protected LevelScope CurrentScope()
        {
            int intIndex = _stackItems.Count - 1;
            if (intIndex >= 0)
            {
                return _stackItems[intIndex].Scope;
            }
            return LevelScope.None;
        }

        protected void FlagValueSeparator()
        {
            _bSeparateValue = true;
        }
        /// <summary>
        /// Example: in an object after "a":1 the flag is set and the count is 1, so WriteName("b")
        /// writes a comma first. The first member of a new object sees a count of 0 and writes
        /// none, but the flag is still cleared.
        /// </summary>
        protected void CheckValueSeparator()
        {
            if (_bSeparateValue)
            {
                _bSeparateValue = false;
                if (!IsFirstEntry())
                {
                    _textWriter.Write(",");
                }
            }
        }
        /// <summary>
        /// Ignores the flag and looks only at scope and count. Inside an array that already holds
        /// one element, opening a nested object or array writes a comma. In an object scope it
        /// writes nothing, because the member name already wrote its comma.
        /// </summary>
        protected void CheckArraySeparator()
        {
            LevelScope levelScope = CurrentScope();
            if (levelScope == LevelScope.Array && !IsFirstEntry())
            {
                _textWriter.Write(",");
            }
        }
    }
}
