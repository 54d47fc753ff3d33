using WelmeLio.Core.Collections.Interfaces;

namespace WelmeLio.Core.TextTable.Storage.Shared.Interface
{
    /// <summary>
    /// A row as every store sees it: its ID keys the cells.
    /// </summary>
    public interface IRowEx : IIdenifiable<ulong>
    {
    }
}
