/*
 * A tree node that owns its own model registry and mediator, both created on first access and
 * disposed with the area. An area whose parent is also an area adds itself to that parent's child
 * list at construction and removes itself on dispose. The child-send methods deliver a message to
 * this area and then to its direct children in creation order; grandchildren are not reached.
 */
using System;
using System.Collections.Generic;
using WelmeLio.Core.Architecture.ZoneManager.Resources;

namespace WelmeLio.Core.Architecture.ZoneManager
{
    public class ZoneArea : ZoneBase
    {
        /// <summary>
        /// Holds only direct children of type ZoneArea; ZoneModel instances never appear here.
        /// </summary>
        readonly List<ZoneArea> _listChildren = new List<ZoneArea>();
        private ModelRegistery _zoneRegistery;
        private ModelMediator _zoneMediator;
        
        public ZoneArea(ZoneBase zoneParent) : base(zoneParent)
        {
             //  Add to Parents _listChildren list
            ZoneArea zoneAreaParent = (this.Parent as ZoneArea);

            // A parent that is not a ZoneArea, or null for the root, gets no link, so such an area
            // is not reached by child sends from above.
            if (zoneAreaParent != null)
            {
                zoneAreaParent._listChildren.Add(this);
            }
        }

        /// <summary>
        /// Reads Parent before calling the base, because the base clears the parent link.
        /// </summary>
        protected override void DisposeObject(bool bDisposing)
        {
            if (bDisposing)  //  Dispose, have stuff?
            {
                // Remove from Parents _listChildren list
                ZoneArea zoneAreaParent = (this.Parent as ZoneArea);

                if (zoneAreaParent != null)
                {
                    // Unlinking keeps the former parent from sending to a disposed area.
                    zoneAreaParent._listChildren.Remove(this);
                }

                // Dispose Registry
                if (_zoneRegistery != null)
                {
                    _zoneRegistery.InternalDispose();
                    _zoneRegistery = null;
                }

                // Dispose Mediator
                if (_zoneMediator != null)
                {
                    _zoneMediator.InternalDispose();
                    _zoneMediator = null;
                }
            }

            base.DisposeObject(bDisposing);
        }

        public override ModelRegistery Registery
        {
            get
            {
                if (_zoneRegistery == null)
                {
                    _zoneRegistery = new ModelRegistery(this);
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
                    _zoneMediator = new ModelMediator();
                }

                return _zoneMediator;
            }
        }

        public bool SendOneChildren<TMessage>(object sender, TMessage message)
        {
            IEnumerable<ZoneArea> zoneEnum = FindChildren<ZoneArea>();

            foreach (ZoneArea zone in zoneEnum)
            {
                // Skips areas with no handlers for the type; reading Mediator still creates an
                // empty mediator on an area that had none.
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

        /// <summary>
        /// The factory runs only once some area has handlers for the type, and the one message is
        /// shared by every area tried.
        /// </summary>
        public bool SendOneChildren<TMessage>(object sender, Func<TMessage> createMessage) where TMessage : class
        {
            IEnumerable<ZoneArea> zoneEnum = FindChildren<ZoneArea>();
            TMessage objMessage = null;

            foreach (ZoneArea zone in zoneEnum)
            {
                if (zone.Mediator.IsRegistered<TMessage>())
                {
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
        /// Sums each area's count; for example one accepting handler on this area and two on a
        /// child give 3.
        /// </summary>
        public int SendAllChildren<TMessage>(object sender, TMessage message)
        {
            var intRecipients = 0;
            IEnumerable<ZoneArea> zoneEnum = FindChildren<ZoneArea>();

            foreach (ZoneArea zone in zoneEnum)
            {
                if (zone.Mediator.IsRegistered<TMessage>())
                {
                    intRecipients = intRecipients + zone.Mediator.SendAll<TMessage>(sender, message);
                }
            }

            return intRecipients;
        }

        public int SendAllChildren<TMessage>(object sender, Func<TMessage> createMessage) where TMessage : class
        {
            var intRecipients = 0;
            IEnumerable<ZoneArea> zoneEnum = FindChildren<ZoneArea>();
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
        /// Yields this area first, then a snapshot of the children, so a child disposed during a
        /// send does not break the loop. With a TZone narrower than the actual zone, the cast
        /// yields null entries.
        /// </summary>
        protected IEnumerable<TZone> FindChildren<TZone>() where TZone : ZoneArea
        {
            //  Self
            yield return this as TZone;

            //  Children
            foreach (ZoneArea zone in _listChildren.ToArray())
            {
                yield return zone as TZone;
            }
        }
    }
}
