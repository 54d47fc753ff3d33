using System;
using WelmeLio.Core.Common;
using WelmeLio.Core.MVVM.Interface;

namespace WelmeLio.Core.MVVM.ViewModel
{
   /// <summary>
   ///  Base view model used for all MVVM view models
   /// </summary>
   ///
   public abstract class BaseViewModel : NotificationObject, IViewModel, IDisposable
   {
      #region Destruction

      /// <summary>
      ///   Finalizer
      /// </summary>
      ~BaseViewModel()
      {
         // Passes false, so DisposeObject is not run from the finalizer and only the disposed flag
         // is set.
         Dispose(false);
      }

      #endregion


      #region Public Methods

      /// <summary>
      /// This method is called by the Dispose method to handle the
      /// real work of disposing the derived class. Any code that
      /// would normally be placed in a public override void Dispose()
      /// method should be in this method.  An override of this
      /// method should always call the base class to Dispose of
      /// its resources.
      /// </summary>
      protected virtual void DisposeObject()
      {
      }
      #endregion


      /// <summary>
      /// Called by the view model registry once the model's view is registered.
      /// </summary>
      public virtual void Registered()
      {
      }

      /// <summary>
      /// Called by the view model registry before the model's view leaves the registry.
      /// </summary>
      public virtual void UnRegistering()
      {
      }

      #region Protected Properties

      /// <summary>
      /// Returns the disposed state of this object
      /// </summary>
      protected bool Disposed
      {
         get { return (_bDisposed); }
      }

      #endregion


      #region Protected Methods

      /// <summary>
      /// If this object has been disposed, throw an exception
      /// </summary>
      protected void _CheckDisposed()
      {
         // Call at the start of members that must not run after Dispose or finalization, since
         // both set the flag.
         if (_bDisposed)
         {
            throw (new ObjectDisposedException(GetType().FullName));
         }
      }

      #endregion


      #region Private Methods

      /// <summary>
      /// This method handles cleaning up the resources of a project.
      /// </summary>
      private void Dispose(bool bDisposing)
      {
         // If the real work needs to be done, do it
         if (bDisposing && !this._bDisposed)
         {
            // Call our private Dispose helper to do the real work
            this.DisposeObject();
         }

         // Note: we have been cleaned up
         this._bDisposed = true;
      }

      #endregion


      #region Public Methods

      /// <summary>
      /// This method handles cleaning up the resources of our object.
      /// </summary>
      public void Dispose()
      {
         // Call our helper to handle actually disposing
         this.Dispose(true);

         // There is no need to finalize since we are already cleaned up
         // This also helps performance -- read about it in the MS books
         GC.SuppressFinalize(this);
      }

      #endregion


      #region Private Data Members

      /// <summary>
      /// Set once and never cleared, so DisposeObject runs at most once however often Dispose is
      /// called.
      /// </summary>
      private bool _bDisposed;
      #endregion
   }
}
