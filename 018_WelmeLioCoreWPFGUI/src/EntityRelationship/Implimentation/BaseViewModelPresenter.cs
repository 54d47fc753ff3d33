/*
 * Base for main view models that are attached to a presenter and own a message mediator created on
 * first use. It adds hooks around presenter changes and helpers that run work on the application's
 * UI dispatcher.
 */
using System;
using System.Windows;
using System.Windows.Threading;
using WelmeLio.Core.Architecture.EntityRelationship;
using WelmeLio.Core.Architecture.EntityRelationship.Resources;
using ModelMediator = WelmeLio.Core.Architecture.ZoneManager.Resources.ModelMediator;
using WelmeLio.Core.Architecture.Interface;
using WelmeLio.Core.MVVM.EntityRelationship.Implimentation;
using WelmeLio.Core.MVVM.EntityRelationship.Interface;

namespace WelmeLio.Core.WPFGUI.EntityRelationship.Implimentation
{
	public abstract class BaseViewModelPresenter : BaseViewModel, IViewModelMain
	{
		private IPresenter _presenter;
		private ModelMediator? _modelMediator;

		protected BaseViewModelPresenter()
		{
		}

		protected BaseViewModelPresenter(IViewModel parentViewModel)
			: base(parentViewModel)
		{
		}

		protected override void DisposeObject()
		{
			// Clearing the presenter runs the change hooks, if a presenter was set, before the
			// mediator is disposed.
			Presenter = null;

			if (_modelMediator != null)
			{
				_modelMediator.InternalDispose();
				_modelMediator = null;
			}

			base.DisposeObject();
		}

		public IPresenter Presenter
		{
			get => _presenter;
			protected internal set
			{
				// Setting the same presenter again runs no hooks. OnPresenterChanging still sees
				// the old value, and OnPresenterChanged sees the new one.
				if (!Equals(_presenter, value))
				{
					OnPresenterChanging();

					if (_presenter != null)
					{
						_presenter = null;
					}

					_presenter = value;

					OnPresenterChanged();
				}
			}
		}

		/// <summary>
		/// The mediator is created on first access through the interface, and DisposeObject
		/// disposes it only if it was created.
		/// </summary>
		ModelMediator IViewModelMain.Mediator => _modelMediator ??= new ModelMediator();

		protected virtual void OnPresenterChanging()
		{
		}

		protected virtual void OnPresenterChanged()
		{
		}

		protected internal virtual void OnViewActivated()
		{
		}

		protected Action<Action> MakeUIThreadDelegateSync()
		{
			return action =>
			{
				Dispatcher dispatcher = Application.Current.Dispatcher;

				if (dispatcher.CheckAccess())
				{
					action();
				}
				else
				{
					dispatcher.Invoke(action);
				}
			};
		}

		/// <summary>
		/// When already on the UI thread the action runs inline, so callers cannot rely on it being
		/// deferred; from other threads it is queued without waiting.
		/// </summary>
		protected Action<Action> MakeUIThreadDelegateAsync()
		{
			return action =>
			{
				Dispatcher dispatcher = Application.Current.Dispatcher;

				if (dispatcher.CheckAccess())
				{
					action();
				}
				else
				{
					dispatcher.BeginInvoke(action);
				}
			};
		}

		/// <summary>
		/// Unlike the delegates above, this always queues the callback with the tracker as its
		/// argument, even on the UI thread, and silently drops the callback when there is no
		/// dispatcher.
		/// </summary>
		protected void ThreadSafeHandler<T>(Action<ITracker<T>> actionCallback, ITracker<T> tracker)
		{
			Dispatcher? dispatcher = Application.Current.Dispatcher;
			if (dispatcher == null)
			{
				return;
			}

			Delegate actionInvoke = actionCallback;
			Application.Current.Dispatcher.BeginInvoke(actionInvoke, tracker);
		}
	}
}
