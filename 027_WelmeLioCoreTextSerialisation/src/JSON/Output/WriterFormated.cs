/*
 * Pretty-printing JSON writer that emits the same tokens as the compact writer but starts each
 * bracket and name on its own indented line. Every token sets a pending-newline flag, and the next
 * WriteIndent call turns it into a line break before writing Tab once per level. Scalars are
 * written without WriteIndent, so they continue the current line, after a name's " : " or after an
 * opening bracket.
 */
using WelmeLio.Core.Text.Serialisation.Accessor;
using WelmeLio.Core.Text.Serialisation.JSON.Helper;
using System;
using System.IO;

namespace WelmeLio.Core.Text.Serialisation.JSON.Output {
  public class WriterFormated<TState> : WriterBase<TState>
  {
    #region Fields

    private bool     _bNewLinePending = false;
    /// <summary>
    /// Indent unit, written once per level; three spaces by default.
    /// </summary>
    private string   _strTab          = "   ";

    #endregion
    #region Constructor

    public WriterFormated(TextWriter textWriter) : base(textWriter)
    {
    }

    // ------------------------------------------------------------------------
    public WriterFormated(TextWriter textWriter, OutputOptions optionsWrite) : base(textWriter, optionsWrite)
    {
    }

    // ------------------------------------------------------------------------
    public WriterFormated(TextWriter textWriter, OutputOptions optionsWrite, TState tState) : base(textWriter, optionsWrite, tState)
    {
    }

    #endregion
    #region Properties

    /// <summary>
    /// With each level, how should the text be indented?
    /// </summary>
    public string Tab {
      get { return _strTab; }
      set { _strTab = value; }
    }

    #endregion
    #region Writer

    public override void EnterObject()
    {
      CheckArraySeparator();

      // Indented at the parent's depth, because the new scope is not yet pushed.
      WriteIndent(false, 0);
      Output.Write("{");

      EnterScope(LevelScope.Object);
      MarkNewLine();
    }

    // ------------------------------------------------------------------------
    public override void EnterObject(Type typeEnter, bool bAddType)
    {
      CheckArraySeparator();

      WriteIndent(false, 0);
      Output.Write("{");

      EnterScope(LevelScope.Object);

      if (bAddType)
      {
        // A forced newline is needed because the pending flag was already consumed before the '{';
        // without it the $type tag would share the brace's line.
        WriteIndent(true, 0);
        WriteType(typeEnter);
      }

      MarkNewLine();
    }

    // ------------------------------------------------------------------------
    public override void ExitObject()
    {
      // Offset -1 because the closing scope is still on the stack; a top-level object with Indent
      // 0 closes at level 0+1-1 = 0, flush with its '{'.
      WriteIndent(false, -1);
      Output.Write("}");

      ExitScope();
      FlagValueSeparator();
      IncEntry();
      MarkNewLine();
    }

    // ------------------------------------------------------------------------
    public override void EnterCollection()
    {
      CheckArraySeparator();

      WriteIndent(false, 0);
      Output.Write("[");

      EnterScope(LevelScope.Array);
      MarkNewLine();
    }

    // ------------------------------------------------------------------------
    public override void ExitCollection()
    {
      WriteIndent(false, -1);
      Output.Write("]");

      ExitScope();

      FlagValueSeparator();
      IncEntry();
      MarkNewLine();
    }

    // ------------------------------------------------------------------------
    public override void WriteName(string strName)
    {
      // The comma is written before the line break, so it ends the previous line.
      CheckValueSeparator();
      
      WriteIndent(false, 0);
      Output.Write("\"");
      Output.Write(strName);
      Output.Write("\" : ");

      MarkNewLine();
    }

    // ------------------------------------------------------------------------
    public override void WriteText(string strValue, bool bSurround)
    {
      base.WriteText(strValue, bSurround);
      MarkNewLine();
    }

    // ------------------------------------------------------------------------
    public override void WriteValue(TypeMeta   typeMeta,
                                    object     objValue)
    {
      base.WriteValue(typeMeta, objValue);
      MarkNewLine();
    }

    #endregion
    #region Helpers

    private void MarkNewLine()
    {
      _bNewLinePending = true;
    }

    // ------------------------------------------------------------------------
    private void WriteIndent(bool bForceNewLine,
                             int  intIndetOffset)
    {
      // Pending line breaks are written only here, so a comma and the scalar before it stay on one
      // line until the next indented token.
      if (bForceNewLine || _bNewLinePending)
      {
        _bNewLinePending = false;
        Output.WriteLine();
      }

      // Without WriteOptions the base indent is 0; for example, Indent 1 at Depth 2 writes the Tab
      // string three times.
      int intIndetLevel = (WriteOptions != null ? WriteOptions.Indent : 0) + Depth + intIndetOffset;
      // A level of zero or below writes nothing.
      if (intIndetLevel > 0)
         FormatterHelper.WriteMultiple(Output, _strTab, intIndetLevel);
    }

    #endregion
  }
}
