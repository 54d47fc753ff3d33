using System;
using DataApp.Shared.Engine.Exchange.Source.Model;
using WelmeLio.Core.Text.Serialisation.Collections.ValueBag;
using WelmeLio.Core.TextTable.Storage.Shared.Storage;

namespace DataApp.Shared.Engine.Exchange.Source.Interface
{
    /// <summary>
    /// An open source, read a row at a time after its schema.
    /// </summary>
    public interface ISource : IDisposable
    {
        /// <summary>
        /// Values handed along with the rows (to the target).
        /// </summary>
        NameValueBagObject ValueBag { get; }

        DataColumnCollection<DataColumn> OpenSchema();

        /// <summary>
        /// Puts the next row in data; false at the end.
        /// </summary>
        bool FetchRow(SourceData data);
    }
}
