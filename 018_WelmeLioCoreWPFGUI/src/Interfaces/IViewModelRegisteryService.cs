using System.Collections.Generic;
using System.Windows;
using WelmeLio.Core.Architecture.Interface;
using WelmeLio.Core.MVVM.ViewModel;
using WelmeLio.Core.WPFGUI.Events;
using WelmeLio.Core.WPFGUI.Services.Messenging;

namespace WelmeLio.Core.WPFGUI.Interfaces {


    /// <summary>Defines a view model registy,  - Should hold all theviewmodels in a context we can then use this for viewmodel and view linking and data communication</summary>
    public interface IViewModelRegisteryService : IService {
        /// <summary>
        /// Is an event that is invoked when the state of a view changes.
        /// </summary>
        /// <returns></returns>
        event ViewStateEventDelegate ViewStateChanged;

        /// <summary>
        /// Gets the model mediator collection
        /// </summary>
        /// <value>
        /// The model mediator.
        /// </value>
        ModelMediatorCollection ModelMediator {
            // There is no setter, so callers use the single collection owned by the registry.
            get;
        }

        /// <summary>
        /// Locates the model of the base view model.
        /// <para>The instance of the model must be registered here.</para>
        /// </summary>
        /// <typeparam name="TModel">The type of model the base view model should be.</typeparam>
        /// <param name="viewModelSender">The view model making the call.</param>
        /// <returns>Returns the model if one found of <typeparamref name="TModel"/> type asocated with that view model instance.</returns>
        TModel LocateViewModel<TModel>(BaseViewModel viewModelSender) where TModel : class;

        /// <summary>
        /// Iterates the view models.
        /// </summary>
        /// <typeparam name="TModel">The type of model to find.</typeparam>
        /// <param name="viewModelSender">The view model instance making the call.</param>
        /// <returns>An <see cref="IEnumerable{T}"/> which is of <typeparamref name="TModel"/> type by view.</returns>
        IEnumerable<TModel> IterateViewModels<TModel>(BaseViewModel viewModelSender) where TModel : class;

        /// <summary>
        /// Finds the first view of a <see cref="UIElement" /> view type linked to a view model.
        /// </summary>
        /// <typeparam name="TView">Is a <see cref="FrameworkElement" /></typeparam>
        /// <param name="viewModelInstance">The view model instance making the call.</param>
        /// <returns>Returns the first instance of the view of type <typeparamref name="TView" /></returns>
        TView FindModelsView<TView>(BaseViewModel viewModelInstance) where TView : FrameworkElement;
    }
}
