/*
 * Internal hooks called when a node joins or leaves a node collection.
 */
namespace WelmeLio.Core.WEB.Markup.HTML.Document.Interface
{
    internal interface IHTMLNode_Int
    {
        void OwnerAttatch(HTMLNodeCollection nodeCollection);
        void OwnerDetatch(HTMLNodeCollection nodeCollection);
    }
}
