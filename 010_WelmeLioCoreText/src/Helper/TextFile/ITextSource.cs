/*
 * Exposes a disposable, indexed sequence of strings with a count and a Changed event carrying
 * TextSourceChange details.
 */
using System;

namespace WelmeLio.Core.Text.TextFile;

public delegate void TextSourceEvent(object sender, TextSourceChange tscInfo);

public interface ITextSource : IDisposable
{
    event TextSourceEvent Changed;

    int Count
    {
        get;
    }

    string this[int nIndex]
    {
        get;
    }
}
