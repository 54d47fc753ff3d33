namespace WelmeLio.Core.Architecture.Interface
{
    /// <summary>
    /// Marks the result or reply produced by a background action.
    /// </summary>
    public interface IResult
    {
    }
}
