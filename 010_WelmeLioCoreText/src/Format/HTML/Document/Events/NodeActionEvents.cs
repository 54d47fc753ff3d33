/*
 * Handler signature for change events raised by a node collection.
 */
namespace WelmeLio.Core.WEB.Markup.HTML.Document.Events
{
    public delegate void NodeChangeEventDelegate<T>(HTMLNodeCollection sender, NodeChangeEventEventArgs<T> args);
}
