/*
 * Routes messages from a view model up through a chain of presenters to the mediators of their
 * main view models, and finally to the application mediator. The start is the nearest
 * IViewModelMain found by walking ParentViewModel from the sender itself. Its Presenter, and then
 * each ParentPresenter, is checked for a DataContext that is an IViewModelMain. The One variant
 * stops at the first mediator that accepts the message, while the All variant adds up the
 * deliveries from every level.
 */
using System.Windows;
using WelmeLio.Core.Architecture.EntityRelationship;
using WelmeLio.Core.MVVM.EntityRelationship.Interface;

namespace WelmeLio.Core.WPFGUI.EntityRelationship.Helper
{
	public static class ModelHelper
	{
		public static bool SendMessageBubbleOne<TMessage>(this IViewModel viewModel, TMessage message,
			bool includeApplication = true)
		{
			var containerViewModel = FindParent<IViewModelMain>(viewModel);
			IPresenter? presenter = containerViewModel?.Presenter;

			while (presenter != null)
			{
				containerViewModel = ResolveContext(presenter);
				if (containerViewModel != null)
				{
					// A presenter whose DataContext is not a main view model is skipped; the walk
					// does not end there.
					if (containerViewModel.Mediator.SendOne<TMessage>(viewModel, message))
					{
						return true;
					}
				}

				presenter = presenter.ParentPresenter;
			}

			return includeApplication && ApplicationInstance.Current.Mediator.SendOne(viewModel, message);
		}

		public static int SendMessageBubbleAll<TMessage>(this IViewModel viewModel, TMessage message,
			bool includeApplication = true)
		{
			var containerViewModel = FindParent<IViewModelMain>(viewModel);
			IPresenter? presenter = containerViewModel?.Presenter;

			int total = 0;

			while (presenter != null)
			{
				containerViewModel = ResolveContext(presenter);
				if (containerViewModel != null)
				{
					// For example, deliveries of 2 and 1 on two presenter levels, plus 3 at
					// application level, return 6.
					total += containerViewModel.Mediator.SendAll(viewModel, message);
				}

				presenter = presenter.ParentPresenter;
			}

			if (includeApplication)
			{
				total += ApplicationInstance.Current.Mediator.SendAll(viewModel, message);
			}

			return total;
		}

		public static IViewModelMain? ResolveContext(this FrameworkElement uiElement)
		{
			if (uiElement == null)
			{
				return null;
			}

			// Unlike the private overload, this accepts any IViewModel context and walks up from
			// it to the nearest IViewModelMain.
			if (uiElement.DataContext is IViewModel vm)
			{
				return vm.FindParent<IViewModelMain>();
			}

			return null;
		}

		public static TViewModel? FindParentPresenterWith<TViewModel>(this IPresenter presenter)
			where TViewModel : class, IViewModelMain
		{
			// Each match overwrites found, so the result is the match farthest up the presenter
			// chain, not the nearest one. ResolveContext here binds to the private IPresenter
			// overload.
			TViewModel? found = null;
			for (IPresenter? curr = presenter; curr != null; curr = curr.ParentPresenter)
			{
				if (ResolveContext(curr) is TViewModel viewModel)
				{
					found = viewModel;
				}
			}

			return found;
		}

		private static TViewModel? FindParent<TViewModel>(this IViewModel viewModel)
			where TViewModel : class, IViewModel
		{
			for (IViewModel? curr = viewModel; curr != null; curr = curr.ParentViewModel)
			{
				if (curr is TViewModel found)
				{
					return found;
				}
			}

			return null;
		}

		private static IViewModelMain? ResolveContext(IPresenter presenter)
		{
			return (presenter as FrameworkElement)?.DataContext as IViewModelMain;
		}
	}
}
