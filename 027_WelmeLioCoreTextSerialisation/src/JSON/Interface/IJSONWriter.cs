/*
 * Write-side contract for JSON output. Objects and collections are opened and closed by matching
 * Enter and Exit calls, WriteText takes a flag for surrounding the text, and WriteValue writes a
 * value using its TypeMeta. The generic form adds a covariant State.
 */
using System;
using WelmeLio.Core.Text.Serialisation.Accessor;
using WelmeLio.Core.Text.Serialisation.Collections.Interfaces;
using WelmeLio.Core.Text.Serialisation.JSON.Output;

namespace WelmeLio.Core.Text.Serialisation.JSON.Interface
{
    public interface IJSONWriter
    {
        OutputOptions WriteOptions { get; }
        Int32 Depth { get; }
        void EnterObject();
        void EnterObject(Type typeEnter, bool bAddType);
        void ExitObject();
        void EnterCollection();
        void ExitCollection();
        void WriteName(String strName);
        void WriteText(String strValue, bool bSurround);
        void WriteValue(TypeMeta typeMeta, Object objValue);
    }

    public interface IJSONWriter<out TState> : IJSONWriter
    {
        TState State { get;}
    }
}
