/*
 * Internal hook through which a container receives a name to check.
 */
namespace WelmeLio.Core.Data.Schema.Interfaces
{
    internal interface ITableContainerInt
    {
        void CheckName(string value);
    }
}
