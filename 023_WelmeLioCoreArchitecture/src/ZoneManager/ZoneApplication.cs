/*
 * Root of the zone tree: a single application zone with no parent, reached through Current, that
 * also owns the application-wide service container. Both the zone and its services are created on
 * first access.
 */
using WelmeLio.Core.Architecture.ZoneManager.Resources;

namespace WelmeLio.Core.Architecture.ZoneManager
{
    public class ZoneApplication : ZoneArea
    {
        private ApplicationServices _serviceRegistry;
        private static ZoneApplication _zoneApplication;

        /// <summary>
        /// The private constructor means Current is the only way to obtain an instance.
        /// </summary>
        private ZoneApplication() : base(null)
        {
        }

        /// <summary>
        /// Services are torn down before the base area disposes its own registry and mediator.
        /// </summary>
        protected override void DisposeObject(bool bDisposing)
        {
            if (bDisposing && _serviceRegistry != null)
            {
                _serviceRegistry.InternalDispose();
                _serviceRegistry = null;
            }

            base.DisposeObject(bDisposing);
        }

        public static ZoneApplication Current
        {
            get
            {
                if (_zoneApplication == null)
                {
                    _zoneApplication = new ZoneApplication();
                }

                return _zoneApplication;
            }
        }

        public ApplicationServices Services
        {
            get
            {
                if (_serviceRegistry == null)
                {
                    _serviceRegistry = new ApplicationServices();
                }

                return _serviceRegistry;
            }
        }
    }
}
