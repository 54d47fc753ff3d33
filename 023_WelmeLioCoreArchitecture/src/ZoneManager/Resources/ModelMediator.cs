/*
 * Routes typed messages to recipients registered in one zone. Handlers are stored per exact
 * message type, and each recipient has at most one handler per type, optionally limited to a
 * single sender. SendOne stops at the first handler that returns true, while SendAll calls every
 * eligible handler and counts the true results. After InternalDispose the dictionary is null, so
 * registering does nothing and every send reports false or zero.
 */
using System;
using System.Collections.Generic;

namespace WelmeLio.Core.Architecture.ZoneManager.Resources
{
    public class ModelMediator
    {
        /// <summary>
        /// Keyed by the generic argument given at the call, not the runtime type of the message, so
        /// a handler for a base type does not see messages sent as a derived type.
        /// </summary>
        private Dictionary<Type, List<Receiver>> _dictListeners;
        
        internal ModelMediator()
        {
            _dictListeners = new Dictionary<Type, List<Receiver>>();
        }

        internal void InternalDispose()
        {
            if (_dictListeners != null)
            {
                _dictListeners.Clear();
                _dictListeners = null;
            }
        }

        public void Register<TMessage>(object recipient, Func<object, TMessage, bool> funcAction)
        {
            Register<TMessage>(recipient, funcAction, null);
        }

        /// <summary>
        /// Registering the same recipient again for the same message type replaces its handler and
        /// sender filter rather than adding a second entry. A null recipient is ignored; a null
        /// handler is stored but skipped when sending.
        /// </summary>
        public void Register<TMessage>(object recipient, Func<object, TMessage, bool> funcAction, object senderFilter)
        {
            List<Receiver> colTargets;
            Type messageType;

            //  Validate
            if (_dictListeners == null)
                return;

            if (recipient == null)
                return;

            //  Find Correct Recipient
            messageType = typeof(TMessage);

            if (_dictListeners.TryGetValue(messageType, out colTargets) == false)
            {
                colTargets = new List<Receiver>(2);
                _dictListeners.Add(messageType, colTargets);
            }

            // A new recipient goes to the front of the list, so the most recently registered
            // recipient is asked first; this decides who wins in SendOne.
            Receiver receiver = AddRecipient(colTargets, recipient);

            //  Store Async Delegate;
            receiver.Action = funcAction;
            // Calling the shorter overload later therefore clears an earlier sender filter, since
            // it passes null.
            receiver.SenderFilter = senderFilter;
        }

        /// <summary>
        /// True only while at least one recipient is listed for the type, since UnRegister removes
        /// emptied entries; that recipient may still be excluded by its sender filter.
        /// </summary>
        public bool IsRegistered<TMessage>()
        {
            Type messageType;

            //  Validate
            if (_dictListeners == null)
            {
                return false;
            }

            messageType = typeof(TMessage);

            return _dictListeners.ContainsKey(messageType);
        }

        /// <summary>
        /// Removes the recipient from every message type it registered for.
        /// </summary>
        public void UnRegister(object recipient)
        {
            Queue<Type> queRemove;

            //  Validate
            if (_dictListeners == null)
                return;

            if (recipient == null)
                return;

            queRemove = new Queue<Type>();

            //  Iterate all messageTypes
            foreach (KeyValuePair<Type, List<Receiver>> pair in _dictListeners)
            {
                RemoveRecipient(pair.Value, recipient);
                
                if (pair.Value.Count == 0)
                {
                    // Keys are queued and removed after the loop because changing the dictionary
                    // during foreach would throw.
                    queRemove.Enqueue(pair.Key);
                }
            }

            //  Clean-up messageTypes with no listeners
            while (queRemove.Count > 0)
            {
                _dictListeners.Remove(queRemove.Dequeue());
            }
        }

