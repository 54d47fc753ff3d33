/*
 * Declares the handler signature for node action events with a payload of type T.
 */
namespace WelmeLio.Core.Text.Serialisation.Markup.HTML.Document.Events
{
  public delegate void NodeActionEventDelegate<T>( object sender, NodeActionEventEventArgs<T> args );
}
