/*
 * Routes typed messages between objects through one shared instance: receivers are registered per
 * message type with a callback and an optional sender filter, and senders dispatch to them.
 * Register keeps, for each message type, a list of Receiver records with the newest first and at
 * most one record per recipient object. UnRegister drops a recipient from every list and prunes
 * lists left empty. SendOne stops at the first callback that returns true, while SendAll calls
 * every matching callback and counts the true results. The factory overloads build the message
 * only once a matching callback is found.
 */
using System;
using System.Collections.Generic;

using WelmeLio.Core.Architecture.Interface;

namespace WelmeLio.Core.Architecture
{
    public class Mediator
    {
        #region Implementation

        /// <summary>
        /// Holds one recipient's subscription for a single message type; the action is stored as
        /// object so one record shape serves every message type, and GetAction casts it back.
        /// </summary>
        private class Receiver
        {
            private readonly object _objRecipient;
            /// <summary>
            /// Null means the callback accepts messages from any sender; otherwise it accepts them
            /// only from this exact sender object, compared by reference.
            /// </summary>
            private object _objSenderFilter;
            private object _objAction;

            public Receiver(object objRecipient)
            {
                _objRecipient = objRecipient;
            }


            public object Recipient
            {
                get { return _objRecipient; }
            }

            public object SenderFilter
            {
                get { return _objSenderFilter; }
                set { _objSenderFilter = value; }
            }

            public object Action
            {
                get { return _objAction; }
                set { _objAction = value; }
            }

            /// <summary>
            /// Returns the callback only when the sender passes the filter, and null otherwise, so
            /// callers treat null as "skip this receiver"; the as cast also yields null if the
            /// stored delegate does not match TMessage.
            /// </summary>
            public Func<object, TMessage, bool> GetAction<TMessage>(object sender)
            where TMessage : IParameter
            {
                Func<object, TMessage, bool> funcActionCallback = null;

                if (_objSenderFilter == null || object.ReferenceEquals(_objSenderFilter, sender))
                {
                    funcActionCallback = _objAction as Func<object, TMessage, bool>;
                }

                return funcActionCallback;
            }
        }

        #endregion


        #region Data members

        /// <summary>
        /// Maps each message type to its receivers, newest first; UnRegister removes a type once
        /// its list is empty rather than keeping an empty list.
        /// </summary>
        private readonly Dictionary<Type, List<Receiver>> _dictListeners;

        private static Mediator s_mediatorInstance;

        #endregion


        #region Ctor

        private Mediator()
        {
            _dictListeners = new Dictionary<Type, List<Receiver>>();
        }

        #endregion


        #region Properties

        /// <summary>
        /// Creates the single instance on first access, so every caller shares the same listener
        /// table.
        /// </summary>
        public static Mediator Messenger
        {
            get
            {
                if (s_mediatorInstance == null)
                {
                    s_mediatorInstance = new Mediator();
                }
                return s_mediatorInstance;
            }
        }

        #endregion


        #region Register method

        public void Register<TMessage>(object recipient, Func<object, TMessage, bool> funcAction)
        where TMessage : IParameter
        {
            Register<TMessage>(recipient, funcAction, null);
        }

        /// <summary>
        /// Registering the same recipient again for the same message type reuses its existing
        /// record, so the new callback and filter replace the old ones and the record keeps its
        /// place in the list.
        /// </summary>
        public void Register<TMessage>(object recipient, Func<object, TMessage, bool> funcAction,
                                    object senderFilter)
        where TMessage : IParameter
        {
            Type type = typeof(TMessage);
            List<Receiver> listTargets;

            if (!_dictListeners.TryGetValue(type, out listTargets))
            {
                listTargets = new List<Receiver>(2);
                _dictListeners.Add(type, listTargets);
            }
            Receiver receiver = AddRecipient(listTargets, recipient);

            receiver.Action = funcAction;
            receiver.SenderFilter = senderFilter;
        }

        #endregion

        #region Unregister methods

        public void UnRegister(object recipient)
        {
            // Keys are collected first because removing dictionary entries while enumerating the
            // dictionary would throw InvalidOperationException.
            Queue<Type> queueKeys = new Queue<Type>();

            foreach (KeyValuePair<Type, List<Receiver>> kvp in _dictListeners)
            {
                RemoveRecipient(kvp.Value, recipient);

                // note the entry keys for any entries with empty lists
                if (kvp.Value.Count == 0)
                {
                    queueKeys.Enqueue(kvp.Key);
                }
            }

            // now remove any entries that have an empty list
            while (queueKeys.Count > 0)
            {
                _dictListeners.Remove(queueKeys.Dequeue());
            }
        }

        #endregion

        #region Send methods

