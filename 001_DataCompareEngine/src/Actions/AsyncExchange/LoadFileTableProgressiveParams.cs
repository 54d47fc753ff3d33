using DataApp.Shared.Engine.ExchangeEdit.Interface;
using DataApp.Shared.Engine.InputStream;
using WelmeLio.Core.Architecture.AsyncWorker;
using WelmeLio.Core.Architecture.Interface;
using WelmeLio.Core.TextTable.Storage.TextStoreEditable;
using System;

namespace DataCompare.Engine.Actions.AsyncExchange
{
    /// <summary>
    /// Settings for a staged load that puts cells into Target instead of building a table.
    /// </summary>
    public class LoadFileTableProgressiveParams
    {
        public IAdapter Source { get; set; } = null!;
        public CellPacketQueue Target { get; set; } = null!;
        /// <summary>
        /// for use when the row count of the tabl is updated - to allow a dafault estimate of the required scroll bar location
        /// </summary>
        public Action<ITracker> CallbackRowUpdate { get; set; } = null!;

    }

    /// <summary>
    /// CellCount is unsigned 64-bit so a large table cannot overflow it.
    /// </summary>
    public class LoadFileTableProgressiveResult
    {
        public IConfiguration Configuration { get; set; } = null!;
        public TimeSpan LoadTime { get; set; }
        public ulong CellCount { get; set; }
    }
}
