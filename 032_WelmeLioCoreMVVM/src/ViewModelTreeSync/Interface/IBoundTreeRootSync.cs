/*
 * Root of a tree keyed by TID over ITreeItem models. It adds tree change and leaf-opening events,
 * plus a Load that takes a sequence of models and an action with two TModel parameters.
 */
using WelmeLio.Core.Collections.Tree.Record.Interface;
using WelmeLio.Core.MVVM.ViewModel.Interfaces;
using WelmeLio.Core.MVVM.ViewModelTreeSync.Events;
using System;
using System.Collections.Generic;

namespace WelmeLio.Core.MVVM.ViewModelTreeSync.Interface
{
  public interface IBoundTreeRootSync<TID, TModel> : IBoundTreeNodeSync<TID, TModel>
    where TModel : ITreeItem<TID>
  {
    event BoundTreeSyncChangeEventDelegate<TID, TModel> TreeChanged;
    event BoundTreeLeafSyncOpeningEventDelegate<TID, TModel> TreeLeafOpening;

    void Load(IEnumerable<TModel> enumItems, Action<TModel, TModel> actionUpdate);
  }
}
