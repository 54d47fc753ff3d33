namespace WelmeLio.Core.Architecture.Interface
{
    /// <summary>
    /// Marks a message or input parameter passed to a background action or through the mediator.
    /// </summary>
    public interface IParameter
    {
    }
}
