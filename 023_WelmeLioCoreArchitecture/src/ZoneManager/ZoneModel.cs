/*
 * Zone given to each created model: it has no registry or mediator of its own and borrows those of
 * its nearest enclosing area, caching them on first access. If no area lies above it, the result
 * is null and the lookup is repeated on the next access.
 */
using WelmeLio.Core.Architecture.ZoneManager.Resources;

namespace WelmeLio.Core.Architecture.ZoneManager
{
    public class ZoneModel : ZoneBase
    {
        private ModelRegistery _zoneRegistery;
        private ModelMediator _zoneMediator;

        public ZoneModel(ZoneBase zoneParent) : base(zoneParent)
        {
        }

        /// <summary>
        /// Drops the borrowed references only; the area's registry and mediator stay alive.
        /// </summary>
        protected override void DisposeObject(bool bDisposing)
        {
            if (bDisposing)                        //  Dispose, have stuff?
            {
                _zoneRegistery = null;
                _zoneMediator = null;
            }

            base.DisposeObject(bDisposing);
        }

        public override ModelRegistery Registery
        {
            get
            {
                if (_zoneRegistery == null)
                {
                    _zoneRegistery = ParentArea?.Registery;
                }

                return _zoneRegistery;
            }
        }

        public override ModelMediator Mediator
        {
            get
            {
                if (_zoneMediator == null)
                {
                    _zoneMediator = ParentArea?.Mediator;
                }

                return _zoneMediator;
            }
        }
    }
}
