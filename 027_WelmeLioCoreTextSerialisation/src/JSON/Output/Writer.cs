using WelmeLio.Core.Text.Serialisation.JSON.Helper;
using System;
using System.IO;

namespace WelmeLio.Core.Text.Serialisation.JSON.Output {
  /// <summary>
  /// Compact writer that emits JSON with no whitespace between tokens.
  /// </summary>
  public class Writer<TState> : WriterBase<TState>
  {
    #region Constructor

    public Writer(TextWriter textWriter) : base(textWriter)
    {
    }

    public Writer(TextWriter textWriter, OutputOptions optionsWrite) : base(textWriter, optionsWrite)
    {
    }

    public Writer(TextWriter textWriter, OutputOptions optionsWrite, TState tState) : base(textWriter, optionsWrite, tState)
    {
    }

    #endregion
    #region IJSONWriter

    public override void EnterObject()
    {
      // Both overloads use the array separator.
      CheckArraySeparator();

      Output.Write("{");

      EnterScope(LevelScope.Object);
    }

    // ------------------------------------------------------------------------
    public override void EnterObject(Type typeEnter, bool bAddType)
    {
      // A comma is written only inside an array that already has an entry.
      CheckArraySeparator();

      Output.Write("{");

      EnterScope(LevelScope.Object);

      // The type entry counts as the first member, so the next name gets a leading comma.
      if (bAddType)
        WriteType(typeEnter);
    }

    // ------------------------------------------------------------------------
    public override void ExitObject()
    {
      Output.Write("}");

      // The scope is popped before IncEntry so that the closed object counts as an entry of its
      // parent, not of itself; the value separator is set as after any value.
      ExitScope();
      FlagValueSeparator();
      IncEntry();
    }

    // ------------------------------------------------------------------------
    public override void EnterCollection()
    {
      CheckArraySeparator();
      Output.Write("[");

      EnterScope(LevelScope.Array);
    }

    // ------------------------------------------------------------------------
    public override void ExitCollection()
    {
      Output.Write("]");

      ExitScope();

      // Like ExitObject, this sets the value separator, so a following name or value is preceded
      // by a comma.
      FlagValueSeparator();
      IncEntry();
    }

    // ------------------------------------------------------------------------
    public override void WriteName(string strName)
    {
      CheckValueSeparator();

      Output.Write("\"");
      Output.Write(strName);
      Output.Write("\":");
    }

    #endregion
  }
}