        public bool SendOne<TMessage>(object sender, TMessage message)
        where TMessage : IParameter
        {
            Type type = typeof(TMessage);
            List<Receiver> listTargets;

            if (_dictListeners.TryGetValue(type, out listTargets))
            {
                Func<object, TMessage, bool> funcCallback = null;

                // Iterates a copy so that a callback which registers or unregisters during
                // dispatch does not shift the entries being walked. Example: register A then B for
                // one message type, giving [B, A]; B is called first, and A only if B returns
                // false.
                listTargets = new List<Receiver>(listTargets);
                for (int i = 0; i < listTargets.Count; i++)
                {
                    funcCallback = listTargets[i].GetAction<TMessage>(sender);
                    if (funcCallback != null && funcCallback(sender, message))
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        public bool SendOne<TMessage>(object sender, Func<TMessage> funcCreateMsg)
        where TMessage : IParameter
        {
            Type type = typeof(TMessage);
            List<Receiver> listTargets;

            if (_dictListeners.TryGetValue(type, out listTargets))
            {
                Func<object, TMessage, bool> funcCallback = null;
                TMessage message = default(TMessage);

                listTargets = new List<Receiver>(listTargets);
                for (int i = 0; i < listTargets.Count; i++)
                {
                    funcCallback = listTargets[i].GetAction<TMessage>(sender);
                    if (funcCallback != null)
                    {
                        // The message is built lazily, so if no receiver passes its sender filter
                        // funcCreateMsg is never called; once built it is reused for later
                        // receivers, but a factory returning default is called again at the next
                        // match.
                        if (object.Equals(message, default(TMessage)))
                        {
                            message = funcCreateMsg();
                        }

                        if (funcCallback(sender, message))
                        {
                            return true;
                        }
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Every receiver that passes the sender filter is called, even after one returns true; the
        /// result counts the callbacks that returned true, so 0 means none accepted or none were
        /// registered.
        /// </summary>
        public int SendAll<TMessage>(object sender, TMessage message)
        where TMessage : IParameter
        {
            int iCount = 0;
            Type type = typeof(TMessage);
            List<Receiver> listTargets;

            if (_dictListeners.TryGetValue(type, out listTargets))
            {
                Func<object, TMessage, bool> funcCallback = null;

                listTargets = new List<Receiver>(listTargets);
                for (int i = 0; i < listTargets.Count; i++)
                {
                    funcCallback = listTargets[i].GetAction<TMessage>(sender);
                    if (funcCallback != null && funcCallback(sender, message))
                    {
                        iCount++;
                    }
                }
            }

            return iCount;
        }

        /// <summary>
        /// Works like the overload above, with the message created once, at the first receiver that
        /// passes its sender filter.
        /// </summary>
        public int SendAll<TMessage>(object sender, Func<TMessage> funcCreateMsg)
        where TMessage : IParameter
        {
            int iCount = 0;
            Type type = typeof(TMessage);
            List<Receiver> listTargets;

            if (_dictListeners.TryGetValue(type, out listTargets))
            {
                Func<object, TMessage, bool> funcCallback = null;
                TMessage message = default(TMessage);

                listTargets = new List<Receiver>(listTargets);
                for (int i = 0; i < listTargets.Count; i++)
                {
                    funcCallback = listTargets[i].GetAction<TMessage>(sender);
                    if (funcCallback != null)
                    {
                        if (object.Equals(message, default(TMessage)))
                        {
                            message = funcCreateMsg();
                        }

                        if (funcCallback(sender, message))
                        {
                            iCount++;
                        }
                    }
                }
            }

            return iCount;
        }
        #endregion


        #region Private Methods

        /// <summary>
        /// Returns the existing record for objRecipient when there is one, which keeps each list
        /// free of duplicate recipients; otherwise it inserts a new record at the front, giving the
        /// latest registration the first call in SendOne.
        /// </summary>
        private Receiver AddRecipient(List<Receiver> listTargets, object objRecipient)
        {
            // scan the list to avoid repeats
            for (int i = 0; i < listTargets.Count; i++)
            {
                Receiver receiver = listTargets[i];
                if (object.ReferenceEquals(receiver.Recipient, objRecipient))
                {
                    return receiver;
                }
            }

            // now add the recipient to the index
            var objReceiver = new Receiver(objRecipient);
            listTargets.Insert(0, objReceiver);

            return objReceiver;
        }

        /// <summary>
        /// Removes only the first record that matches by reference, which is enough because
        /// AddRecipient never adds a second record for the same recipient.
        /// </summary>
        private void RemoveRecipient(List<Receiver> listTargets, object objRecipient)
        {
            // scan the array and remove it if it is found
            for (int i = 0; i < listTargets.Count; i++)
            {
                Receiver recipient = listTargets[i];
                if (object.ReferenceEquals(recipient.Recipient, objRecipient))
                {
                    listTargets.RemoveAt(i);
                    return;
                }
            }
        }

        #endregion
    }
}
