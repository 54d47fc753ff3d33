namespace DataApp.Shared.Engine.ExchangeEdit.Interface
{
    /// <summary>
    /// The settings a document was read with, and is written back with.
    /// </summary>
    public interface IConfiguration
    {
        /// <summary>
        /// The source can be read but not written back.
        /// </summary>
        bool ReadOnly { get; }

        bool HasHeader { get; set; }
    }
}
