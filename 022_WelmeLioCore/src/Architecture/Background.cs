/*
 * A process-wide singleton that queues background tasks on a Dispatcher. One path creates an
 * IAsynAction from a type or factory, wraps it in TaskEmbedded, lets it initialise against its
 * monitor, then queues it. The other path looks up receivers registered for the parameter type and
 * picks the first whose delegate matches the requested types. It wraps that delegate in
 * TaskCallback, runs the receiver's initialise callback with the tracker, and queues the task.
 * Registrations live in a dictionary keyed by parameter type and guarded by _objLock; UnRegister
 * strips a recipient from every list and drops lists left empty.
 */
using System;
using System.Collections.Generic;

using System.Reflection;

using WelmeLio.Core.Architecture.AsyncWorker;
using WelmeLio.Core.Architecture.Interface;
using WelmeLio.Core.Architecture.Specific;

namespace WelmeLio.Core.Architecture
{
   /// <summary>
   /// Background Task worker manager that allows for having multiple background tasks "Registered" with this Singleton 
   /// class.
   /// </summary>
   public class Background
   {
      private readonly Dispatcher _dispatcherWorker = null;
      /// <summary>
      /// Maps a parameter type to its receivers; AddRecipient inserts at index 0, so the most
      /// recently added recipient comes first.
      /// </summary>
      private readonly Dictionary<Type, List<Receiver>> _dictListeners = null;

      private static Background s_mediatorInstance = null;

      private readonly object _objLock = new object();

      private Background()
      {
         _dispatcherWorker = new Dispatcher(this);
         _dictListeners = new Dictionary<Type, List<Receiver>>();
      }

      /// <summary>
      /// The instance is created lazily on first access.
      /// </summary>
      public static Background Messenger
      {
         get
         {
            // No need to lock as it doesn't matter who uses this object
            if (s_mediatorInstance == null)
            {
               s_mediatorInstance = new Background();
            }

            return s_mediatorInstance;
         }
      }

      public bool Enabled
      {
         get { return _dispatcherWorker.Enabled; }
         set { _dispatcherWorker.Enabled = value; }
      }

      public void Register<TParameter, TResult>
         ( object recipient
         , Action<Monitor<TParameter, TResult>> actExecute
         )
         where TParameter: IParameter where TResult : IResult
      {
         Register(recipient, null, actExecute);
      }

      public void Register<TParameter, TResult>
         ( object recipient
         , Action<ITracker<TResult>> actInitialise
         , Action<Monitor<TParameter, TResult>> actExecute
         )
         where TParameter: IParameter where TResult : IResult
      {
         lock (_objLock)
         {
            // Messages are identified by type
            Type typeParameter = typeof(TParameter);

            // Get the message target list
            List<Receiver> listTargets = null;
            // The first registration for a parameter type creates its list.
            if (!_dictListeners.TryGetValue(typeParameter, out listTargets))
            {
               // Create a new list and register the new target ...
               listTargets = new List<Receiver>(2);
               _dictListeners.Add(typeParameter, listTargets);
            }

            // Add new receiver or update ...
            Receiver targetReceiver = AddRecipient(listTargets, recipient);
            targetReceiver.ActionInitialise = actInitialise;
            // The sender filter is left null, so GetExecuteAction and CallInitialiseAction accept
            // any sender.
            targetReceiver.ActionExecute = actExecute;
         }
      }

      /// <summary>De-registers all listeners.</summary>
      /// <param name="recipient">Recipient object to be discarded.</param>
      public void UnRegister(object recipient)
      {
         lock (_objLock)
         {
            // Keys are collected and removed after the loop because changing a Dictionary while
            // enumerating it throws InvalidOperationException.
            Queue<Type> queueCleanup = new Queue<Type>();
            foreach (KeyValuePair<Type, List<Receiver>> pairMessage in _dictListeners)
            {
               // Removes at most one entry per list, which matches AddRecipient keeping one
               // receiver per recipient.
               RemoveRecipient(pairMessage.Value, recipient);

               // Identify empty registrations ...
               if (pairMessage.Value.Count == 0)
               {
                  // Empty registration. De-register ...
                  queueCleanup.Enqueue(pairMessage.Key);
               }
            }

            while (queueCleanup.Count > 0)
            {
               _dictListeners.Remove(queueCleanup.Dequeue());
            }
         }
      }

      public ITracker<Reply> Start<TAction>()
         where TAction: IAsynAction<Message, Reply>
      {
         return Start<TAction, Message, Reply>(Message.Empty, null);
      }

      public ITracker<TResult> Start<TAction, TParameter, TResult>(TParameter paramIn)
         where TAction: IAsynAction<TParameter, TResult> where TParameter : IParameter where TResult : IResult
      {
         return Start<TAction, TParameter, TResult>(paramIn, null);
      }

      public ITracker<TResult> Start<TAction, TParameter, TResult>
         ( TParameter paramIn
         , Action<ITracker<TResult>> actComplete
         )
         where TAction: IAsynAction<TParameter, TResult>
         where TParameter: IParameter where TResult : IResult
      {
         // Construction is deferred to CreateAction, which builds TAction through its
         // parameterless constructor.
         return
            Start<TParameter, TResult>
               (
                  paramIn
                  , () => CreateAction<TParameter, TResult>(typeof(TAction))
                  , actComplete
               );
      }

