using System;
using System.Windows;
using System.Windows.Threading;
using WelmeLio.Core.Architecture.Interface;
using WelmeLio.Core.Architecture.ZoneManager;
using WelmeLio.Core.MVVM.ViewModel;

namespace WelmeLio.Core.WPFGUI.ViewModel
{
    /// <summary>
    /// Base view model that lives in a zone: models and messages are found through the zone.
    /// </summary>
    public abstract class BaseViewModelZoned : BaseViewModel
    {
        private ZoneBase _zone;

        protected BaseViewModelZoned()
        {
        }

        protected BaseViewModelZoned(ZoneBase zone)
        {
            Zone = zone;
        }

        /// <summary>
        /// Dispose leaves the zone, dropping this model's registrations with the zone's mediator.
        /// </summary>
        protected override void DisposeObject()
        {
            _zone?.Mediator?.UnRegister(this);
            Zone = null;

            base.DisposeObject();
        }

        public ZoneBase Zone
        {
            get => _zone;
            protected set
            {
                // The hooks run only when the zone really changes.
                if (!ReferenceEquals(_zone, value))
                {
                    OnZoneChanging();
                    _zone = value;
                    OnZoneChanged();
                }
            }
        }

        protected virtual void OnZoneChanging()
        {
        }

        protected virtual void OnZoneChanged()
        {
        }

        /// <summary>
        /// Queues a tracker callback onto the UI thread, as BaseViewModelPresenter does; dropped
        /// when there is no dispatcher.
        /// </summary>
        protected void ThreadSafeHandler<T>(Action<ITracker<T>> actionCallback, ITracker<T> tracker)
        {
            Dispatcher dispatcher = Application.Current?.Dispatcher;
            if (dispatcher == null)
            {
                return;
            }

            dispatcher.BeginInvoke(actionCallback, tracker);
        }
    }
}
