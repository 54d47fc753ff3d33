/*
 * Counted, indexed and enumerable set of fields, with lookup by name.
 */
using System.Collections;

namespace WelmeLio.Core.Data.Schema.Interfaces
{
    public interface IFieldCollection:IEnumerable
    {
        int Count { get; }
        IField this[int intIndex] { get; }
        IField Find(string strName);
    }
}
