using System;
using System.IO;
using WelmeLio.Core.Text.SerialObject.Accessor;
using WelmeLio.Core.Text.SerialObject.SerialJSON.Helper;
using WelmeLio.Core.Text.SerialObject.Shared.Output;

namespace WelmeLio.Core.Text.SerialObject.SerialJSON.Output
{
    /// <summary>
    /// indented JSON to generate
    /// </summary>
    public class WriterFormated<TState> : WriterBase<TState>
    {
        private bool _bNewLinePending;
        private string _strTab = "   ";

        public WriterFormated(TextWriter textWriter) : base(textWriter) { }
        public WriterFormated(TextWriter textWriter, OutputOptions optionsWrite) : base(textWriter, optionsWrite) { }
        public WriterFormated(TextWriter textWriter, OutputOptions optionsWrite, TState tState) : base(textWriter, optionsWrite, tState) { }

        public string Tab
        {
            get { return _strTab; }
            set { _strTab = value; }
        }

        /// <summary>
        /// START an object { }
        /// </summary>
        public override void EnterObject()
        {
            CheckArraySeparator();
            WriteIndent(false, 0);
            Output.Write("{");

            EnterScope(LevelScope.Object);
            MarkNewLine();
        }
        public override void EnterObject(Type typeEnter, bool bAddType)
        {
            CheckArraySeparator();
            WriteIndent(false, 0);
            Output.Write("{");

            EnterScope(LevelScope.Object);
            if (bAddType)
            {
                WriteIndent(true, 0);
                WriteType(typeEnter);
            }
            MarkNewLine();
        }

        /// <summary>
        /// END an object
        /// </summary>
        public override void ExitObject()
        {
            // The offset of -1 puts the closing brace at the level of its opening brace, because
            // the scope is still open here.
            WriteIndent(false, -1);
            this.Output.Write("}");

            ExitScope();
            // This writer raises the parent's entry count for objects and for collections.
            IncEntry();
            FlagValueSeparator();
            MarkNewLine();
        }

        /// <summary>
        /// START an object [ ]\
        /// </summary>
        public override void EnterCollection()
        {
            // As in EnterObject, CheckArraySeparator writes the comma for arrays nested directly
            // in arrays.
            CheckArraySeparator();
            WriteIndent(false, 0);
            Output.Write("[");

            EnterScope(LevelScope.Array);
            MarkNewLine();
        }

        /// <summary>
        /// END an object
        /// </summary>
        public override void ExitCollection()
        {
            WriteIndent(false, -1);
            this.Output.Write("]");

            ExitScope();
            IncEntry();
            FlagValueSeparator();
            MarkNewLine();
        }

        /// <summary>
        /// Write out a name
        /// </summary>
        /// <param name="strName"></param>
        public override void WriteName(string strName)
        {
            CheckValueSeparator();
            WriteIndent(false, 0);
            this.Output.Write("\"");
            this.Output.Write(strName);
            this.Output.Write("\" : ");
            // The pending newline from the name is what places the value on the next line,
            // indented by WriteIndent.
            MarkNewLine();
        }

        public override void WriteText(string strValue, bool bSurround)
        {
            base.WriteText(strValue, bSurround);
            MarkNewLine();
        }
        public override void WriteValue(TypeMeta typeMeta, object objValue)
        {
            base.WriteValue(typeMeta, objValue);
            MarkNewLine();
        }

        /// <summary>
        /// Mark a new line for the next indent
        /// </summary>
        private void MarkNewLine()
        {
            _bNewLinePending = true;
        }

        /// <summary>
        /// A newline is written only if one is pending or forced, so several marks in a row give
        /// one line break.
        /// </summary>
        private void WriteIndent(bool bForceNewLine, int intIndetOffset)
        {
            if (bForceNewLine || _bNewLinePending)
            {
                _bNewLinePending = false;
                this.Output.WriteLine();
            }

            // Without an OutputOptions the base indent is 0.
            // With Indent 0 at depth 2 two tabs are written; negative totals write nothing.
            int intDepth = (WriteOptions != null ? WriteOptions.Indent : 0) + Depth + intIndetOffset;
            if (intDepth > 0)
                FormatterHelper.WriteMultiple(this.Output, _strTab, intDepth);
        }

    }
}
