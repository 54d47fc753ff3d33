namespace DataCompare.Engine.Actions.Interface
{
    /// <summary>
    /// An async command whose worker part runs first and whose Execute then records the result
    /// on the calling thread.
    /// </summary>
    public interface ICommandActionAsyncInline : ICommandActionAsync
    {
    }
}
