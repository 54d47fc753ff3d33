/*
 * Splits one source string into a sequence of string pieces.
 */
using System.Collections.Generic;

namespace WelmeLio.Core.Text.Parsing.Splitter.Interface;
public interface ISplitter
{
    IEnumerable<string> Split(string strSource);
}
