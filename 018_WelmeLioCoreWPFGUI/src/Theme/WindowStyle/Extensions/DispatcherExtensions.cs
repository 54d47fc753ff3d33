/*
 * Queues an action on a dispatcher at the given priority without waiting for it; with a null
 * dispatcher the action runs at once on the calling thread.
 */
using System;
using System.Windows.Threading;
namespace WelmeLio.Core.WPFGUI.Theme.WindowStyle.Extensions
{
    internal static class DispatcherExtensions
    {
        public static void RunInDispatcherAsync( this DispatcherObject dispatcher, Action action, DispatcherPriority priority = DispatcherPriority.Normal )
        {
            if ( dispatcher == null )
            {
                action();
                return;
            }

            // Forwards to the Dispatcher overload, which calls BeginInvoke.
            dispatcher.Dispatcher.RunInDispatcherAsync( action, priority );
        }

        public static void RunInDispatcherAsync( this Dispatcher dispatcher, Action action, DispatcherPriority priority = DispatcherPriority.Normal )
        {
            if ( dispatcher == null )
            {
                action();
                return;
            }

            dispatcher.BeginInvoke( priority, action );
        }
    }
}
