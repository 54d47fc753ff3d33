/*
 * Tracks the open document windows and closes them on the UI thread. The window list is read
 * through the view manager located at initialisation. It is rebuilt only when the manager's change
 * count moves, and it is exposed as a read-only wrapper over the same list. The public actions
 * queue their work on the WPF dispatcher at Background priority, so they return at once and run
 * later. Once the application closes, that queued work does nothing.
 */
using DataStream.WPFGUI.Contract;
using DataStream.WPFGUI.WindowView.Main.Interface;
using DataStream.WPFGUI.WindowView.Main.Page.Start;
using WelmeLio.ApplicationCore.Boot.Interfaces;
using WelmeLio.Core.Architecture.ZoneManager;
using WelmeLio.Core.WPFGUI.Services.Contract;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Threading;
using WelmeLio.Core.MVVM.EntityRelationship.Service;
using IDocumentContainer = DataStream.WPFGUI.WindowView.Main.Interface.IDocumentContainer;

namespace DataStream.WPFGUI.Services
{
    public class DataStreamWindowManagerService : IDataStreamWindowManagerService, IScopeApplication
    {
        private IViewManagerService _viewManager;
        private readonly List<IDocumentContainer> _openWindows = new List<IDocumentContainer>();
        /// <summary>
        /// Wraps _openWindows directly, so a caller holding it sees each rebuild. It stays null
        /// until InitialiseApplication runs.
        /// </summary>
        private ReadOnlyCollection<IDocumentContainer> _openWindowsView;
        /// <summary>
        /// Starts at -1 so the first read rebuilds the list, as long as the manager's count differs
        /// from -1.
        /// </summary>
        private int _lastOpenWindowVersion = -1;

        /// <summary>
        /// Refills the cached list only when the view manager's change count differs from the last
        /// one seen. Otherwise it returns the cached contents as they are.
        /// </summary>
        public ReadOnlyCollection<IDocumentContainer> OpenWindows
        {
            get
            {
                if (_viewManager != null)
                {
                    if (_viewManager.ChangeCount != _lastOpenWindowVersion)
                    {
                        _lastOpenWindowVersion = _viewManager.ChangeCount;
                        _openWindows.Clear();
                        _openWindows.AddRange(_viewManager.IterateViewModels<IDocumentContainer>());
                    }
                }
                return _openWindowsView;
            }
        }
        /// <summary>
        /// Returns -1 when there is no view manager, matching the initial cache version.
        /// </summary>
        public int OpenWindowChangeCount
        {
            get
            {
                if (_viewManager == null)
                {
                    return -1;
                }
                return _viewManager.ChangeCount;
            }
        }
        /// <summary>
        /// Queued at Background priority on the UI dispatcher; the call does not wait for it to
        /// run.
        /// </summary>
        public void RefreshWindowLists()
        {
            Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background, new System.Action(_RefreshWindowLists));
        }
        private void _RefreshWindowLists()
        {
            if (_viewManager == null)
            {
                return;
            }
            foreach (IDocumentContainer dcCurrent in _viewManager.IterateViewModels<IDocumentContainer>())
            {
            }
        }
        public void CheckOpenWindows()
        {
            Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background, new System.Action(_CheckOpenWindows));
        }
        /// <summary>
        /// Closes windows still showing the start page, but never leaves none open. With a single
        /// window it does nothing. If every window is on the start page, the first one is kept. For
        /// example, three windows with two on the start page closes those two, and three all on the
        /// start page closes two.
        /// </summary>
        private void _CheckOpenWindows()
        {
            if (_viewManager == null)
            {
                return;
            }

            // Ensure the list is valid without closed windows
            if (OpenWindows.Count == 1)
            {
                return;
            }

            var closingWindows = OpenWindows.Where(dc => dc.PageCurrent is PageStartModel).ToList();
            if (closingWindows.Count > 0 && closingWindows.Count == OpenWindows.Count)
            {
                closingWindows.RemoveAt(0);
            }
            foreach (IDocumentContainer dcCurrent in closingWindows)
            {
                _viewManager.CloseView<IDocumentContainer>(null, dcCurrent);
            }
        }
        public void CloseAllWindows()
        {
            Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background, new System.Action(_CloseAllWindows));
        }
        private void _CloseAllWindows()
        {
            if (_viewManager == null)
            {
                return;
            }

            // ToList takes a snapshot first, because closing views changes the change count and
            // the next OpenWindows read would refill the list.
            foreach (IDocumentContainer dcCurrent in OpenWindows.ToList())
            {
                _viewManager.CloseView<IDocumentContainer>(null, dcCurrent);
            }
        }

        #region " IScopeApplication "

        /// <summary>
        /// The read-only wrapper is created here, after the service is located, so OpenWindows
        /// returns null before initialisation.
        /// </summary>
        void IScopeApplication.InitialiseApplication()
        {
            _viewManager = ZoneApplication.Current.Services.Locate<IViewManagerService>();
            _openWindowsView = new ReadOnlyCollection<IDocumentContainer>(_openWindows);
        }
        void IScopeApplication.StartApplication()
        {
        }

        /// <summary>
        /// Clearing the view manager makes any dispatcher work still queued return without acting.
        /// </summary>
        void IScopeApplication.CloseApplication(Exception expError)
        {
            _viewManager = null;
        }
        #endregion
    }
}
