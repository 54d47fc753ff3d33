/*
 * Node kinds a JSON reader reports; None is 7, so default(NodeType) is EnterObject.
 */
namespace WelmeLio.Core.Text.Serialisation.JSON.Input
{
    public enum NodeType
    {
        EnterObject = 0,
        ExitObject = 1,
        EnterArray = 2,
        ExitArray = 3,
        Directive = 4,
        Name = 5,
        Value = 6,
        None = 7,
    }
}
