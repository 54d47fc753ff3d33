/*
 * Predicate contract deciding whether an iterator accepts a node.
 */
namespace WelmeLio.Core.WEB.Markup.HTML.Document.Interface
{
    public interface IIteratorNodeFilter
    {
        bool FilterNode(IHTMLNode htmlNode);
    }
}
