/*
 * Routes typed messages between view models that share the same root in the registry tree.
 * ModelMediatorCollection maps each root view model to one ModelMediator, creates it on first
 * registration, and forwards register, unregister and send calls through ResolveMediator. Each
 * ModelMediator keeps, per message type, a list of receivers with their handler delegates. SendOne
 * stops at the first handler returning true, while SendAll counts the handlers that return true. A
 * view model must already be in the registry tree, because without a root no mediator resolves,
 * registration does nothing and sends give false or zero.
 */
using System;
using System.Collections.Generic;
using WelmeLio.Core.Architecture.Interface;
using WelmeLio.Core.Collections.Extras;
using WelmeLio.Core.MVVM.ViewModel;

namespace WelmeLio.Core.WPFGUI.Services.Messenging
{
  public class ModelMediatorCollection
  {
    private readonly ViewModelRegisteryService _registeryService;
    /// <summary>
    /// Keys are root view models only; the comparer passed here decides key equality in place of
    /// the dictionary's default.
    /// </summary>
    private readonly Dictionary<BaseViewModel, ModelMediator> _dictMediators = new Dictionary<BaseViewModel, ModelMediator>(ReferenceComparer<object>.Default);

    internal ModelMediatorCollection(ViewModelRegisteryService registeryService)
    {
      _registeryService = registeryService;
    }

    /// <summary>
    /// Passing true lets the first registration under a root create that root's mediator.
    /// </summary>
    public void Register<TMessage>(BaseViewModel viewModelReciever, Func<object, TMessage, bool> funcAction) where TMessage : IParameter
    {
      var _mediator = ResolveMediator(viewModelReciever, true);
      if (_mediator != null)
      {
        _mediator.Register(viewModelReciever, funcAction);
      }
    }

    /// <summary>
    /// Unregistering never creates a mediator; if the root has none, there is nothing to remove.
    /// </summary>
    public void UnRegister(BaseViewModel viewModelReciever)
    {
      var _mediator = ResolveMediator(viewModelReciever, false);
      if (_mediator != null)
      {
        _mediator.UnRegister(viewModelReciever);
      }
    }

    /// <summary>
    /// Only receivers under the sender's own root are reachable; false means no mediator, no
    /// receiver or no handler returned true.
    /// </summary>
    public bool SendOne<TMessage>(BaseViewModel viewModelSender, TMessage message) where TMessage : IParameter
    {
      var _mediator = ResolveMediator(viewModelSender, false);
      return (_mediator != null && _mediator.SendOne(viewModelSender, message));
    }

    /// <summary>
    /// The factory overload defers building the message until a handler actually needs it.
    /// </summary>
    public bool SendOne<TMessage>(BaseViewModel viewModelSender, Func<TMessage> funcCreateMsg) where TMessage : IParameter
    {
      var _mediator = ResolveMediator(viewModelSender, false);
      return (_mediator != null && _mediator.SendOne(viewModelSender, funcCreateMsg));
    }

    public int SendAll<TMessage>(BaseViewModel viewModelSender, TMessage message) where TMessage : IParameter
    {
      var _mediator = ResolveMediator(viewModelSender, false);
      if (_mediator != null)
      {
        return _mediator.SendAll(viewModelSender, message);
      }
      else
        return 0;
    }

    public int SendAll<TMessage>(BaseViewModel viewModelSender, Func<TMessage> funcCreateMsg) where TMessage : IParameter
    {
      var _mediator = ResolveMediator(viewModelSender, false);
      if (_mediator != null)
      {
        return _mediator.SendAll(viewModelSender, funcCreateMsg);
      }
      else
        return 0;
    }

    /// <summary>
    /// A root view model with its own mediator loses every registration and the mediator itself.
    /// Any other model is only unregistered from its root's mediator, and true comes back even if
    /// it had no registrations.
    /// </summary>
    internal bool RemoveModel(BaseViewModel viewModelReciever)
    {
      ModelMediator _mediator;
      if (_dictMediators.TryGetValue(viewModelReciever, out _mediator))
      {
        _mediator.UnRegisterAll();
        return _dictMediators.Remove(viewModelReciever);
      }
      else
      {
        // This fallback relies on the model still being in the tree, since FindRootModel returns
        // null otherwise.
        var root = _registeryService.FindRootModel(viewModelReciever);
        if (root != null && _dictMediators.TryGetValue(root, out _mediator))
        {
          _mediator.UnRegister(viewModelReciever);
          return true;
        }
      }
      return false;
    }

