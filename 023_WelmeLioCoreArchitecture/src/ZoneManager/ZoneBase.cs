/*
 * Common base of the zone tree: it keeps the parent link, implements the dispose pattern and
 * searches upward. Lookups and bubble sends walk from this zone to the root through FindParents
 * and visit only ZoneArea nodes, so a ZoneModel starts at its nearest area. Subclasses supply the
 * registry and mediator, and must read Parent before calling the base DisposeObject, which clears
 * it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using WelmeLio.Core.Architecture.ZoneManager.Events;
using WelmeLio.Core.Architecture.ZoneManager.Resources;

namespace WelmeLio.Core.Architecture.ZoneManager
{
    public abstract class ZoneBase
    {
        private bool _bDisposed = false;
        /// <summary>
        /// Null for the root; ZoneApplication is built with null.
        /// </summary>
        private ZoneBase _zoneParent;

        public abstract ModelRegistery Registery{ get; }
        public abstract ModelMediator Mediator { get; }

        public ZoneBase(ZoneBase zoneParent)
        {
            _zoneParent = zoneParent;
        }
        /// <summary>
        /// Suppressing finalization after disposal keeps the finalizer from running DisposeObject a
        /// second time.
        /// </summary>
        public void Dispose()
        {
            DisposeObject(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// With bDisposing false, as called from the finalizer, references are left alone and only
        /// the flag is set. On a second call the flag is already set and the cleanup here is
        /// skipped.
        /// </summary>
        protected virtual void DisposeObject(bool bDisposing)
        {
            if (!_bDisposed)
            {
                if (bDisposing)                        //  Dispose, have stuff?
                {
                    if (_zoneParent != null)
                    {
                        _zoneParent = null;
                    }
                }
            }

            _bDisposed = true;
        }

        protected bool Disposed
        {
            get
            {
                return _bDisposed;
            }
        }

        /// <summary>
        /// Throws ObjectDisposedException naming the runtime type once Dispose or the finalizer has
        /// run.
        /// </summary>
        protected void _CheckDisposed()
        {
            if (_bDisposed)
            {
                throw new ObjectDisposedException(this.GetType().FullName);
            }
        }

        //the destructor
        ~ZoneBase()
        {
            DisposeObject(false);
        }

        public ZoneBase Parent
        {
            get
            {
                return _zoneParent;
            }
        }

        /// <summary>
        /// FindParent starts at this zone, so an area returns itself, while a ZoneModel gets its
        /// nearest enclosing area, or null.
        /// </summary>
        public ZoneArea ParentArea
        {
            get
            {
                return FindParent<ZoneArea>();
            }
        }

        /// <summary>
        /// The new ZoneModel is not added to any child list; it only holds this zone as parent.
        /// </summary>
        public ZoneModel CreateModelZone()
        {
            return new ZoneModel(this);
        }

        /// <summary>
        /// Checks this zone and then each ancestor area, returning the nearest hit; for a model
        /// under area B under the application, B is searched first. Each visited area gets a
        /// registry created if it had none.
        /// </summary>
        public TViewModel Locate<TViewModel>() where TViewModel: class
        {
            TViewModel viewModel;

            IEnumerable<ZoneArea> zoneEnum = FindParents<ZoneArea>();

            foreach (ZoneArea zone in zoneEnum)
            {
                viewModel = zone.Registery.Locate<TViewModel>();

                if (viewModel != null)
                {
                    return viewModel;
                }
            }

            return null;
        }

        /// <summary>
        /// Stops at the first area whose handlers accept the message, so nearer areas take
        /// precedence over outer ones.
        /// </summary>
        public bool SendOneBubble<TMessage>(object sender, TMessage message)
        {
            IEnumerable<ZoneArea> zoneEnum = FindParents<ZoneArea>();

            foreach (ZoneArea zone in zoneEnum)
            {
                if (zone.Mediator.IsRegistered<TMessage>())
                {
                    if (zone.Mediator.SendOne<TMessage>(sender, message) == true)
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        public bool SendOneBubble<TMessage>(object sender, Func<TMessage> createMessage) where TMessage : class
        {
            IEnumerable<ZoneArea> zoneEnum = FindParents<ZoneArea>();
            TMessage objMessage = null;

            foreach (ZoneArea zone in zoneEnum)
            {
                if (zone.Mediator.IsRegistered<TMessage>())
                {
                    // Built only once some area has handlers for the type, then reused for every
                    // outer area.
                    objMessage = objMessage ?? createMessage();

                    if (zone.Mediator.SendOne<TMessage>(sender, objMessage) == true)
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Adds up the accepting handlers in every area from here to the root.
        /// </summary>
        public int SendAllBubble<TMessage>(object sender, TMessage message)
        {
            var intRecipients = 0;
            IEnumerable<ZoneArea> zoneEnum = FindParents<ZoneArea>();

            foreach (ZoneArea zone in zoneEnum)
            {
                if (zone.Mediator.IsRegistered<TMessage>())
                {
                    intRecipients = intRecipients + zone.Mediator.SendAll<TMessage>(sender, message);
                }
            }

            return intRecipients;
        }

        public int SendAllBubble<TMessage>(object sender, Func<TMessage> createMessage) where TMessage : class
        {
            var intRecipients = 0;
            IEnumerable<ZoneArea> zoneEnum = FindParents<ZoneArea>();
            TMessage objMessage = null;

            foreach (ZoneArea zone in zoneEnum)
            {
                if (zone.Mediator.IsRegistered<TMessage>())
                {
                    objMessage = objMessage ?? createMessage();
                    intRecipients = intRecipients + zone.Mediator.SendAll<TMessage>(sender, objMessage);
                }
            }

            return intRecipients;
        }

        /// <summary>
        /// Includes this zone itself, so FindParent&lt;ZoneApplication&gt;() called on the
        /// application returns the application.
        /// </summary>
        protected internal TZone FindParent<TZone>() where TZone : ZoneBase
        {
            for (ZoneBase zoneBase = this; zoneBase != null; zoneBase = zoneBase.Parent)
            {
                TZone zone = zoneBase as TZone;

                if (zone != null)
                {
                    return zone;
                }
            }

            return null;
        }

        /// <summary>
        /// A lazy walk; zones not of type TZone are skipped rather than ending the walk, so a
        /// ZoneModel between areas does not stop it.
        /// </summary>
        protected IEnumerable<TZone> FindParents<TZone>() where TZone : ZoneBase
        {
            ZoneBase zoneBase = this;

            while (zoneBase != null)
            {
                TZone zone = zoneBase as TZone;

                if (zone != null)
                {
                    yield return zone;
                }
                zoneBase = zoneBase.Parent;
            }
        }
    }
}
