using System;
using System.Collections.Generic;
using WelmeLio.Core.Architecture.Interface;

namespace WelmeLio.Core.Architecture
{
	/// <summary>
	/// Service which allows for de-coupled communication throughout the app. Publish and subscribe.
	/// Works via a subscriber matching on the type of message sent.
	/// </summary>
	public class Mediator
	{
		#region Fields

		/// <summary>
		/// Holds one recipient's handler for a single message type, plus an optional sender it will
		/// only accept messages from.
		/// </summary>
		private class Receiver
		{
			#region Constructors

			public Receiver(object objRecipient)
			{
				_objRecipient = objRecipient;
			}

			#endregion

			#region Methods

			/// <summary>
			/// Returns null when a sender filter is set and does not match by reference, so the
			/// caller skips this receiver.
			/// </summary>
			public Func<object, TMessage, bool> GetAction<TMessage>(object sender) where TMessage : IParameter
			{
				Func<object, TMessage, bool> action = null;

				if (_objSenderFilter == null ||
				    _objSenderFilter == sender)
				{
					// The handler is stored untyped; the cast yields null if it was registered for
					// a different message type.
					action = _objAction as Func<object, TMessage, bool>;
				}

				return action;
			}

			#endregion

			#region Properties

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

			#endregion

			#region Object Fields

			private readonly object _objRecipient;

			private object _objSenderFilter;

			private object _objAction;

			#endregion
		}

		#region Object Fields

		/// <summary>
		/// Keyed by the exact generic message type, so a handler registered for a base type or
		/// interface never sees derived messages.
		/// </summary>
		private readonly Dictionary<Type, List<Receiver>> _dictListeners;

		private static Mediator s_mediatorInstance;

		#endregion

		#endregion

		#region Constructors & Destructor

		/// <summary>
		/// Constructor.
		/// </summary>
		private Mediator()
		{
			_dictListeners = new Dictionary<Type, List<Receiver>>();
		}

		#endregion

		#region Methods

		/// <summary>
		/// Register for a message.
		/// </summary>
		/// <typeparam name="TMessage"></typeparam>
		/// <param name="recipient"></param>
		/// <param name="funcAction"></param>
		public void Register<TMessage>(object recipient, Func<object, TMessage, bool> funcAction) where TMessage : IParameter
		{
			Register(recipient, funcAction, null);
		}

		/// <summary>
		/// Register for a message.
		/// </summary>
		/// <typeparam name="TMessage"></typeparam>
		/// <param name="recipient"></param>
		/// <param name="funcAction"></param>
		/// <param name="senderFilter"></param>
		public void Register<TMessage>(object recipient, Func<object, TMessage, bool> funcAction, object senderFilter) where TMessage : IParameter
		{
			if (recipient == null)
			{
				return;
			}

			Type typeMessage = typeof(TMessage);

			List<Receiver> listTargets;

			if (!_dictListeners.TryGetValue(typeMessage, out listTargets))
			{
				// Message types with no receivers are removed on unregister, so a list exists here
				// only while it has entries.
				listTargets = new List<Receiver>(2);
				_dictListeners.Add(typeMessage, listTargets);
			}

			// A recipient holds at most one handler per message type; registering again replaces
			// its handler and sender filter.
			Receiver target = AddRecipient(listTargets, recipient);
			target.Action = funcAction;
			target.SenderFilter = senderFilter;
		}

		/// <summary>
		/// Unregister for all messages.
		/// </summary>
		/// <param name="recipient"></param>
		public void UnRegister(object recipient)
		{
			if (recipient == null)
			{
				return;
			}

			// Empty keys are collected first because removing from the dictionary while
			// enumerating it would throw.
			Queue<Type> queueRemoveMessages = new Queue<Type>();

			foreach (var kv in _dictListeners)
			{
				RemoveRecipient(kv.Value, recipient);

				if (kv.Value.Count == 0)
				{
					queueRemoveMessages.Enqueue(kv.Key);
				}
			}

			while (queueRemoveMessages.Count > 0)
			{
				// Dropping empty lists keeps lookups for message types with no receivers at a
				// single failed TryGetValue.
				_dictListeners.Remove(queueRemoveMessages.Dequeue());
			}
		}

		/// <summary>
		/// Send a message and returns true as soon as one recipient handles it.
		/// </summary>
		/// <typeparam name="TMessage"></typeparam>
		/// <param name="sender"></param>
		/// <param name="message"></param>
		/// <returns></returns>
		public bool SendOne<TMessage>(object sender, TMessage message) where TMessage : IParameter
		{
			Type typeMessage = typeof(TMessage);

			List<Receiver> listTargets;

			if (_dictListeners.TryGetValue(typeMessage, out listTargets))
			{
				Func<object, TMessage, bool> action = null;

				// Allow a listener to handle a message and return true.
				listTargets = new List<Receiver>(listTargets);
				for (var i = 0; i < listTargets.Count; i++)
				{
					action = listTargets[i].GetAction<TMessage>(sender);

					if (action != null &&
					    action(sender, message))
					{
						return true;
					}
				}
			}

			return false;
		}

