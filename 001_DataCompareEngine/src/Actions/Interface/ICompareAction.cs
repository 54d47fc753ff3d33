namespace DataCompare.Engine.Actions.Interface
{
    /// <summary>
    /// A command that edits one side of a comparison from the other side.
    /// </summary>
    public interface ICompareAction : ICommandAction
    {
    }
}
