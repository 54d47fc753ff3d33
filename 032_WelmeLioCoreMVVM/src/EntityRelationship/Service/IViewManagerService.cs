using WelmeLio.Core.Architecture.Interface;
using WelmeLio.Core.MVVM.EntityRelationship.Implimentation;
using System;
using System.Collections.Generic;

namespace WelmeLio.Core.MVVM.EntityRelationship.Service
{
  /// <summary>
  /// Primary view service class that Creates, Manages Lifetime, Distroys
  /// and will modifie and Configure their respected Content and Views.
  /// </summary>
  public interface IViewManagerService : IService
  { 
    /// <summary>
    /// Returns the current Change Modification Count
    /// on the Views Models, Incremented everytime a Change
    /// is made to a Generic that Holds an ModelMediator.
    /// </summary>
    int ChangeCount { get; }

    /// <summary>
    /// Registers a ViewModel and View with this manager class to be
    /// shared and displayed without a need to have two references to
    /// connect them and reduce memory leaks if their IViewModelMain.
    /// </summary>
    /// <typeparam name="TViewModel">View Model to be Registered</typeparam>
    /// <typeparam name="TView">View to be Attached to ViewModel.DataContext</typeparam>
    void Register<TViewModel, TView>();
    
    /// <summary>
    /// Register a view along with a Model to Insert to its DataContext.
    /// This is to allow inline content to be localised to avoid having
    /// dupulicated Window entities, when only the content is different
    /// and the end result is feed into the original start point.
    /// </summary>
    /// <typeparam name="TModel">Model to Feed into ViewModel</typeparam>
    /// <typeparam name="TViewModel">View Model to be Registered</typeparam>
    /// <typeparam name="TView">View to be Attached to ViewModel.DataContext</typeparam>
    /// <param name="objAction">Action to Insert Model into ViewModel.Model</param>
    void Register<TModel, TViewModel, TView>(Action<TViewModel, TModel> objAction );

    /// <summary>
    /// Unregister a View and ViewModel from this Service Class.
    /// </summary>
    /// <typeparam name="TViewModel">View Model to be UnRegistered</typeparam>
    void UnRegister<TViewModel>();

    /// <summary>
    /// Displays a Window/View for a given ViewModel.
    /// </summary>
    /// <typeparam name="TViewModel">Type of ViewModel to Show.</typeparam>
    /// <param name="viewModelSender">Parent View Model Caller.</param>
    /// <returns>New View Model created.</returns>
    TViewModel ShowView<TViewModel>(BaseViewModel viewModelSender)
      where TViewModel : class;

    /// <summary>
    /// Displays a Window/View for a given ViewModel.
    /// </summary>
    /// <typeparam name="TViewModel">Type of ViewModel to Show.</typeparam>
    /// <param name="viewModelSender">Parent View Model Caller.</param>
    /// <param name="actConfigure">Configure the View Modal Before presenting.</param>
    /// <returns>New View Model created.</returns>
    TViewModel ShowView<TViewModel>(BaseViewModel viewModelSender, Action<TViewModel> actConfigure)
      where TViewModel : class;

    /// <summary>
    /// Displays a Window/View for a given ViewModel.
    /// </summary>
    /// <typeparam name="TViewModel">Type of ViewModel to Show.</typeparam>
    /// <param name="viewModelSender">Parent View Model Caller.</param>
    /// <param name="createVisible">Should Window be Shown. Always true for ShowDialog.</param>
    /// <returns>New View Model created.</returns>
    TViewModel ShowView<TViewModel>(BaseViewModel viewModelSender, bool createVisible)
      where TViewModel : class;

    /// <summary>
    /// Displays a Window/View for a given ViewModel.
    /// </summary>
    /// <typeparam name="TViewModel">Type of ViewModel to Show.</typeparam>
    /// <param name="viewModelSender">Parent View Model Caller.</param>
    /// <param name="createVisible">Should Window be Shown. Always true for ShowDialog.</param>
    /// <param name="actConfigure">Configure the View Modal Before presenting.</param>
    /// <returns>New View Model created.</returns>
    TViewModel ShowView<TViewModel>(BaseViewModel viewModelSender, bool createVisible, Action<TViewModel> actConfigure)
      where TViewModel : class;