    /// <summary>
    /// Every mediator is emptied before the map is cleared, so any ModelMediator reference held
    /// elsewhere no longer delivers messages.
    /// </summary>
    internal void RemoveAll()
    {
      foreach (var _item in _dictMediators)
      {
        _item.Value.UnRegisterAll();
      }
      _dictMediators.Clear();
    }

    /// <summary>
    /// Resolution always goes through the root, so any two models in one subtree share a mediator.
    /// The result is null for a null model, for a model outside the tree, or when bCreate is false
    /// and no mediator exists yet.
    /// </summary>
    public ModelMediator ResolveMediator(BaseViewModel viewModel, bool bCreate)
    {
      if (viewModel == null)
        return null;

      var _root = _registeryService.FindRootModel(viewModel);
      ModelMediator _mediator = null;
      if (_root != null)
      {
        if (!_dictMediators.TryGetValue(_root, out _mediator))
          if (bCreate)
          {
            _mediator = new ModelMediator();
            _dictMediators.Add(_root, _mediator);
          }
      }
      return _mediator;
    }
  }

  /// <summary>
  /// Holds receivers per exact message type: typeof(TMessage) is the key, so a handler for a base
  /// type does not receive derived messages.
  /// </summary>
  public class ModelMediator
  {
    private readonly Dictionary<Type, List<Receiver>> _dictListeners;
    /// <summary>
    /// Stores the handler as object so receivers of different message types fit in lists of one
    /// type; GetAction casts it back.
    /// </summary>
    private class Receiver
    {
      private readonly BaseViewModel _viewModelReciever;
      private object _objAction;

      public Receiver(BaseViewModel viewModelReciever)
      {
        _viewModelReciever = viewModelReciever;
      }

      public BaseViewModel Recipient
      {
        get { return _viewModelReciever; }
      }

      public object Action
      {
        get { return _objAction; }
        set { _objAction = value; }
      }

      public Func<object, TMessage, bool> GetAction<TMessage>() where TMessage : IParameter
      {
        return _objAction as Func<object, TMessage, bool>;
      }
    }

    internal ModelMediator()
    {
      _dictListeners = new Dictionary<Type, List<Receiver>>();
    }

    /// <summary>
    /// Registering the same view model again for the same message type reuses its receiver and
    /// replaces the handler, so each model has at most one handler per type.
    /// </summary>
    public void Register<TMessage>(BaseViewModel viewModelReciever, Func<object, TMessage, bool> funcAction) where TMessage : IParameter
    {
      if (viewModelReciever == null)
        return;

      var _type = typeof(TMessage);
      List<Receiver> _lstTargets;

      if (!_dictListeners.TryGetValue(_type, out _lstTargets))
      {
        _lstTargets = new List<Receiver>(2);
        _dictListeners.Add(_type, _lstTargets);
      }

      var receiver = AddRecipient(_lstTargets, viewModelReciever);

      receiver.Action = funcAction;
    }

    /// <summary>
    /// Removes the model from every message type, not only one.
    /// </summary>
    public void UnRegister(BaseViewModel viewModelReciever)
    {
      if (viewModelReciever == null)
        return;

      // Empty keys are collected first and removed after the loop, because changing a Dictionary
      // while enumerating it throws InvalidOperationException.
      var dicRemovals = new Queue<Type>();

      foreach (var _pair in _dictListeners)
      {
        RemoveRecipient(_pair.Value, viewModelReciever);

        if (_pair.Value.Count == 0)
        {
          dicRemovals.Enqueue(_pair.Key);
        }
      }

      // Remove any dictionary entries that have no more receivers.
      while (dicRemovals.Count > 0)
        _dictListeners.Remove(dicRemovals.Dequeue());
    }

    public bool SendOne<TMessage>(BaseViewModel viewModelSender, TMessage message) where TMessage : IParameter
    {
      var _recieverType = typeof(TMessage);
      List<Receiver> targetsList;

      if (_dictListeners.TryGetValue(_recieverType, out targetsList))
      {
        Func<object, TMessage, bool> recipientAction = null;
        // Iterating over a copy lets a handler register or unregister receivers during dispatch
        // without breaking the loop.
        targetsList = new List<Receiver>(targetsList);
        for (var i = 0; i < targetsList.Count; i++)
        {
          recipientAction = targetsList[i].GetAction<TMessage>();
          if (recipientAction != null)
          {
            // Receivers are inserted at the front, so the most recently registered one is tried
            // first and can stop delivery to the rest.
            if (recipientAction(viewModelSender, message))
              return true;
          }
        }
      }
      return false;
    }