      public ITracker<TResult> Start<TParameter, TResult>
         ( TParameter paramIn
         , Func<IAsynAction<TParameter, TResult>> funcCreateAction
         , Action<ITracker<TResult>> actComplete
         )
         where TParameter: IParameter where TResult : IResult
      {
         // The factory runs on the calling thread; if it returns null, aa.Initialise throws
         // NullReferenceException before anything is queued.
         IAsynAction<TParameter, TResult> aa = funcCreateAction.Invoke();
         var tc = new TaskEmbedded<TParameter, TResult>(paramIn, aa, actComplete);
         // The action initialises against the monitor before queueing, so this happens before
         // Execute can run on the dispatcher.
         aa.Initialise(tc.Monitor);
         _dispatcherWorker.QueueTask(tc);
         // Returned at once; the task may not have started yet.
         return tc.Tracker;
      }

      public ITracker<TResult> Start<TParameter, TResult>
         ( object sender
         , TParameter paramIn
         , Action<ITracker<TResult>> actComplete
         )
         where TParameter: IParameter where TResult : IResult
      {
         lock (_objLock)
         {
            // Messages are identified by type
            Type typeParameter = typeof(TParameter);

            // Get the message target list
            List<Receiver> listTargets = null;
            // Returns null when the type has no registrations or no receiver holds a delegate
            // typed for this TParameter and TResult. For example, an Action<Monitor<Message,
            // Reply>> is skipped when TResult differs, because the as cast yields null.
            if (_dictListeners.TryGetValue(typeParameter, out listTargets))
            {
               // Run each matching target ...
               for (int intIndex = 0; intIndex < listTargets.Count; intIndex++)
               {
                  Receiver receiver = listTargets[intIndex];
                  var actExecute = receiver.GetExecuteAction<TParameter, TResult>(sender);
                  if (actExecute != null)
                  {
                     // Match!!!! Call handler ...
                     var taskCallback = new TaskCallback<TParameter, TResult>(paramIn, actExecute, actComplete);
                     // The initialise callback runs on the caller's thread under _objLock, before
                     // the task is queued.
                     receiver.CallInitialiseAction(sender, taskCallback.Tracker);
                     _dispatcherWorker.QueueTask(taskCallback);
                     return taskCallback.Tracker;
                  }
               }
               return null;
            }
            return null;
         }
      }

      public bool IsTaskRunning(Type typeTask)
      {
         return _dispatcherWorker.IsTaskRunning(typeTask);
      }

      public void CancelTask(Type typeTask)
      {
         _dispatcherWorker.CancelTask(typeTask);
      }

      private IAsynAction<TParameter, TResult> CreateAction<TParameter, TResult>(Type typeAction)
         where TParameter: IParameter where TResult : IResult
      {
         IAsynAction<TParameter, TResult> aa = null;
         // Looks up an instance constructor of any visibility that takes no arguments; the method
         // returns null when there is none.
         ConstructorInfo ci = typeAction.GetConstructor(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null, Type.EmptyTypes, null);
         if (ci != null)
         {
            // The as cast also yields null when the type does not implement IAsynAction with these
            // type arguments.
            aa = ci.Invoke(null) as IAsynAction<TParameter, TResult>;
         }
         return aa;
      }

      private Receiver AddRecipient(List<Receiver> listTargets, object objRecipient)
      {
         for (int intIndex = 0; intIndex < listTargets.Count; intIndex++)
         {
            Receiver receiver = listTargets[intIndex] as Receiver;
            if (object.ReferenceEquals(receiver.Recipient, objRecipient))
            {
               return receiver;
            }
         }

         var newReceiver = new Receiver(objRecipient);
         listTargets.Insert(0, newReceiver);
         return newReceiver;
      }

      private void RemoveRecipient(List<Receiver> listTargets, object objRecipient)
      {
         for (int intIndex = 0; intIndex < listTargets.Count; intIndex++)
         {
            Receiver receiverT = listTargets[intIndex] as Receiver;
            if (object.ReferenceEquals(receiverT.Recipient, objRecipient))
            {
               listTargets.RemoveAt(intIndex);
               break;
            }
         }
      }

      #region --- Internal Saved Receiver Management Class ---
      /// <summary>
      /// Delegates are stored as object because each registration has its own generic types; they
      /// are recovered by as casts at dispatch time.
      /// </summary>
      private class Receiver
      {
         private readonly object _objRecipient = null;
         private object _objSenderFilter = null;
         private object _objActionInitialise = null;
         private object _objActionExecute = null;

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

         public object ActionInitialise
         {
            get { return _objActionInitialise; }
            set { _objActionInitialise = value; }
         }

         public object ActionExecute
         {
            get { return _objActionExecute; }
            set { _objActionExecute = value; }
         }

         public void CallInitialiseAction<TResult>(object sender, ITracker<TResult> tracker)
            where TResult: IResult
         {
            //Target is no longer valid, ignore the message...
            if (_objActionInitialise == null)
            {
               return;
            }

            // Sender specified...
            if (_objSenderFilter == null || object.ReferenceEquals(_objSenderFilter, sender))
            {
               // A callback registered for a different result type fails the cast and is skipped
               // silently.
               var aa = _objActionInitialise as Action<ITracker<TResult>>;
               if (aa != null)
               {
                  aa.Invoke(tracker);
               }
            }
         }

         public Action<Monitor<TParameter, TResult>> GetExecuteAction<TParameter, TResult>(object sender)
            where TParameter: IParameter where TResult: IResult
         {
            Action<Monitor<TParameter, TResult>> aa = null;
            if (_objSenderFilter == null || object.ReferenceEquals(_objSenderFilter, sender))
            {
               // Called directly as we are already thread aware
               aa = _objActionExecute as Action<Monitor<TParameter, TResult>>;
            }
            return aa;
         }
      }
      #endregion --- Internal Saved Receiver Management Class ---
   }
}
