/*
 * Contract for a disposable presenter that links to a parent presenter, reports whether it is
 * closing, and closes with an optional result.
 */
using System;

namespace WelmeLio.Core.MVVM.EntityRelationship.Interface
{
  public interface IPresenter : IDisposable
  {
    IPresenter ParentPresenter { get; }
    bool IsClosing { get; }
    void Close(bool? result = null);
  }
}
