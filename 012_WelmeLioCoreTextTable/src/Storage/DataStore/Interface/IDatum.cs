namespace WelmeLio.Core.TextTable.Storage.Shared.Interface
{
    using Constants;
    using System;

    /// <summary>
    /// Defines a single piece of data.
    /// </summary>
    public interface IDatum
    {
        /// <summary>
        /// The data type supported by the data store.
        /// </summary>
        StorageType DataType { get; set; }

        /// <summary>
        /// Number of bytes the value occupies.
        /// </summary>
        Int32? DataSize { get; set; }

        /// <summary>
        /// Number of decimal places for float types.
        /// </summary>
        Int32? DataScale { get; set; }

        /// <summary>
        /// Flags the column if it can be empty.
        /// </summary>
        Boolean AllowEmpty { get; set; }

        /// <summary>
        /// Flags the column as a primary key or part of one.
        /// </summary>
        Boolean Key { get; set; }

        /// <summary>
        /// The C# type of the value.
        /// </summary>
        Type SystemType { get; }
    }
}
