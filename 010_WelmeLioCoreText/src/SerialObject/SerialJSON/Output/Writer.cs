using System;
using System.IO;
using WelmeLio.Core.Text.SerialObject.Accessor;
using WelmeLio.Core.Text.SerialObject.SerialJSON.Helper;
using WelmeLio.Core.Text.SerialObject.Shared.Output;

namespace WelmeLio.Core.Text.SerialObject.SerialJSON.Output
{
    /// <summary>
    /// Compacted JSON to generate
    /// </summary>
    /// <typeparam name="TState"></typeparam>
    public class Writer<TState> : WriterBase<TState>
    {
        public Writer(TextWriter textWriter)
            : base(textWriter)
        {
        }
        public Writer(TextWriter textWriter, OutputOptions optionsWrite)
            : base(textWriter, optionsWrite)
        {
        }
        public Writer(TextWriter textWriter, OutputOptions optionsWrite, TState tState)
            : base(textWriter, optionsWrite, tState)
        {
        }

        /// <summary>
        /// START an object { }
        /// </summary>
        public override void EnterObject()
        {
            // Both overloads use the array separator.
            CheckArraySeparator();
            this.Output.Write("{");
            EnterScope(LevelScope.Object);
        }
        public override void EnterObject(Type typeEnter, bool bAddType)
        {
            CheckArraySeparator();
            this.Output.Write("{");
            EnterScope(LevelScope.Object);
            if (bAddType)
                WriteType(typeEnter);
        }

        /// <summary>
        /// END an object
        /// </summary>
        public override void ExitObject()
        {
            // ExitObject sets the value separator here, like ExitCollection, so a member
            // written after an object is preceded by a separator.
            this.Output.Write("}");

            ExitScope();
            FlagValueSeparator();
            // The entry count of the enclosing scope goes up after the scope is popped, so the
            // closed object counts as one entry of its parent.
            IncEntry();
        }

        /// <summary>
        /// START an object [ ]\
        /// </summary>
        public override void EnterCollection()
        {
            CheckArraySeparator();
            this.Output.Write("[");
            EnterScope(LevelScope.Array);
        }

        /// <summary>
        /// END an object
        /// </summary>
        public override void ExitCollection()
        {
            this.Output.Write("]");

            ExitScope();
            FlagValueSeparator();
            IncEntry();
        }

        /// <summary>
        /// Write out a name
        /// </summary>
        /// <param name="strName"></param>
        public override void WriteName(string strName)
        {
            CheckValueSeparator();
            this.Output.Write("\"");
            // The name is written as given, with no escaping of quotes or backslashes.
            this.Output.Write(strName);
            this.Output.Write("\":");
        }
    }
}