		/// <summary>
		/// Send a message (lazy initialised) and returns true as soon as one recipient handles it.
		/// </summary>
		/// <typeparam name="TMessage"></typeparam>
		/// <param name="sender"></param>
		/// <param name="funcCreateMsg"></param>
		/// <returns></returns>
		public bool SendOne<TMessage>(object sender, Func<TMessage> funcCreateMsg) where TMessage : IParameter
		{
			Type typeMessage = typeof(TMessage);

			List<Receiver> listTargets;

			if (_dictListeners.TryGetValue(typeMessage, out listTargets))
			{
				Func<object, TMessage, bool> action = null;
				TMessage message = default(TMessage);

				// Allow a listener to handle a message and return true.
				listTargets = new List<Receiver>(listTargets);
				for (var i = 0; i < listTargets.Count; i++)
				{
					// A receiver whose filter rejects this sender gets null and is skipped without
					// building the message.
					action = listTargets[i].GetAction<TMessage>(sender);

					if (action != null)
					{
						// The factory runs at most once, and only when a receiver will actually be
						// called; with no matching receiver it never runs.
						if (Equals(message, default(TMessage)))
						{
							// If the factory returns the default value, the next matching receiver
							// calls it again.
							message = funcCreateMsg();
						}

						if (action(sender, message))
						{
							return true;
						}
					}
				}
			}

			return false;
		}

		/// <summary>
		/// Send a message.
		/// </summary>
		/// <typeparam name="TMessage"></typeparam>
		/// <param name="sender"></param>
		/// <param name="message"></param>
		/// <returns>The number of recipients handling the message.</returns>
		public int SendAll<TMessage>(object sender, TMessage message) where TMessage : IParameter
		{
			int nCount = 0;

			Type typeMessage = typeof(TMessage);

			List<Receiver> listTargets;

			if (_dictListeners.TryGetValue(typeMessage, out listTargets))
			{
				// Every matching receiver is called even after one returns true; the count only
				// tallies the true results.
				listTargets = new List<Receiver>(listTargets);
				for (var i = 0; i < listTargets.Count; i++)
				{
					Func<object, TMessage, bool> action = listTargets[i].GetAction<TMessage>(sender);

					if (action != null &&
					    action(sender, message))
					{
						nCount++;
					}
				}
			}

			return nCount;
		}

		/// <summary>
		/// Send a message (lazy initialised).
		/// </summary>
		/// <typeparam name="TMessage"></typeparam>
		/// <param name="sender"></param>
		/// <param name="funcCreateMsg"></param>
		/// <returns>The number of recipients handling the message.</returns>
		public int SendAll<TMessage>(object sender, Func<TMessage> funcCreateMsg) where TMessage : IParameter
		{
			int nCount = 0;

			Type typeMessage = typeof(TMessage);

			List<Receiver> listTargets;

			if (_dictListeners.TryGetValue(typeMessage, out listTargets))
			{
				Func<object, TMessage, bool> action = null;
				TMessage message = default(TMessage);

				listTargets = new List<Receiver>(listTargets);
				for (var i = 0; i < listTargets.Count; i++)
				{
					action = listTargets[i].GetAction<TMessage>(sender);

					if (action != null)
					{
						if (Equals(message, default(TMessage)))
						{
							message = funcCreateMsg();
						}

						if (action(sender, message))
						{
							nCount++;
						}
					}
				}
			}

			return nCount;
		}

		/// <summary>
		/// Insert a recipient object to the queue.
		/// </summary>
		/// <param name="listTargets"></param>
		/// <param name="objRecipient"></param>
		/// <returns></returns>
		private Receiver AddRecipient(List<Receiver> listTargets, object objRecipient)
		{
			// Check if object already exists.

			for (var i = 0; i < listTargets.Count; i++)
			{
				Receiver target = listTargets[i];

				// Recipients are compared by reference, so two equal but distinct objects get
				// separate entries.
				if (target.Recipient == objRecipient)
				{
					return target;
				}
			}

			var newTarget = new Receiver(objRecipient);
			// Inserting at the front gives the latest new recipient first chance in SendOne.
			listTargets.Insert(0, newTarget);

			return newTarget;
		}

		/// <summary>
		/// Remove a recipient object from the queue.
		/// </summary>
		/// <param name="listTargets"></param>
		/// <param name="objRecipient"></param>
		private void RemoveRecipient(List<Receiver> listTargets, object objRecipient)
		{
			for (var i = 0; i < listTargets.Count; i++)
			{
				if (listTargets[i].Recipient == objRecipient)
				{
					listTargets.RemoveAt(i);
					// Only one entry can match, because AddRecipient never adds the same recipient
					// twice.
					break;
				}
			}
		}

		#endregion

		#region Properties

		/// <summary>
		/// Singleton instance.
		/// </summary>
		public static Mediator Messenger
		{
			get
			{
				// Lazy creation without a lock; two threads calling this at once can each create
				// an instance.
				if (s_mediatorInstance == null)
				{
					s_mediatorInstance = new Mediator();
				}

				return s_mediatorInstance;
			}
		}

		#endregion
	}
}
