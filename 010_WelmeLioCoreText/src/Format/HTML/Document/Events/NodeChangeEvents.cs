/*
 * Handler signatures for node action events and for cancellable change events on node collections.
 */
using WelmeLio.Core.WEB.Markup.HTML.Document.Interface;

namespace WelmeLio.Core.WEB.Markup.HTML.Document.Events
{
    public delegate void NodeActionEventDelegate<T>(object sender, NodeActionEventEventArgs<T> args);
    public delegate void NodeChangeEventCancellableDelegate<T>(HTMLNodeCollection sender, NodeChangeEventCancellableEventArgs<T> args);

}
