/*
 * Declares an interface with no members, so any class can implement it.
 */
namespace DataApp.Shared.Engine.Configuration.Store
{
    public interface IDefaultValues
    {
    }
}