    public bool SendOne<TMessage>(BaseViewModel viewModelSender, Func<TMessage> funcCreateMsg) where TMessage : IParameter
    {
      var _recieverType = typeof(TMessage);
      List<Receiver> targetsList;

      if (_dictListeners.TryGetValue(_recieverType, out targetsList))
      {
        Func<object, TMessage, bool> recipientAction = null;
        TMessage message = default(TMessage);
        targetsList = new List<Receiver>(targetsList);
        for (var i = 0; i < targetsList.Count; i++)
        {
          recipientAction = targetsList[i].GetAction<TMessage>();
          if (recipientAction != null)
          {
            // The message is built on the first receiver with a handler and then reused; if no
            // receiver has one, the factory is never called.
            if (object.Equals(message, default(TMessage)))
              message = funcCreateMsg();
            if (recipientAction(viewModelSender, message))
              return true;
          }
        }
      }
      return false;
    }

    /// <summary>
    /// Every handler runs whatever earlier ones return; e.g. three handlers returning true, false
    /// and true give 2.
    /// </summary>
    public int SendAll<TMessage>(BaseViewModel viewModelSender, TMessage message) where TMessage : IParameter
    {
      var _iCount = 0;
      var _recieverType = typeof(TMessage);
      List<Receiver> targetsList;

      if (_dictListeners.TryGetValue(_recieverType, out targetsList))
      {
        targetsList = new List<Receiver>(targetsList);
        for (var i = 0; i < targetsList.Count; i++)
        {
          var recipientAction = targetsList[i].GetAction<TMessage>();
          if (recipientAction != null)
          {
            if (recipientAction(viewModelSender, message))
              _iCount++;
          }
        }
      }
      return _iCount;
    }

    /// <summary>
    /// Same counting as the message overload, with the message built lazily as in the factory
    /// SendOne.
    /// </summary>
    public int SendAll<TMessage>(BaseViewModel viewModelSender, Func<TMessage> funcCreateMsg) where TMessage : IParameter
    {
      var _iCount = 0;
      var _recieverType = typeof(TMessage);
      List<Receiver> targetsList;

      if (_dictListeners.TryGetValue(_recieverType, out targetsList))
      {
        Func<object, TMessage, bool> recipientAction = null;
        TMessage message = default(TMessage);
        targetsList = new List<Receiver>(targetsList);
        for (var i = 0; i < targetsList.Count; i++)
        {
          recipientAction = targetsList[i].GetAction<TMessage>();
          if (recipientAction != null)
          {
            if (object.Equals(message, default(TMessage)))
              message = funcCreateMsg();
            if (recipientAction(viewModelSender, message))
              _iCount++;
          }
        }
      }
      return _iCount;
    }

    /// <summary>
    /// Drops every message type and receiver at once; the mediator stays usable for new
    /// registrations.
    /// </summary>
    public void UnRegisterAll()
    {
      _dictListeners.Clear();
    }

    /// <summary>
    /// Matches by reference, returning the existing receiver if present; a new receiver goes to
    /// index 0, which sets the newest-first dispatch order.
    /// </summary>
    private Receiver AddRecipient(List<Receiver> listTargets, BaseViewModel viewModelReciever)
    {
      for (var i = 0; i < listTargets.Count; i++)
      {
        var _Reciever = listTargets[i];
        if (_Reciever.Recipient == viewModelReciever)
        {
          return _Reciever;
        }
      }

      var receiver = new Receiver(viewModelReciever);
      listTargets.Insert(0, receiver);

      return receiver;
    }

    /// <summary>
    /// Removes at most one entry, which is enough because AddRecipient never adds the same model
    /// twice to a list.
    /// </summary>
    private void RemoveRecipient(List<Receiver> listTargets, object viewModelReciever)
    {
      for (var i = 0; i < listTargets.Count; i++)
      {
        if (listTargets[i].Recipient == viewModelReciever)
        {
          listTargets.RemoveAt(i);
          break;
        }
      }
    }
  }
}
