/*
 * Minimal table shape: a name plus its fields, as TableExtensions reads it.
 */
namespace WelmeLio.Core.Data.Schema.Interfaces
{
    public interface ITable
    {
        string Name { get; }
        IFieldCollection Fields { get; }
    }
}
