using WelmeLio.Core.MVVM.EntityRelationship.Implimentation;
using WelmeLio.Core.MVVM.EntityRelationship.Interface;
using WelmeLio.Core.MVVM.EntityRelationship.Service;
using WelmeLio.Core.WPFGUI.EntityRelationship.Implimentation;
using WelmeLio.Windows.API.Helper;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace WelmeLio.Core.WPFGUI.Services
{
    // Produces a mapping between ViewModel and View for desktop applications
    public class ViewManagerDesktopService : IViewManagerService, IDisposable
    {
        // Data for a view of a given type
        private class ViewData
        {
            /// <summary>
            /// Only used for the compatibility check on an existing DataContext; never used as a
            /// dictionary key here.
            /// </summary>
            private readonly Type _typeViewModel;
            private readonly Type _typeView;
            /// <summary>
            /// Set only by the three-type Register; when present it replaces the DataContext type
            /// check in CreateViewFromInstance.
            /// </summary>
            private Action<object, object> _objAction;

            public ViewData(Type typeViewModel, Type objViewType)
            {
                _typeView = objViewType;
                _typeViewModel = typeViewModel;
            }

            public ViewData(Type typeViewModel, Type objViewType, Action<object, object> objAction)
            {
                _typeViewModel = typeViewModel;
                _typeView = objViewType;
                _objAction = objAction;
            }

            public Type ViewType { get { return _typeView; } }
            public Action<object, object> Action { get { return _objAction; } set { _objAction = value; } }

            // Generates the view using default constructor
            public FrameworkElement CreateViewFromType(Type typeDataContext)
            {
                // Null when the registered view type is not a FrameworkElement, in which case no
                // DataContext is set and null is returned.
                FrameworkElement frameworkElement;

                // Create the view
                frameworkElement = CreateViewElement();

                if (frameworkElement != null)
                {
                    // Has no data context?
                    if (frameworkElement.DataContext == null)
                    {
                        // Needs a public parameterless constructor on the view model type,
                        // otherwise Activator throws.
                        frameworkElement.DataContext = Activator.CreateInstance(typeDataContext);
                    }
                    else
                    {
                        // Check the DataContext is compatible with the ViewModel
                        Type typeFound = frameworkElement.DataContext.GetType();

                        // If we are expecting a given interface, then a class that implements
                        // that interface can safely be assigned. Otherwise we are expecting
                        // a super class so a class that extends the super class is fine too.
                        // Walk the full type hierarchy checking if the child can be assigned
                        // to the parent class/interface.
                        if (!_typeViewModel.IsAssignableFrom(typeFound))
                        {
                            string strFound = typeFound.Name;
                            // The message names the requested type, while the check itself uses
                            // the registered view model type.
                            string strChild = typeDataContext.Name;
                            string strView = _typeView.Name;
                            string strMessage = $"View {strView} has an existing data context of {strFound} but {strChild} was needed.";
                            throw new ArgumentException(strMessage);
                        }
                    }
                }

                return frameworkElement;
            }

            // Uses a specific data context instance
            public FrameworkElement CreateViewFromInstance(object objDataContext)
            {
                FrameworkElement frameworkElement;

                // Create the view
                frameworkElement = CreateViewElement();

                if (frameworkElement != null)
                {
                    // Has no data context?
                    if (frameworkElement.DataContext == null)
                    {
                        frameworkElement.DataContext = objDataContext;
                    }
                    else
                    {
                        // Perform any optional sync
                        if (_objAction != null)
                        {
                            // Receives the view's own DataContext first and the supplied instance
                            // second, so the supplied instance is not attached to the view.
                            _objAction.Invoke(frameworkElement.DataContext, objDataContext);
                        }
                        else
                        {
                            // Check the DataContext is compatible with the ViewModel
                            Type typeFound = frameworkElement.DataContext.GetType();

                            // See above for why we check against the ViewModel type
                            if (!_typeViewModel.IsAssignableFrom(typeFound))
                            {
                                string strFound = typeFound.Name;
                                string strChild = _typeViewModel.Name;
                                string strView = _typeView.Name;
                                string strMessage = $"View {strView} has an existing data context of {strFound} but {strChild} was needed.";
                                throw new ArgumentException(strMessage);
                            }
                        }
                    }
                }

                return frameworkElement;
            }

            // Common code
            private FrameworkElement CreateViewElement()
            {
                // Needs a parameterless view constructor; a type that is not a FrameworkElement
                // gives null instead of an exception.
                return (Activator.CreateInstance(_typeView) as FrameworkElement);
            }
        }

        // Details of an instance of a view
        private class ViewInstance
        {
            private readonly FrameworkElement _frameworkElement;
            /// <summary>
            /// May be null; CallComplete then does nothing.
            /// </summary>
            private readonly Action<object, bool?> _actComplete;

            public ViewInstance(FrameworkElement frameworkElement, Action<object, bool?> objAction)
            {
                _frameworkElement = frameworkElement;
                _actComplete = objAction;
            }

            public FrameworkElement Element { get { return _frameworkElement; } }
            public Action<object, bool?> ActionComplete { get { return _actComplete; } }

            public void CallComplete(object objViewModel, bool? bResult)
            {
                if (_actComplete != null)
                {
                    _actComplete(objViewModel, bResult);
                }
            }
        }

        /// <summary>
        /// Goes up once on each add and once on each removal, so it counts changes rather than live
        /// views.
        /// </summary>
        private int _changeCount;
        /// <summary>
        /// Keyed by view model type, or by model type for the three-type Register; registering
        /// again for the same key replaces the entry.
        /// </summary>
        private Dictionary<Type, ViewData> _dictViewModelMap = new Dictionary<Type, ViewData>();
        /// <summary>
        /// Keyed by DataContext instance, so two windows sharing one instance keep only the last
        /// one added.
        /// </summary>
        private Dictionary<object, ViewInstance> _dictInstanceMap = new Dictionary<object, ViewInstance>();
        #region IDisposable Members

        void IDisposable.Dispose()
        {
            if (_dictInstanceMap != null)
            {
                // Both maps become null after dispose, so any later call that uses them throws
                // NullReferenceException.
                _dictInstanceMap.Clear();
                _dictInstanceMap = null;
            }

            if (_dictViewModelMap != null)
            {
                _dictViewModelMap.Clear();
                _dictViewModelMap = null;
            }
        }

        #endregion

        #region Performance Tracking
        public int ChangeCount => _changeCount;
        #endregion

        public ViewManagerDesktopService()
        {
        }

        // Registers a view model type to a given view type
        public void Register<TViewModel, TView>()
        {
            // Extract the types of View Model and View
            Type typeVM = typeof(TViewModel);
            Type typeV = typeof(TView);

            // The indexer replaces an earlier registration rather than throwing on a duplicate.
            _dictViewModelMap[typeVM] = new ViewData(typeVM, typeV);
        }

        // Registers a model, view model and view to each other along with a custom notify option
        public void Register<TModel, TViewModel, TView>(Action<TViewModel, TModel> objAction)
        {
            // Extract the types of Model, View Model and View
            Type typeModel = typeof(TModel);
            Type typeVM = typeof(TViewModel);
            Type typeV = typeof(TView);

            // Keyed by the model type, so ShowView with a model instance finds this entry through
            // the instance's runtime type.
            _dictViewModelMap[typeModel] = new ViewData(typeVM, typeV,
                new Action<object, object>((vm, m) =>
                {
                    // The casts throw InvalidCastException if the view's DataContext or the
                    // instance does not match the declared types.
                    objAction((TViewModel)vm, (TModel)m);
                })
            );
        }

        // Un-Registers a view model type to a given view type
        public void UnRegister<TViewModel>()
        {
            // Extract the types of View Model
            Type typeVM = typeof(TViewModel);

            // Only removes keys registered by view model type; a key added by model type needs the
            // model type here.
            _dictViewModelMap.Remove(typeVM);
        }

        public TViewModel ShowView<TViewModel>(BaseViewModel viewModelSender) where TViewModel : class
        {
            return ShowView<TViewModel>(viewModelSender, true, null);
        }

        public TViewModel ShowView<TViewModel>(BaseViewModel viewModelSender, Action<TViewModel> actConfigure) where TViewModel : class
        {
            return ShowView<TViewModel>(viewModelSender, true, actConfigure);
        }

        public TViewModel ShowView<TViewModel>(BaseViewModel viewModelSender, bool createVisible) where TViewModel : class
        {
            return ShowView<TViewModel>(viewModelSender, createVisible, null);
        }

        public TViewModel ShowView<TViewModel>(BaseViewModel viewModelSender, bool createVisible, Action<TViewModel> actConfigure) where TViewModel : class
        {
            return ShowView<TViewModel>(viewModelSender, createVisible, actConfigure, null);
        }

        // Locate a view using the view model type and create it without blocking the flow of control
        // Find the view model as part of the creation process
        public TViewModel ShowView<TViewModel>(BaseViewModel viewModelSender, bool createVisible, Action<TViewModel> actConfigure, Action<TViewModel, bool?> actComplete) where TViewModel : class
        {
            TViewModel viewModelInstance = null;
            Type typeVM = typeof(TViewModel);
            ViewData viewData;

            // The lookup uses the exact type, so a derived type does not match a registration for
            // its base.
            if (_dictViewModelMap.TryGetValue(typeVM, out viewData))
            {
                // Create a new view
                if (viewData.CreateViewFromType(typeVM) is Window windowDisplay)
                {
                    // Set the owner to make it a child and stop the app hiding behind
                    windowDisplay.Owner = FindModelsView<Window>(viewModelSender);

                    // Get the optional data model created when the view was created
                    viewModelInstance = windowDisplay.DataContext as TViewModel;

                    // Update the view model with its presenter if provided
                    UpdateViewModelPresenter(windowDisplay, viewModelInstance);

                    // Do any optional ViewModel configuration
                    if ((viewModelInstance != null) && (actConfigure != null))
                    {
                        actConfigure(viewModelInstance);
                    }

                    // Do any final initialise? Either with a complete notification, just the the plain show
                    if ((viewModelInstance != null) && (actComplete != null))
                    {
                        // Registers the window before Show so that Closed is always observed and
                        // the completion runs on close.
                        WindowInitialise(windowDisplay, (vm, m) => actComplete((TViewModel)vm, m));
                    }
                    else
                    {
                        WindowInitialise(windowDisplay, null);
                    }

                    // Show or hidden?
                    if (createVisible)
                    {
                        windowDisplay.Show();
                    }
                    else
                    {
                        // The window is still tracked while hidden, so ActivateView and CloseView
                        // can find it later.
                        windowDisplay.Hide();
                    }

                    windowDisplay.UpdateLayout();
                }
            }
            else
            {
                throw new ArgumentException("No view registered for '" + typeVM.Name + "'.");
            }

            return viewModelInstance;
        }

        // Create an explicit view model for display
        public TViewModel ShowView<TViewModel>(BaseViewModel viewModelSender, TViewModel viewModelInstance)
        {
            return ShowView(viewModelSender, viewModelInstance, null);
        }

        public TViewModel ShowView<TViewModel>(BaseViewModel viewModelSender, TViewModel viewModelInstance, Action<TViewModel, bool?> actComplete)
        {
            // Throws NullReferenceException on a null instance; the runtime type picks the
            // registration, not TViewModel.
            Type typeVM = viewModelInstance.GetType();
            ViewData viewData;

            if (_dictViewModelMap.TryGetValue(typeVM, out viewData))
            {
                // If the view already has a DataContext, the supplied instance is passed to the
                // sync action or type-checked, and the view keeps its own DataContext.
                Window windowDisplay = viewData.CreateViewFromInstance(viewModelInstance) as Window;
                if (windowDisplay != null)
                {
                    // Set the owner to make it a child and stop the app hiding behind
                    windowDisplay.Owner = FindModelsView<Window>(viewModelSender);

                    // Update the view model with its presenter if provided
                    UpdateViewModelPresenter(windowDisplay, viewModelInstance);

                    // Complete?
                    if (actComplete != null)
                    {
                        WindowInitialise(windowDisplay, (vm, m) => actComplete((TViewModel)vm, m));
                    }
                    else
                    {
                        WindowInitialise(windowDisplay, null);
                    }

                    windowDisplay.Show();
                }
            }
            else
            {
                throw new ArgumentException("No view registered for '" + typeVM.Name + "'.");
            }

            return viewModelInstance;
        }

        // Finds all the instances of a view and brings it to the front
        // Returns the number of views brought forward
        public int ActivateView<TViewModel>(Action<TViewModel> actUpdate = null) where TViewModel : class
        {
            // Matches are collected first because closing or activating can change the dictionary
            // during enumeration.
            List<Window> lstFound = new List<Window>();

            // Iterate through the cache of view model and views of all kinds
            foreach (KeyValuePair<object, ViewInstance> kvp in _dictInstanceMap)
            {
                // Is this one of the types we are checking for?
                if (kvp.Key is TViewModel objVM)
                {
                    // A key matches by runtime type, so subclasses of TViewModel are included.
                    if (kvp.Value.Element is Window window)
                    {
                        lstFound.Add(window);
                    }
                }
            }

            // Activate all views
            foreach (Window window in lstFound)
            {
                // Reads the window's current DataContext, which can differ from the key that
                // matched.
                TViewModel vm = window.DataContext as TViewModel;

                // Perform any optional updates
                if ((vm != null) && (actUpdate != null))
                {
                    actUpdate(vm);
                }

                ActivateWindow(window);
            }

            return lstFound.Count;
        }

        // Activates a view with a given instance
        // Optionally updates the view model instance before activation
        public int ActivateView<TViewModel>(TViewModel viewModelInstance, Action<TViewModel> actUpdate = null) where TViewModel : class
        {
            // Looked up by reference or Equals on the instance; this throws on a null instance.
            if (_dictInstanceMap.TryGetValue(viewModelInstance, out ViewInstance viewInstance))
            {
                if (viewInstance.Element is Window window)
                {
                    TViewModel vm = window.DataContext as TViewModel;

                    // Perform any optional updates
                    if ((vm != null) && (actUpdate != null))
                    {
                        actUpdate(vm);
                    }

                    ActivateWindow(window);
                    return 1;
                }
            }

            return 0;
        }

        // Finds all the instances of a view and closes it
        // Returns the number of views closed
        public int CloseView<TViewModel>(BaseViewModel viewModelSender) where TViewModel : class
        {
            List<Window> lstFound = new List<Window>();

            // Iterate through the cache of view model and views of all kinds
            foreach (KeyValuePair<object, ViewInstance> kvp in _dictInstanceMap)
            {
                // Is this one of the types we are checking for?
                if (kvp.Key is TViewModel objVM)
                {
                    if (kvp.Value.Element is Window window)
                    {
                        lstFound.Add(window);
                    }
                }
            }

            // Close all views
            foreach (Window window in lstFound)
            {
                // Closed fires inside Close and removes the entry, which is why the list is built
                // before closing.
                window.Close();
            }

            return lstFound.Count;
        }

        // Finds the instance of a view and closes it, via an instance of the view model
        // Returns 1 if the view was closed, 0 if not found
        public int CloseView<TViewModel>(BaseViewModel viewModelSender, TViewModel viewModelInstance)
        {
            if (_dictInstanceMap.TryGetValue(viewModelInstance, out ViewInstance viewInstance))
            {
                if (viewInstance.Element is Window window)
                {
                    window.Close();
                    return 1;
                }
            }

            return 0;
        }

        public bool? ShowViewInline<TViewModel>(BaseViewModel viewModelSender) where TViewModel : class
        {
            TViewModel viewModelInstance = null;
            return ShowViewInline<TViewModel>(viewModelSender, null, out viewModelInstance);
        }

        public bool? ShowViewInline<TViewModel>(BaseViewModel viewModelSender, Action<TViewModel> actConfigure) where TViewModel : class
        {
            TViewModel viewModelInstance = null;
            return ShowViewInline<TViewModel>(viewModelSender, actConfigure, out viewModelInstance);
        }

        public bool? ShowViewInline<TViewModel>(BaseViewModel viewModelSender, out TViewModel viewModelInstance) where TViewModel : class
        {
            return ShowViewInline<TViewModel>(viewModelSender, null, out viewModelInstance);
        }

        public bool? ShowViewInline<TViewModel>(BaseViewModel viewModelSender, Action<TViewModel> actConfigure, out TViewModel viewModelInstance) where TViewModel : class
        {
            Type typeVM = typeof(TViewModel);
            viewModelInstance = null;
            ViewData viewData;

            if (_dictViewModelMap.TryGetValue(typeVM, out viewData))
            {
                // Returns false further down when the view is not a Window; it throws only when no
                // registration exists.
                Window windowDisplay = viewData.CreateViewFromType(typeVM) as Window;
                if (windowDisplay != null)
                {
                    // Set the owner to make it a child and stop the app hiding behind
                    windowDisplay.Owner = FindModelsView<Window>(viewModelSender);

                    // Get the optional data model created when the view was created
                    viewModelInstance = windowDisplay.DataContext as TViewModel;

                    // Update the view model with its presenter if provided
                    UpdateViewModelPresenter(windowDisplay, viewModelInstance);

                    // Do any optional ViewModel configuration
                    if ((viewModelInstance != null) && (actConfigure != null))
                    {
                        actConfigure(viewModelInstance);
                    }

                    // Initialise without a completion action as we can handle it via the completion event of an inline view
                    WindowInitialise(windowDisplay, null);

                    // Ensure this window is activated and given focus
                    ActivateWindow(windowDisplay);

                    // Display the window
                    return windowDisplay.ShowDialog();
                }
            }
            else
            {
                throw new ArgumentException("No view registered for '" + typeVM.Name + "'.");
            }

            return false;
        }

        // Shows a view from a view model instance, usually constructed indirectly via another view model event
        // This code uses the sender's view as owner to keep the window on top of the current parent window
        // The notification is done indirectly, as we don't know the view models type at compile time
        public bool? ShowViewInline(BaseViewModel viewModelSender, object viewModelInstance)
        {
            // Throws NullReferenceException on a null instance.
            Type typeVM = viewModelInstance.GetType();
            ViewData viewData;

            if (_dictViewModelMap.TryGetValue(typeVM, out viewData))
            {
                Window windowDisplay = viewData.CreateViewFromInstance(viewModelInstance) as Window;
                if (windowDisplay != null)
                {
                    // Set the owner to make it a child and stop the app hiding behind
                    windowDisplay.Owner = FindModelsView<Window>(viewModelSender);

                    // Update the view model with its presenter if provided
                    UpdateViewModelPresenter(windowDisplay, viewModelInstance);

                    // Initialise without a completion action as we can handle it via the completion event of an inline view
                    WindowInitialise(windowDisplay, null);

                    // Ensure this window is activated and given focus
                    ActivateWindow(windowDisplay);

                    // Display the window
                    return windowDisplay.ShowDialog();
                }
            }
            else
            {
                throw new ArgumentException("No view registered for '" + typeVM.Name + "'.");
            }

            return false;
        }

        // Shows an existing view of a view model instance
        // Returns true if an existing view was activated, false otherwise
        public bool ShowViewExisting<TViewModel>(TViewModel viewModelInstance) where TViewModel : class
        {
            // Returns false both when the instance is not tracked and when Activate fails.
            if (_dictInstanceMap.TryGetValue(viewModelInstance, out ViewInstance viewInstance))
            {
                if (viewInstance.Element is Window window)
                {
                    return ActivateWindow(window);
                }
            }

            return false;
        }

        // Finds a view from its view model
        public TViewModel FindView<TViewModel>(Predicate<TViewModel> predFilter) where TViewModel : class
        {
            TViewModel viewModel;

            // Iterate through the cache of view model and views of all kinds
            foreach (KeyValuePair<object, ViewInstance> kvp in _dictInstanceMap)
            {
                // Returns the first match in dictionary order, which is not guaranteed to be
                // creation order.
                viewModel = (kvp.Key as TViewModel);
                if (viewModel != null)
                {
                    if (predFilter(viewModel))
                    {
                        return viewModel;
                    }
                }
            }

            return null;
        }

        // Yields an enumerator of a given view model type
        public IEnumerable<TViewModel> IterateViewModels<TViewModel>() where TViewModel : class
        {
            // Iterate through the cache of view model and views of all kinds
            foreach (KeyValuePair<object, ViewInstance> kvp in _dictInstanceMap)
            {
                // Is this one of the types we are checking for?
                TViewModel viewModel = kvp.Key as TViewModel;
                if (viewModel != null)
                {
                    yield return viewModel;
                }
            }
        }

        // Extracts the view for the view model instance provided
        // Returns null if non is found, used to determine of a view has an owner/parent
        public TView FindModelsView<TView>(object viewModelInstance) where TView : class
        {
            // Fail?
            if (viewModelInstance == null)
            {
                // A null sender gives a null owner, so a top-level window is the normal outcome.
                return null;
            }

            // Iterate through the cache of view instances and extract the owner view
            if (_dictInstanceMap.TryGetValue(viewModelInstance, out ViewInstance viewInstance))
            {
                return viewInstance.Element as TView;
            }

            return null;
        }

        // Create a view from a model instance outside of the standard hierarchy
        public TView CreateViewForModel<TView>(object viewModelInstance)
        {
            // Stays default when the view is null; the view is not tracked or given an owner.
            TView viewModel = default(TView);

            // Extract data type to check our type
            Type typeVM = viewModelInstance.GetType();
            if (_dictViewModelMap.TryGetValue(typeVM, out ViewData viewData))
            {
                FrameworkElement viewFEWindow = null;

                // Create the instance of the view
                viewFEWindow = viewData.CreateViewFromInstance(viewModelInstance);

                if (viewFEWindow != null)
                {
                    // Throws InvalidCastException if TView does not match the created element.
                    viewModel = (TView)(object)viewFEWindow;
                }
            }
            else
            {
                throw new ArgumentException("No view registered for '" + typeVM.Name + "'.");
            }

            return viewModel;
        }

        // Re-initialises a window handling opening and closing
        private void WindowInitialise(Window windowDisplay, Action<object, bool?> actComplete)
        {
            if (windowDisplay == null)
            {
                return;
            }

            // Add model to display mapping to allow sessions to close during session logout
            AddModelView(windowDisplay.DataContext, windowDisplay, actComplete);

            // Detect when the window closes
            windowDisplay.Closed += windowDisplay_Closed;
            // Handlers are attached on every call; WindowClose detaches both.
            windowDisplay.Activated += WindowDisplay_Activated;
        }

        // Update the view model with its presenter
        private void UpdateViewModelPresenter(Window window, object viewModelChild)
        {
            IPresenter presenter = window as IPresenter;
            BaseViewModelPresenter viewModelPresenter = viewModelChild as BaseViewModelPresenter;

            if ((presenter != null) && (viewModelPresenter != null))
            {
                // Stop overriding if already set
                if (viewModelPresenter.Presenter != null)
                {
                    // An existing presenter is kept; ClearViewModelPresenter has to run first to
                    // rebind it.
                    return;
                }
                viewModelPresenter.Presenter = presenter;
            }
        }

        // Clear the view model presenter reference
        private void ClearViewModelPresenter(object viewModelChild)
        {
            if (viewModelChild is BaseViewModelPresenter viewModelPresenter)
            {
                viewModelPresenter.Presenter = null;
            }
        }

        // Window has closed, cleanup
        private void windowDisplay_Closed(object sender, EventArgs e)
        {
            WindowClose(sender as Window);
        }
        // Window has activated
        private void WindowDisplay_Activated(object sender, EventArgs e)
        {
            Window window = sender as Window;
            if (window != null)
            {
                BaseViewModelPresenter viewModelPresenter = window.DataContext as BaseViewModelPresenter;

                if (viewModelPresenter != null)
                {
                    viewModelPresenter.OnViewActivated();
                }
            }
        }
        private void WindowClose(Window windowDisplay)
        {
            if (windowDisplay == null)
            {
                return;
            }

            // Get the parent window if any
            Window windowOwner = windowDisplay.Owner;

            // Clean up
            windowDisplay.Closed -= windowDisplay_Closed;
            windowDisplay.Activated -= WindowDisplay_Activated;

            // Remove from window associustion
            RemoveModelView(windowDisplay, windowDisplay.DialogResult);

            // Activate the parent window, this is done because of AllowsTransparency="True" on our app windows
            // which causes the desktop to show instead of the app
            if (windowOwner != null)
            {
                ActivateWindow(windowOwner);
            }

            // Dispose of ViewModel?
            CheckDispose(windowDisplay);
        }

        // Brings a window to the front and activate it
        private bool ActivateWindow(Window windowDisplay)
        {
            // Ensure window is not minimised
            if (windowDisplay.WindowState == WindowState.Minimized)
            {
                windowDisplay.WindowState = WindowState.Normal;
            }

            // Activates the window and windows connected to it
            bool bResult = windowDisplay.Activate();

            // Dispatch the window to activate it and bring it to focus
            Application.Current.Dispatcher.InvokeAsync(() =>
            {
                // Bring window to the top
                if (windowDisplay.IsLoaded)
                {
                    windowDisplay.Show();
                    ControlHelper.ActivateWindow(windowDisplay);
                }
            },
            System.Windows.Threading.DispatcherPriority.ApplicationIdle);

            return bResult;
        }

        // Associate a view model instance and a view
        private void AddModelView(object viewModelInstance, FrameworkElement viewElement, Action<object, bool?> actComplete)
        {
            // Replaces any entry for the same instance without running its completion action.
            _dictInstanceMap[viewModelInstance] = new ViewInstance(viewElement, actComplete);
            _changeCount++;
        }

        // Removes a view and all associated view model assoications
        private void RemoveModelView(Window viewElement, bool? bResult)
        {
            // Matched by window, so every key that points at this window is removed.
            List<object> lstRemove = _dictInstanceMap.Where(kvp => Equals(kvp.Value.Element, viewElement)).Select(kvp => kvp.Key).ToList();
            // The view model is disposed after the completion actions run, so those actions
            // can still read its results.
            object dataContext = viewElement.DataContext;
            viewElement.DataContext = null;

            foreach (object obj in lstRemove)
            {
                // Call the optional completion action
                if (_dictInstanceMap.TryGetValue(obj, out ViewInstance viewInstance))
                {
                    viewInstance.CallComplete(obj, bResult);
                    _dictInstanceMap.Remove(obj);
                    _changeCount++;
                }
            }

            CheckDispose(dataContext);
        }

        // Disposable support
        private void CheckDispose(object obj)
        {
            if (obj is IDisposable disposable)
            {
                disposable.Dispose();
            }
        }
    }
}
