namespace DataApp.Shared.Engine.ExchangeEdit.Interface
{
    /// <summary>
    /// Joins a storage location with the configuration it is read and written with.
    /// </summary>
    public interface IAdapter
    {
        IConfiguration Configuration { get; }

        ISource CreateSource();

        ITarget CreateTarget();
    }
}
