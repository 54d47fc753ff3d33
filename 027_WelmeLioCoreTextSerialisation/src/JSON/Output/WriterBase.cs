/*
 * Shared state and comma logic for the JSON writers: subclasses write brackets and names, while
 * this class writes scalars and type tags and decides where commas go. Every object or array
 * opened pushes an _Entry that counts its entries. Closing pops that entry and counts the closed
 * container as an entry of its parent. A flag set after each value or type tag asks the next name
 * or value for a comma, which is written only if the current scope already has an entry. Calls
 * must be balanced, because ExitScope removes the last entry unconditionally.
 */
using WelmeLio.Core.Text.Serialisation.Accessor;
using WelmeLio.Core.Text.Serialisation.JSON.Helper;
using WelmeLio.Core.Text.Serialisation.JSON.Interface;
using System;
using System.Collections.Generic;
using System.IO;

// ------------------------------------------------------------------------
/*
  {} == object
  [] == array

 */
namespace WelmeLio.Core.Text.Serialisation.JSON.Output {
  public abstract class WriterBase<TState> : IJSONWriter<TState>
  {
    #region Fields

    /// <summary>
    /// Null when the one-argument constructor is used; it is passed on to FormatterHelper as it is.
    /// </summary>
    private readonly OutputOptions _optionsWrite;
    private readonly TState        _tState;

    private readonly TextWriter    _textWriter;

    /// <summary>
    /// True after a value, a closed container or a type tag; the next CheckValueSeparator consumes
    /// it.
    /// </summary>
    private bool _bSeparateValue = false;

    #endregion
    #region Constructor

    protected WriterBase(TextWriter textWriter)
    {
      _optionsWrite = null;
      _tState       = default(TState);
      _textWriter   = textWriter;
    }

    // ------------------------------------------------------------------------
    protected WriterBase(TextWriter textWriter, OutputOptions optionsWrite)
    {
      _optionsWrite = optionsWrite;
      _tState       = default(TState);
      _textWriter   = textWriter;
    }

    // ------------------------------------------------------------------------
    protected WriterBase(TextWriter textWriter, OutputOptions optionsWrite, TState tState)
    {
      _optionsWrite = optionsWrite;
      _tState       = tState;
      _textWriter   = textWriter;
    }

    #endregion
    #region Properties

    public OutputOptions WriteOptions {
      get { return _optionsWrite; }
    }

    public TState State {
      get { return _tState; }
    }

    public int Depth {
      get { return _stackItems.Count; }
    }

    protected TextWriter Output
    {
      get { return _textWriter; }
    }

    #endregion
    #region IJSONWriter

    public abstract void EnterObject();
    public abstract void EnterObject(Type typeEnter, bool bAddType);
    public abstract void ExitObject();

    public abstract void EnterCollection();
    public abstract void ExitCollection();

    public abstract void WriteName(string strName);

    // ------------------------------------------------------------------------
    public virtual void WriteText(string strValue, bool bSurround)
    {
      CheckValueSeparator();

      if (bSurround)
        FormatterHelper.WriteString(Output, strValue, _optionsWrite);
      else
        Output.Write(strValue);

      // The flag is set and the entry counted in the current scope, so the next sibling gets a
      // comma.
      FlagValueSeparator();
      IncEntry();
    }

    // ------------------------------------------------------------------------
    public virtual void WriteValue(TypeMeta typeMeta, object objValue)
    {
      CheckValueSeparator();

      FormatterHelper.Write(Output, typeMeta, objValue, _optionsWrite);

      FlagValueSeparator();
      IncEntry();
    }

    // ------------------------------------------------------------------------
    protected void WriteType(Type typeEnter)
    {
      _textWriter.Write("\"$type\":");
      _textWriter.Write("\"");
      _textWriter.Write(typeEnter.AssemblyQualifiedName);
      _textWriter.Write("\"");

      // Counts the $type member as the object's first entry, so the first real name after it is
      // preceded by a comma.
      _bSeparateValue = true;

      IncEntry();
    }

    #endregion
    #region Helpers

    protected bool IsFirstEntry()
    {
      int         intIndex = _stackItems.Count - 1;
      // Top level, with no scope open, counts as a first entry, so no comma is written there.
      return (intIndex < 0) ? true : (_stackItems[intIndex].EntryCount == 0);
    }

    // ------------------------------------------------------------------------
    protected void IncEntry()
    {
      int intIndex = _stackItems.Count - 1;
      if (intIndex >= 0)
        _stackItems[intIndex].EntryCount++;
    }

    #endregion
    #region Levels

    protected enum LevelScope {
      None,
      Object,
      Array
    }

    // ------------------------------------------------------------------------
    private class _Entry
    {
      public LevelScope Scope { get; private set; }
      /// <summary>
      /// Number of members or elements written so far at this level.
      /// </summary>
      public int        EntryCount { get; set; }

      public _Entry(LevelScope levelScope)
      {
        Scope      = levelScope;
        EntryCount = 0;
      }
    }

    // ------------------------------------------------------------------------
    private readonly List<_Entry> _stackItems = new List<_Entry>();

    // ------------------------------------------------------------------------
    protected void EnterScope(LevelScope levelScope)
    {
      _stackItems.Add(new _Entry(levelScope));
    }

    // ------------------------------------------------------------------------
    protected void ExitScope()
    {
      // Throws if no scope is open; each ExitScope needs an earlier EnterScope.
      _stackItems.RemoveAt(_stackItems.Count - 1);
    }

    // ------------------------------------------------------------------------
    protected LevelScope CurrentScope()
    {
      int intIndex = _stackItems.Count - 1;
      return (intIndex < 0) ? LevelScope.None : _stackItems[intIndex].Scope;
    }

    #endregion
    #region Separator

    protected void FlagValueSeparator()
    {
      _bSeparateValue = true;
    }

    // ------------------------------------------------------------------------
    protected void CheckValueSeparator()
    {
      // Example {"a":1,"b":2}: after 1 the flag is set. WriteName("b") consumes it and writes a
      // comma because the object has one entry, and the value 2 then finds the flag clear.
      if (_bSeparateValue)
      {
        _bSeparateValue = false;

        if (!IsFirstEntry())
           _textWriter.Write(",");
      }
    }

    // ------------------------------------------------------------------------
    protected void CheckArraySeparator()
    {
      // Objects and arrays opened as array elements need their own check, because WriteName never
      // precedes them. Example [[1],[2]]: before the second '[' the outer array has one entry, so
      // a comma is written. The flag still set from ExitCollection is then ignored by the value 2,
      // because the new array has no entries yet.
      if (CurrentScope() == LevelScope.Array)
      {
        if (!IsFirstEntry())
          _textWriter.Write(",");
      }
    }

    #endregion
  }
}
