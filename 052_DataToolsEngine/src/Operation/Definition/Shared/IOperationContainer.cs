namespace DataTools.Engine.Operation.Definition.Shared
{
    /// <summary>
    /// A list of operation elements, as an element sees the list it sits in.
    /// </summary>
    public interface IOperationContainer
    {
        int Count { get; }

        int IndexOf(object item);

        void RemoveAt(int index);

        OperationDefinition_Base GetOperation();
    }
}
