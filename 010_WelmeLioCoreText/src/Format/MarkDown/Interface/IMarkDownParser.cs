/*
 * Parses markdown from a string or a TextReader and reports elements to one processor or to a
 * sequence of processors. Each pairing of source and processor comes with and without a Func<bool>
 * argument, giving eight overloads. SourcePosition and ElementCount are read-only integers that
 * callbacks can query.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace WelmeLio.Core.Text.Format.MarkDown.Interface;

public interface IMarkDownParser
{
    int SourcePosition
    {
        get;
    }

    int ElementCount
    {
        get;
    }

    void ProcessSource(string strSource, IMarkDownProcessor processor);
    void ProcessSource(string strSource, IMarkDownProcessor processor, Func<bool> funcRunning);
    void ProcessSource(TextReader textReader, IMarkDownProcessor processor);
    void ProcessSource(TextReader textReader, IMarkDownProcessor processor, Func<bool> funcRunning);
    /// <summary>
    /// These four overloads take a sequence of processors instead of a single one.
    /// </summary>
    void ProcessSource(string strSource, IEnumerable<IMarkDownProcessor> processors);
    void ProcessSource(string strSource, IEnumerable<IMarkDownProcessor> processors, Func<bool> funcRunning);
    void ProcessSource(TextReader textReader, IEnumerable<IMarkDownProcessor> processors);
    void ProcessSource(TextReader textReader, IEnumerable<IMarkDownProcessor> processors, Func<bool> funcRunning);
}
