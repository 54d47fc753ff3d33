using System.Collections.Generic;

namespace WelmeLio.Core.TextTable.Storage.Shared.Interface
{
    /// <summary>
    /// Row list of a text store exposing a count, index access, lookup by ID and enumeration.
    /// </summary>
    public interface ITextRowCollection : IEnumerable<ITextRow>
    {
        int Count { get; }

        ITextRow this[int index] { get; }

        ITextRow FindID(ulong rowID);
    }
}
