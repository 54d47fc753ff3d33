/*
 * Declares a handler that takes an HTMLNodeCollection sender and node change arguments of type T.
 */
namespace WelmeLio.Core.Text.Serialisation.Markup.HTML.Document.Events
{
  public delegate void NodeChangeEventDelegate<T>( HTMLNodeCollection sender, NodeChangeEventEventArgs<T> args );
}