        /// <summary>
        /// Returns true as soon as one handler returns true; a handler returning false passes the
        /// message to the next. False means none accepted it or none was listed.
        /// </summary>
        public bool SendOne<TMessage>(object sender, TMessage message)
        {
            List<Receiver> messageTargets;
            Type messageType;

            //  Validate
            if (_dictListeners == null)
                return false;

            //  Get Receivers to notify
            messageType = typeof(TMessage);

            if (_dictListeners.TryGetValue(messageType, out messageTargets))
            {
                //  Process Recipients
                Func<object, TMessage, bool> async = null;

                // A copy is walked, so a handler that registers or unregisters during the send
                // does not shift the indices.
                messageTargets = new List<Receiver>(messageTargets);
                for (int i = 0; i < messageTargets.Count; ++i)
                {
                    // Null when the sender filter excludes this sender or the stored handler is
                    // not for TMessage.
                    async = messageTargets[i].GetAction<TMessage>(sender);

                    if (async != null)
                    {
                        if (async(sender, message) == true)
                        {
                            return true;
                        }
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// The factory is called only when the first eligible handler is found and then at most
        /// once, so nothing is built when no handler applies and all handlers share one message.
        /// </summary>
        public bool SendOne<TMessage>(object sender, Func<TMessage> createMessage) where TMessage : class
        {
            List<Receiver> colTargets;
            Type messageType;

            //  Validate
            if (_dictListeners == null)
                return false;

            //  Get Receivers to notify
            messageType = typeof(TMessage);

            if (_dictListeners.TryGetValue(messageType, out colTargets))
            {
                TMessage objMessage = null;

                //  Process Recipients
                colTargets = new List<Receiver>(colTargets);
                for (int i = 0; i < colTargets.Count; ++i)
                {
                    Func<object, TMessage, bool> async = colTargets[i].GetAction<TMessage>(sender);

                    if (async != null)
                    {
                        objMessage = objMessage ?? createMessage();

                        if (async(sender, objMessage) == true)
                        {
                            return true;
                        }
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Every eligible handler runs; the result counts the true returns, so handlers returning
        /// true, false, true give 2.
        /// </summary>
        public int SendAll<TMessage>(object sender, TMessage message)
        {
            var intRecipients = 0;
            List<Receiver> colTargets;
            Type messageType;

            //  Validate
            if (_dictListeners == null)
                return 0;

            //  Get Receivers to notify
            messageType = typeof(TMessage);

            if (_dictListeners.TryGetValue(messageType, out colTargets))
            {
                //  Process Recipients
                colTargets = new List<Receiver>(colTargets);
                for (int i = 0; i < colTargets.Count; ++i)
                {
                    Func<object, TMessage, bool> async = colTargets[i].GetAction<TMessage>(sender);

                    if (async != null)
                    {
                        if (async(sender, message) == true)
                        {
                            intRecipients++;
                        }
                    }
                }
            }

            return intRecipients;
        }

        /// <summary>
        /// Same counting as the value overload, with the message built lazily once as in the
        /// factory form of SendOne.
        /// </summary>
        public int SendAll<TMessage>(object sender, Func<TMessage> createMessage) where TMessage : class
        {
            var intRecipients = 0;
            List<Receiver> colTargets;
            Type messageType;

            //  Validate
            if (_dictListeners == null)
                return 0;

            //  Get Receivers to notify
            messageType = typeof(TMessage);

            if (_dictListeners.TryGetValue(messageType, out colTargets))
            {
                TMessage objMessage = null;

                //  Process Recipients
                colTargets = new List<Receiver>(colTargets);
                for (int i = 0; i < colTargets.Count; ++i)
                {
                    Func<object, TMessage, bool> async = colTargets[i].GetAction<TMessage>(sender);

                    if (async != null)
                    {
                        objMessage = objMessage ?? createMessage();

                        if (async(sender, objMessage) == true)
                        {
                            intRecipients++;
                        }
                    }
                }
            }

            return intRecipients;
        }

        /// <summary>
        /// Recipients are matched by reference; the existing entry is returned so Register can
        /// overwrite it.
        /// </summary>
        private Receiver AddRecipient(List<Receiver> listTargets, object objRecipient)
        {
            Receiver target;

            //  Iterate current targets
            for (int i = 0; i < listTargets.Count; i++)
            {
                target = listTargets[i];

                if (target.Recipient == objRecipient) //  Existing Target
                {
                    return target;
                }
            }

            //  Create new target
            target = new Receiver(objRecipient);
            listTargets.Insert(0, target);

            return target;
        }

        /// <summary>
        /// Stops after the first match, which suffices because AddRecipient keeps one entry per
        /// recipient per message type.
        /// </summary>
        private void RemoveRecipient(List<Receiver> listTargets, object objRecipient)
        {
            //  Iterate all current targets
            for (int i = 0; i < listTargets.Count; i++)
            {
                if (listTargets[i].Recipient == objRecipient)   //  Existing Target
                {
                    listTargets.RemoveAt(i);
                    return;
                }
            }
        }

        /// <summary>
        /// One registration: the recipient used as identity, the optional sender filter, and the
        /// handler kept untyped so lists for different message types share this class.
        /// </summary>
        private class Receiver
        {
            private readonly object _objRecipient;
            private object _objSenderFilter = null;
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

            public Func<object, TMessage, bool> GetAction<TMessage>(object sender)
            {
                Func<object, TMessage, bool> async = null;

                // A null filter accepts every sender; otherwise only the very same sender object,
                // compared by reference. Example: with the filter set to zone A, a send from zone
                // B skips this receiver.
                if (_objSenderFilter == null || _objSenderFilter == sender)
                {
                    async = _objAction as Func<object, TMessage, bool>;
                }

                return async;
            }
        }

    }
}
