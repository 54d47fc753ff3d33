using System;
using WelmeLio.Core.MVVM.EntityRelationship.Interface;

namespace WelmeLio.Core.MVVM.EntityRelationship.Helper {
    /// <summary>
    /// Extension helpers that walk the ParentViewModel chain and send messages through the mediator
    /// of the nearest IViewModelMain.
    /// </summary>
    public static class ModelHelper {

        /// <summary>
        /// finds your neighboor in the same parent scope and messages it directly
        /// </summary>
        public static bool SendMessageScopeOne<TMessage>(this IViewModel viewModel, TMessage message)
            where TMessage : class {

            // The search starts at the view-model itself, so an IViewModelMain sends through its
            // own mediator. With no IViewModelMain in the chain, nothing is sent and false is
            // returned.
            var viewModelMain = viewModel.FindParent<IViewModelMain>();

            if (viewModelMain != null) {
                return viewModelMain.Mediator.SendOne(viewModelMain, message);
            }

            return false;
        }

        /// <summary>
        /// finds your neighboor in the same parent scope and messages it directly
        /// </summary>
        public static bool SendMessageScopeOne<TMessage>(this IViewModel viewModel, Func<TMessage> createMessage)
           where TMessage : class {

            var viewModelMain = viewModel.FindParent<IViewModelMain>();

            if (viewModelMain != null) {
                // The factory is handed to the mediator rather than invoked here, so no message is
                // built when there is no main view-model.
                return viewModelMain.Mediator.SendOne(viewModelMain, createMessage);
            }

            return false;
        }

        /// <summary>
        /// finds your neighboor in the same parent scope and messages it directly
        /// </summary>
        public static int SendMessageScopeAll<TMessage>(this IViewModel viewModel, TMessage message)
            where TMessage : class {

            // Returns the count reported by SendAll, or 0 when the chain holds no IViewModelMain.
            var viewModelMain = viewModel.FindParent<IViewModelMain>();

            if (viewModelMain != null) {
                return viewModelMain.Mediator.SendAll(viewModelMain, message);
            }

            return 0;
        }

        /// <summary>
        /// finds your neighboor in the same parent scope and messages it directly
        /// </summary>
        public static int SendMessageScopeAll<TMessage>(this IViewModel viewModel, Func<TMessage> createMessage)
            where TMessage : class {

            var viewModelMain = viewModel.FindParent<IViewModelMain>();

            if (viewModelMain != null) {
                // Like the overload above, but the mediator receives the factory instead of a
                // built message.
                return viewModelMain.Mediator.SendAll(viewModelMain, createMessage);
            }

            return 0;
        }

        /// <summary>
        /// returns the first instance
        /// TViewModel : IViewModel How To Generic extension method - STILLSMALL
        /// http://stackoverflow.com/questions/13099814/how-to-generic-extension-method
        /// </summary>
        /// <remarks>
        /// http://programmers.stackexchange.com/questions/177428/is-returning-null-bad-design
        /// returning default(class) is valid as it represents a valid 
        /// argument, but does not guarentee a successful method execution
        /// </remarks>
        public static TProperty FindParentProperty<TViewModel, TProperty>(this IViewModel viewModel, Func<TViewModel, TProperty> funcGetter)
            where TViewModel : class, IViewModel
            where TProperty : class {

            TViewModel viewModelSearch;

            // Walks from the view-model itself up to the root. A match whose getter returns null
            // does not stop the walk. For example, if the child's getter gives null, the
            // grandparent's value is returned.
            for (IViewModel viewModelCurrent = viewModel; viewModelCurrent != null; viewModelCurrent = viewModelCurrent.ParentViewModel) {
                viewModelSearch = viewModelCurrent as TViewModel;
                if (viewModelSearch != null) {
                    //  target whicheven property
                    var test = funcGetter.Invoke(viewModelSearch);
                    if (test != null) {
                        return test;
                    }
                }
            }
            // Null when no view-model in the chain yields a non-null value.
            return default(TProperty);
        }

        /// <summary>
        /// allows you post function scope to 
        /// filter the view models expected
        /// (special case)
        /// </summary>
        public static TViewModel FindParent<TViewModel>(this IViewModel viewModel, Func<TViewModel, bool> funcFilter)
            where TViewModel : class, IViewModel {

            TViewModel viewModelResult;

            // The filter is called only for entries of type TViewModel, and the nearest one that
            // passes is returned.
            for (IViewModel viewModelCurrent = viewModel; viewModelCurrent != null; viewModelCurrent = viewModelCurrent.ParentViewModel) {
                viewModelResult = viewModelCurrent as TViewModel;
                if (viewModelResult != null) {
                    if (funcFilter.Invoke(viewModelResult)) {
                        return viewModelResult;
                    }
                }
            }
            return default(TViewModel);
        }

        /// <summary>
        /// returns the first instance
        /// TViewModel : IViewModel How To Generic extension method - STILLSMALL
        /// http://stackoverflow.com/questions/13099814/how-to-generic-extension-method
        /// </summary>
        /// <remarks>
        /// http://programmers.stackexchange.com/questions/177428/is-returning-null-bad-design
        /// returning default(class) is valid as it represents a valid 
        /// argument, but does not guarentee a successful method execution
        /// </remarks>
        public static TViewModel FindParent<TViewModel>(this IViewModel viewModel)
            where TViewModel : class, IViewModel {

            TViewModel viewModelResult;

            // Nearest first, and the view-model itself counts if it is a TViewModel. The chain
            // must end at a null ParentViewModel, or this loop does not end.
            for (IViewModel viewModelCurrent = viewModel; viewModelCurrent != null; viewModelCurrent = viewModelCurrent.ParentViewModel) {
                viewModelResult = viewModelCurrent as TViewModel;
                if (viewModelResult != null) {
                    return viewModelResult;
                }
            }
            // Null when no ancestor has the requested type.
            return default(TViewModel);
        }
    }
}
