/*
 * Null-tolerant helpers for raising events: each extension returns without doing anything when no
 * handler is subscribed, otherwise it invokes the delegate with the given sender. The collection
 * overloads build their argument object from an action plus either the changed item or its index.
 * The property overloads build the standard ComponentModel argument objects from names. The
 * RaiseSync variants read the handler under a caller-supplied lock and invoke it outside that
 * lock.
 */
using System;
using System.ComponentModel;

using WelmeLio.Core.Collections.Constant;
using CollectionChangeAction = WelmeLio.Core.Collections.Constant.CollectionChangeAction;
using WelmeLio.Core.Collections.Events;
using WelmeLio.Core.Collections.Interfaces;

namespace WelmeLio.Core.Events
{
    public static class EventExtensions
    {
        /// <summary>
        /// Lets a caller raise an event field without its own null check; the args object is passed
        /// through unchanged.
        /// </summary>
        public static void Raise<T>(this EventHandler<T> handler, object sender, T args) where T : EventArgs
        {
            if (handler == null)
                return;

            handler(sender, args);
        }

        /// <summary>
        /// The handler is copied and tested for null while objLock is held, and the call happens
        /// after the lock is released, so subscribers run without holding objLock and may take it
        /// themselves.
        /// </summary>
        public static void RaiseSync<T>(this EventHandler<T> handler, object objLock, object sender, T args) where T : EventArgs
        {
            EventHandler<T> handler2;

            lock(objLock)
            {
                handler2 = handler;
                // Returning here leaves the lock block, so the lock is released before the method
                // exits.
                if (handler == null)
                    return;
            }

            handler2(sender, args);
        }


        public static void Raise<T>(this CollectionChangeEventDelegate<T> handler, IObservableCollection<T> sender, CollectionChangeAction action, T args)
        {
            if (handler == null)
                return;

            // The event args are created only once a handler exists, so nothing is allocated when
            // nobody listens.
            handler(sender, new CollectionChangeEventEventArgs<T>(action, args));
        }

        public static void RaiseSync<T>(this CollectionChangeEventDelegate<T> handler, object objLock, IObservableCollection<T> sender, CollectionChangeAction action, T args)
        {
            CollectionChangeEventDelegate<T> handler2;

            lock(objLock)
            {
                handler2 = handler;
                if (handler == null)
                    return;
            }

            handler2(sender, new CollectionChangeEventEventArgs<T>(action, args));
        }


        /// <summary>
        /// Reports a change by position: the args carry intIndex rather than the item itself.
        /// </summary>
        public static void Raise<T>(this CollectionChangeEventIndexedDelegate<T> handler, IObservableCollectionIndexed<T> sender, CollectionChangeAction action, int intIndex)
        {
            if (handler == null)
                return;

            handler(sender, new CollectionChangeEventIndexedEventArgs<T>(action, intIndex));
        }

        public static void RaiseSync<T>(this CollectionChangeEventIndexedDelegate<T> handler, object objLock, IObservableCollectionIndexed<T> sender, CollectionChangeAction action, int intIndex)
        {
            CollectionChangeEventIndexedDelegate<T> handler2;

            lock(objLock)
            {
                handler2 = handler;
                if (handler == null)
                    return;
            }

            handler2(sender, new CollectionChangeEventIndexedEventArgs<T>(action, intIndex));
        }


        public static void Raise(this PropertyChangingEventHandler handler, object sender, string propertyName)
        {
            if (handler == null)
                return;

            handler(sender, new PropertyChangingEventArgs(propertyName));
        }

        public static void Raise(this PropertyChangingEventHandler handler, object sender, string[] propertyNames)
        {
            if (handler == null)
                return;

            // Raises one separate event per name, in array order, and each invocation reaches
            // every subscriber; an empty array raises nothing.
            foreach (string propertyName in propertyNames)
                handler(sender, new PropertyChangingEventArgs(propertyName));
        }


        public static void Raise(this PropertyChangedEventHandler handler, object sender, string propertyName)
        {
            if (handler == null)
                return;

            handler(sender, new PropertyChangedEventArgs(propertyName));
        }

        public static void Raise(this PropertyChangedEventHandler handler, object sender, string[] propertyNames)
        {
            if (handler == null)
                return;

            foreach (string name in propertyNames)
                handler(sender, new PropertyChangedEventArgs(name));
        }
    }
}
