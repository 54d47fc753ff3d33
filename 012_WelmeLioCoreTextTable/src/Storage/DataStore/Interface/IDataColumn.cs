using WelmeLio.Core.Collections.Interfaces;
using System;

namespace WelmeLio.Core.TextTable.Storage.Shared.Interface
{
    /// <summary>
    /// Defines a column (field) in the DataTable structure..
    /// </summary>
    public interface IDataColumn : IColumnEx, IDatum, IIdenifiable<UInt32>, IComparable, ICloneable
    {
        /// <summary>
        /// The name of the Data column in the data store.
        /// </summary>
        String Name { get; set; }

        /// <summary>
        /// The sequential position in the table. First column is 1.
        /// </summary>
        Int32 Ordinal { get; }
    }
}
