using System;
using WelmeLio.Core.Text.SerialObject.Accessor;
using WelmeLio.Core.Text.SerialObject.Shared.Output;

namespace WelmeLio.Core.Text.SerialObject.SerialJSON.Interface;

/// <summary>
/// Operations that can be used to write JSON easily
/// but output is pretty raw
/// </summary>
public interface IJSONWriter
{
    /// <summary>
    /// Options that control the JSON output.
    /// </summary>
    OutputOptions WriteOptions
    {
        get;
    }

    int Depth
    {
        get;
    }

    void EnterObject();
    /// <summary>
    /// bAddType asks for the type of typeEnter to be written with the object.
    /// </summary>
    void EnterObject(Type typeEnter, bool bAddType);
    void ExitObject();
    void EnterCollection();
    void ExitCollection();
    void WriteName(string strName);
    /// <summary>
    /// bSurround decides whether the text goes inside quotes.
    /// </summary>
    void WriteText(string strValue, bool bSurround);
    void WriteValue(TypeMeta typeMeta, object objValue);
}
