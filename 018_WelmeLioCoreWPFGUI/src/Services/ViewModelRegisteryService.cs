/*
 * Tracks which view models are live by mirroring loaded WPF controls into a tree keyed by view
 * model. A Window whose own DataContext is a BaseViewModel becomes a top-level entry, and other
 * content controls hang under the nearest visual ancestor with a locally set view-model
 * DataContext. The tree's change events drive lifecycle hooks: Registered when an entry is added,
 * and clearing of messenger and mediator registrations before UnRegistering when one is removed.
 * _ControlLoaded, _ControlUnLoaded and each window's Closed event feed the tree, and lookups such
 * as LocateViewModel search only within the caller's root subtree.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using WelmeLio.Core.Architecture.Interface;
using static WelmeLio.Core.Architecture.Mediator;
using WelmeLio.Core.Collections.Constant;
using WelmeLio.Core.Collections.Events;
using WelmeLio.Core.Collections.Interfaces;
using WelmeLio.Core.Collections.TreeKeyed;
using WelmeLio.Core.Collections.TreeKeyed.Events;
using WelmeLio.Core.MVVM.Interface;
using WelmeLio.Core.MVVM.ViewModel;
using WelmeLio.Core.WPFGUI.Events;
using WelmeLio.Core.WPFGUI.Interfaces;
using WelmeLio.Core.WPFGUI.Services.Messenging;

namespace WelmeLio.Core.WPFGUI.Services
{

  public class ViewModelRegisteryService : IDisposable, IViewModelRegisteryService, IService
  {
    private TreeRoot<BaseViewModel, ViewModelInstance> _treeViewModels;
    private ModelMediatorCollection _mediatorCollection;

    public ViewModelRegisteryService()
    {
      _treeViewModels = new TreeRoot<BaseViewModel, ViewModelInstance>();
      // Every add and remove in the tree, at any depth, goes through _treeViewModels_TreeChanged,
      // which runs the view model lifecycle hooks.
      _treeViewModels.TreeChanged += _treeViewModels_TreeChanged;
      _mediatorCollection = new ModelMediatorCollection(this);
    }

    void IDisposable.Dispose()
    {
      if (_treeViewModels != null)
      {
        // The handler is detached before DeleteAll, so clearing the tree here does not reach
        // _treeViewModels_TreeChanged.
        _treeViewModels.TreeChanged -= _treeViewModels_TreeChanged;
        _treeViewModels.Children.DeleteAll();
        _treeViewModels = null;
      }
      if (_mediatorCollection != null)
      {
        _mediatorCollection.RemoveAll();
        _mediatorCollection = null;
      }
    }

    public ModelMediatorCollection ModelMediator
    {
      get { return _mediatorCollection; }
    }

    #region ViewStateChanged event

    private event ViewStateEventDelegate _evntViewStateChanged;

    /// <summary>
    /// Explicit accessors expose the private event so OnViewStateChanged can raise it.
    /// </summary>
    public event ViewStateEventDelegate ViewStateChanged
    {
      add { _evntViewStateChanged += value; }
      remove { _evntViewStateChanged -= value; }
    }

    protected virtual void OnViewStateChanged(IViewModel viewModel, StateChange stateChange)
    {
      if (_evntViewStateChanged != null)
        _evntViewStateChanged(this, new ViewStateEventEventArgs(viewModel, stateChange));
    }

    #endregion ViewStateChanged event

    /// <summary>
    /// Searches the whole subtree of the sender's root, skips the sender itself and returns the
    /// first model castable to TModel, or null.
    /// </summary>
    public TModel LocateViewModel<TModel>(BaseViewModel viewModelSender) where TModel : class
    {
      var _rootLeaf = FindRootModelLeaf(viewModelSender);
      if (_rootLeaf != null)
      {
        foreach (var lstItem in _rootLeaf.AllSubItems(true))
        {
          if (viewModelSender != lstItem.Item.ID)
          {
            var _MatchingModel = lstItem.Item.ID as TModel;
            if (_MatchingModel != null)
              return _MatchingModel;
          }
        }
      }
      return null;
    }

    /// <summary>
    /// As an iterator it runs only when enumerated, and each lookup happens at that time, not at
    /// the call.
    /// </summary>
    public IEnumerable<TModel> IterateViewModels<TModel>(BaseViewModel viewModelSender) where TModel : class
    {
      var _rootLeaf = FindRootModelLeaf(viewModelSender);
      if (_rootLeaf != null)
      {
        foreach (var lstItem in _rootLeaf.AllSubItems(true))
        {
          if (viewModelSender != lstItem.Item.ID)
          {
            var _MatchingModel = lstItem.Item.ID as TModel;
            if (_MatchingModel != null)
              yield return _MatchingModel;
          }
        }
      }
    }


    /// <summary>
    /// Returns null when the model is not in the tree or its element is not a TView.
    /// </summary>
    public TView FindModelsView<TView>(BaseViewModel viewModelInstance) where TView : FrameworkElement
    {
      if (viewModelInstance == null)
        return default(TView);
      var leaf = _treeViewModels.LocateItem(viewModelInstance);
      if (leaf != null)
        return leaf.Item.Element as TView;
      else
        return default(TView);
    }


    /// <summary>
    /// A Window becomes a new top-level entry. Any other control is added only if an ancestor's
    /// model is already in the tree; otherwise the call does nothing.
    /// </summary>
    internal void _ControlLoaded(ContentControl contentControl)
    {
      var _Model = GetModel(contentControl);
      if (_Model != null)
      {
        var _Window = contentControl as Window;
        if (_Window != null)
        {
          // The Closed handler is what removes this entry later; it detaches itself when it runs.
          _treeViewModels.Children.Add(new ViewModelInstance(_Model, _Window));
          _Window.Closed += window_Closed;
        }
        else
        {
          var _ParentControl = FindParentModelElement(contentControl);
          if (_ParentControl != null)
          {
            var _ParentModel = GetModel(_ParentControl);
            // The parent's leaf may be nested at any depth; LocateItem finds it by model.
            var _leaf = _treeViewModels.LocateItem(_ParentModel);
            if (_leaf != null)
            {
              _leaf.Children.Add(new ViewModelInstance(_Model, contentControl));
              OnViewStateChanged(_Model, StateChange.Added);
            }
          }
        }
      }
    }

    /// <summary>
    /// Removeing is raised while the leaf is still in the tree and Removed after it has been
    /// deleted, so listeners can act on either side.
    /// </summary>
    internal void _ControlUnLoaded(ContentControl contentControl)
    {
      var _Model = GetModel(contentControl);
      if (_Model != null)
      {
        var _leaf = _treeViewModels.LocateItem(_Model);
        if (_leaf != null)
        {
          OnViewStateChanged(_leaf.ID, StateChange.Removeing);
          _leaf.Parent.Children.Delete(_leaf.ID);
          OnViewStateChanged(_leaf.ID, StateChange.Removed);
        }
      }
    }

    /// <summary>
    /// Searches only the top-level children, where windows are placed by _ControlLoaded.
    /// </summary>
    private void window_Closed(object sender, EventArgs e)
    {
      var _Window = sender as Window;
      if (_Window != null)
      {
        var _Model = GetModel(sender as DependencyObject);
        if (_Model != null)
        {
          var item = _treeViewModels.Children.Find(_Model);
          if (item != null)
            _treeViewModels.Children.Delete(item.ID);
        }
        _Window.Closed -= window_Closed;
      }
    }

    /// <summary>
    /// Runs for every change in the tree, so removing a leaf this way cleans up registrations for
    /// each model it reaches.
    /// </summary>
    private void _treeViewModels_TreeChanged(TreeRoot<BaseViewModel, ViewModelInstance> sender, TreeChangeEventEventArgs<BaseViewModel, ViewModelInstance> args)
    {
      switch (args.ChangeAction)
      {
        case CollectionChangeAction.Added:
          // args.Index selects the affected child from args.Parent.Children.
          var newLeaf = args.Parent.Children[args.Index];
          if (newLeaf != null)
            newLeaf.Item.ID.Registered();
          break;

        case CollectionChangeAction.Removing:
          var leavingLeaf = args.Parent.Children[args.Index];
          if (leavingLeaf != null)
          {
            // Both the model and its element are cleared from the Messenger, and mediator
            // registrations are dropped before UnRegistering is called.
            Messenger.UnRegister(leavingLeaf.Item.ID);
            Messenger.UnRegister(leavingLeaf.Item.Element);
            _mediatorCollection.UnRegister(leavingLeaf.Item.ID);
            leavingLeaf.Item.ID.UnRegistering();
          }
          break;

        case CollectionChangeAction.Removed:
          // On Removed, args.Index is disposed whenever it is set.
          if (args.Index != null)
            args.Index.Dispose();
          break;
      }
    }

    /// <summary>
    /// ReadLocalValue counts only a DataContext set on the element itself, not one inherited from
    /// above, so the walk stops at the element that owns the model.
    /// </summary>
    private FrameworkElement FindParentModelElement(DependencyObject child)
    {
      //get parent item
      var parentObject = VisualTreeHelper.GetParent(child);

      while (parentObject != null)
      {
        var _elem = parentObject as FrameworkElement;
        if (_elem != null)
        {
          var _Model = _elem.ReadLocalValue(FrameworkElement.DataContextProperty) as BaseViewModel;
          if (_Model != null)
            return _elem;
        }

        parentObject = VisualTreeHelper.GetParent(parentObject);
      }
      return null;
    }

    /// <summary>
    /// Like FindParentModelElement, this ignores an inherited DataContext; the result is null for
    /// non-FrameworkElements or when no view model is set locally.
    /// </summary>
    private BaseViewModel GetModel(DependencyObject dependencyObject)
    {
      var _elem = dependencyObject as FrameworkElement;
      if (_elem != null)
      {
        var _Model = _elem.ReadLocalValue(FrameworkElement.DataContextProperty) as BaseViewModel;
        if (_Model != null)
          return _Model;
      }
      return null;
    }

    /// <summary>
    /// Gives the model at the top of this model's subtree, which ModelMediatorCollection uses as
    /// its mediator key; the result is null if the model is not in the tree.
    /// </summary>
    internal BaseViewModel FindRootModel(BaseViewModel viewModelInstance)
    {
      if (viewModelInstance == null)
        return null;
      var leaf = _treeViewModels.LocateItem(viewModelInstance);
      if (leaf != null)
        return leaf.RootLeaf.ID;
      else
        return null;
    }

    private TreeLeaf<BaseViewModel, ViewModelInstance> FindRootModelLeaf(BaseViewModel viewModelInstance)
    {
      if (viewModelInstance == null)
        return null;
      var leaf = _treeViewModels.LocateItem(viewModelInstance);
      if (leaf != null)
        return leaf.RootLeaf;
      else
        return null;
    }

    /// <summary>
    /// Tree item pairing a view model, which serves as its key, with the element that carries it.
    /// </summary>
    private class ViewModelInstance : IIdenifiable<BaseViewModel>
    {
      private readonly BaseViewModel _viewModel;
      private readonly FrameworkElement _frameworkElement;

      public ViewModelInstance(BaseViewModel viewModel, FrameworkElement frameworkElement)
      {
        _viewModel = viewModel;
        _frameworkElement = frameworkElement;
      }

      #region IIdenifiable<BaseViewModel> Members

      public BaseViewModel ID
      {
        get { return _viewModel; }
      }

      #endregion IIdenifiable<BaseViewModel> Members

      public FrameworkElement Element
      {
        get { return _frameworkElement; }
      }
    }
  }
}
