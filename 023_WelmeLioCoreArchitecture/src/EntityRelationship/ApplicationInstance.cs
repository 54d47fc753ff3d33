using WelmeLio.Core.Architecture.EntityRelationship.Resources;
using ModelMediator = WelmeLio.Core.Architecture.ZoneManager.Resources.ModelMediator;

namespace WelmeLio.Core.Architecture.EntityRelationship
{
    /// <summary>
    /// Provides core service management, mediation and utility services.
    /// </summary>
    public class ApplicationInstance
    {
        private bool _bDisposed;
        private ApplicationServices _serviceRegistry;
        private ModelMediator _zoneMediator;
        /// <summary>
        /// The shared instance is created lazily in Current with no lock, so two threads calling
        /// Current at the same time can each create one.
        /// </summary>
        private static ApplicationInstance _zoneApplication;

        private ApplicationInstance()
        {
        }

        /// <summary>Public dispose</summary>
        public void Dispose()
        {
            DisposeObject(true);
            System.GC.SuppressFinalize(this);
        }

        /// <summary>The DisposeObject method actually implements the disposal of the object, but it is separate from the Dispose method.</summary>
        protected virtual void DisposeObject(bool bDisposing)
        {
            if (_bDisposed == false)
            {
                // The service registry is released only on explicit disposal, never from the
                // finalizer.
                if (bDisposing)
                {
                    if (_serviceRegistry != null)
                    {
                        _serviceRegistry.InternalDispose();
                        _serviceRegistry = null;
                    }
                }
            }

            // Note that this is not thread safe.
            // Another thread could start disposing the object after the check.
            _bDisposed = true;
        }

        /// <summary>Gets value indicating whether this object has been disposed.</summary>
        protected bool Disposed => _bDisposed;

        /// <summary>
        /// Check whether this object has been disposed, and throw an exception if it has.
        /// Call this from any properties and methods that shouldn't be called after
        /// disposal.
        /// </summary>
        protected void _CheckDisposed()
        {
            if (_bDisposed)
                throw new System.ObjectDisposedException(GetType().FullName);
        }


        /// <summary>The Destructor, typically called by the Garbage Collector.</summary>
        ~ApplicationInstance()
        {
            DisposeObject(false);
        }


        /// <summary>
        /// Gets the current application instance.
        /// </summary>
        public static ApplicationInstance Current
        {
            get
            {
                // After Dispose, Current still returns the same disposed instance.
                if (_zoneApplication == null)
                    _zoneApplication = new ApplicationInstance();

                return _zoneApplication;
            }
        }

        /// <summary>
        /// Gets the application's services: the registry of the application zone, one for the whole program.
        /// </summary>
        public ZoneManager.Resources.ApplicationServices Services => ZoneManager.ZoneApplication.Current.Services;

        /// <summary>
        /// Gets the mediator of the application zone, so messages sent here reach the zones' handlers.
        /// </summary>
        public ModelMediator Mediator => ZoneManager.ZoneApplication.Current.Mediator;
    }
}
