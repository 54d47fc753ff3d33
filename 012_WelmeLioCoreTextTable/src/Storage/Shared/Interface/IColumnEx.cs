using WelmeLio.Core.Collections.Interfaces;

namespace WelmeLio.Core.TextTable.Storage.Shared.Interface
{
    /// <summary>
    /// A column as every store sees it: its ID keys the cells, its name and position describe it.
    /// </summary>
    public interface IColumnEx : IDatum, IIdenifiable<uint>
    {
        string Name { get; set; }

        int Ordinal { get; }
    }
}