    /// <summary>
    /// Displays a Window/View for a given ViewModel.
    /// </summary>
    /// <typeparam name="TViewModel">Type of ViewModel to Show.</typeparam>
    /// <param name="viewModelSender">Parent View Model Caller.</param>
    /// <param name="createVisible">Should Window be Shown. Always true for ShowDialog.</param>
    /// <param name="actConfigure">Configure the View Modal Before presenting.</param>
    /// <param name="actComplete">Action when Showdialog Completes.</param>
    /// <returns>New View Model created.</returns>
    TViewModel ShowView<TViewModel>(BaseViewModel viewModelSender, bool createVisible, Action<TViewModel> actConfigure, Action<TViewModel, bool?> actComplete)
      where TViewModel : class;

    /// <summary>
    /// Displays a Window/View with a pre-configured View Model Instance.
    /// </summary>
    /// <typeparam name="TViewModel">Type of ViewModel to Show.</typeparam>
    /// <param name="viewModelSender">Parent View Model Caller.</param>
    /// <param name="viewModelInstance">Instance of the View Model to Represent.</param>
    /// <returns>New View Model created.</returns>
    TViewModel ShowView<TViewModel>(BaseViewModel viewModelSender, TViewModel viewModelInstance);

    /// <summary>
    /// Displays a Window/View with a pre-configured View Model Instance.
    /// </summary>
    /// <typeparam name="TViewModel">Type of ViewModel to Show.</typeparam>
    /// <param name="viewModelSender">Parent View Model Caller.</param>
    /// <param name="viewModelInstance">Instance of the View Model to Represent.</param>
    /// <param name="actComplete">Action when Showdialog Completes.</param>
    /// <returns>New View Model created.</returns>
    TViewModel ShowView<TViewModel>(BaseViewModel viewModelSender, TViewModel viewModelInstance, Action<TViewModel, bool?> actComplete);

    /// <summary>
    /// Activates/Updates a given ViewModel and its View.
    /// Will Also throw it infront of other windows if not a model.
    /// </summary>
    /// <typeparam name="TViewModel">Type of ViewModel to be Activated.</typeparam>
    /// <param name="actUpdate">Action to be performed before the Activation.</param>
    /// <returns>Number of Matches Found.</returns>
    int ActivateView<TViewModel>(Action<TViewModel> actUpdate = null)
      where TViewModel : class;

    /// <summary>
    /// Activates/Updates a given ViewModel Instance and its View.
    /// Will Also throw it infront of other windows if not a model.
    /// </summary>
    /// <typeparam name="TViewModel">Type of ViewModel to be Activated.</typeparam>
    /// <param name="viewModelInstance">Instance of the View Model to activate.</param>
    /// <param name="actUpdate">Action to be performed before the Activation.</param>
    int ActivateView<TViewModel>(TViewModel viewModelInstance, Action<TViewModel> actUpdate = null)
      where TViewModel : class;

    /// <summary>
    /// Closes a current View with a Parent ViewModel link for all ViewModels matching.
    /// </summary>
    /// <typeparam name="TViewModel">ViewModel Type to Close.</typeparam>
    /// <param name="viewModelSender">Parent ViewModel to match for Close Type.</param>
    /// <returns>Number of Windows that were Closed.</returns>
    int CloseView<TViewModel>(BaseViewModel viewModelSender)
      where TViewModel : class;

    /// <summary>
    /// Closes a current View with a Parent ViewModel link for a specific model.
    /// </summary>
    /// <typeparam name="TViewModel">ViewModel Type to Close.</typeparam>
    /// <param name="viewModelInstance">Parent ViewModel that must match for instance to Close.</param>
    /// <returns>Number of Windows that were Closed.</returns>
    int CloseView<TViewModel>(BaseViewModel viewModelSender, TViewModel viewModelInstance);

    /// <summary>
    /// Displays a Window/View for a given ViewModel.
    /// </summary>
    /// <typeparam name="TViewModel">Type of ViewModel to be Inlined.</typeparam>
    /// <param name="viewModelSender">Parent View Model Caller.</param>
    /// <returns>Dialog Completion Result.</returns>
    bool? ShowViewInline<TViewModel>(BaseViewModel viewModelSender)
      where TViewModel : class;

