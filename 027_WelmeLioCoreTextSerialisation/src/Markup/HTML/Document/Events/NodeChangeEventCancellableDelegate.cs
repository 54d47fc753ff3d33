/*
 * Declares a handler that takes an HTMLNodeCollection sender and cancellable change arguments of
 * type T.
 */
namespace WelmeLio.Core.Text.Serialisation.Markup.HTML.Document.Events
{
  public delegate void NodeChangeEventCancellableDelegate<T>( HTMLNodeCollection sender, NodeChangeEventCancellableEventArgs<T> args );
}
