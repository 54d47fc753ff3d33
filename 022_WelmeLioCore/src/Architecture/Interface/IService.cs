namespace WelmeLio.Core.Architecture.Interface
{
    /// <summary>
    /// Marks an interface or class that can be registered with and located through the service locator.
    /// </summary>
    public interface IService
    {
    }
}
