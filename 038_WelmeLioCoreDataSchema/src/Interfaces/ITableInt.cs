/*
 * Internal hook for attaching a table to the collection holding it.
 */
namespace WelmeLio.Core.Data.Schema.Interfaces
{
    internal interface ITableInt
    {
        void SetParent(ITableCollection tableCollection);
    }
}