    /// <summary>
    /// Displays a Window/View for a given ViewModel.
    /// </summary>
    /// <typeparam name="TViewModel">Type of ViewModel to be Inlined.</typeparam>
    /// <param name="viewModelSender">Parent View Model Caller.</param>
    /// <param name="actConfigure">Configures controlls in ViewModel before Display.</param>
    /// <returns>Dialog Completion Result.</returns>
    bool? ShowViewInline<TViewModel>(BaseViewModel viewModelSender, Action<TViewModel> actConfigure)
      where TViewModel : class;

    /// <summary>
    /// Displays a Window/View for a given ViewModel.
    /// </summary>
    /// <typeparam name="TViewModel">Type of ViewModel to be Inlined.</typeparam>
    /// <param name="viewModelSender">Parent View Model Caller.</param>
    /// <param name="viewModelInstance">Outputs the Instance of the ViewModel that was created.</param>
    bool? ShowViewInline<TViewModel>(BaseViewModel viewModelSender, out TViewModel viewModelInstance)
      where TViewModel : class;

    /// <summary>
    /// Displays a Window/View for a given ViewModel.
    /// </summary>
    /// <typeparam name="TViewModel">Type of ViewModel to be Inlined.</typeparam>
    /// <param name="viewModelSender">Parent View Model Caller.</param>
    /// <param name="actConfigure">Configures controlls in ViewModel before Display.</param>
    /// <param name="viewModelInstance">Outputs the Instance of the ViewModel that was created.</param>
    /// <returns>Dialog Completion Result.</returns>
    bool? ShowViewInline<TViewModel>(BaseViewModel viewModelSender, Action<TViewModel> actConfigure, out TViewModel viewModelInstance)
      where TViewModel : class;

    /// <summary>
    /// Displays a predefined instance of a ViewModel.
    /// </summary>
    /// <param name="viewModelSender">Parent View Model Caller.</param>
    /// <param name="viewModelInstance">ViewModel Instance to Display.</param>
    /// <returns>Dialog Completion Result.</returns>
      bool? ShowViewInline(BaseViewModel viewModelSender, object viewModelInstance);

    /// <summary>
    /// Displays the Window for a given a pre-created/existing Instance.
    /// </summary>
    /// <typeparam name="TViewModel">Type of ViewModel to be inlined.</typeparam>
    /// <param name="viewModelInstance">Instance of the model to display.</param>
    /// <returns>Dialog Completion Result.</returns>
    bool ShowViewExisting<TViewModel>(TViewModel viewModelInstance)
      where TViewModel : class;

    /// <summary>
    /// Finds a View Model Matching the Type and Sort Function.
    /// </summary>
    /// <typeparam name="TViewModel">Type of View Model to Find.</typeparam>
    /// <param name="predFilter">Delegate to match.</param>
    /// <returns>Instance of found View Model.</returns>
    TViewModel FindView<TViewModel>(Predicate<TViewModel> predFilter)
      where TViewModel : class;

    /// <summary>
    /// Iterates instances of a specific View Model Type.
    /// </summary>
    /// <typeparam name="TViewModel">Type of View Model to Iterate</typeparam>
    /// <returns>All View Models of a matching Type.</returns>
    IEnumerable<TViewModel> IterateViewModels<TViewModel>()
      where TViewModel : class;

    /// <summary>
    /// Finds a specific based on its ViewModel Inline Content Instance.
    /// </summary>
    /// <typeparam name="TView">Type of View to be Found.</typeparam>
    /// <param name="viewModelInstance">View Model Instance.</param>
    /// <returns>Found View Instance.</returns>
    TView FindModelsView<TView>(object viewModelInstance)
      where TView : class;

    /// <summary>
    /// Creates a Registered View based on a Content 
    /// Model that has already been filled with Data.
    /// </summary>
    /// <typeparam name="TView">Type of View to be Created.</typeparam>
    /// <param name="viewModelInstance">Instance of the View Model as an Object.</param>
    /// <returns>Created View with the View Model in the Context.</returns>
    TView CreateViewForModel<TView>(object viewModelInstance);
  }
}
