/*
 * Extends ISplitter with SplitToken, which yields SplitItem values, and a read-only LastToken
 * string.
 */
using WelmeLio.Core.Text.Parsing.Splitter.Model;
using System.Collections.Generic;

namespace WelmeLio.Core.Text.Parsing.Splitter.Interface;

public interface ISplitterToken : ISplitter
{
    string LastToken
    {
        get;
    }

    IEnumerable<SplitItem> SplitToken(string strSource);
}
