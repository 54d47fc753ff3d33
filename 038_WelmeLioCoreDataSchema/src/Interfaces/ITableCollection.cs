/*
 * Counted, position-indexed and enumerable list of tables.
 */
using System.Collections;

namespace WelmeLio.Core.Data.Schema.Interfaces
{
    public interface ITableCollection : IEnumerable
    {
        int Count { get; }
        ITable this[int intIndex] { get; }
    }
}
