/*
 * Tracks page-container view models held by the view manager and closes windows on request.
 * InitialiseApplication must run first: it locates the view manager and wraps the cached list in a
 * read-only view, and before then OpenWindows returns null. OpenWindows rebuilds the cached list
 * only when the view manager's ChangeCount differs from the last count seen. The public operations
 * queue their work on the UI dispatcher. CloseApplication drops the view manager, so queued work
 * that runs afterwards returns without acting.
 */
namespace DataCompare.WPFGUI.Services {
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Windows;
    using System.Windows.Threading;
    using DataCompare.WPFGUI.Contract;
    using DataCompare.WPFGUI.WindowView.Main.Interface;
    using DataCompare.WPFGUI.WindowView.Main.Page.Start;
    using WelmeLio.Core.Architecture.EntityRelationship;
    using WelmeLio.ApplicationCore.Boot.Interfaces;
    using WelmeLio.Core.MVVM.EntityRelationship.Service;

    public class DataCompareWindowManagerService : IDataCompareWindowManagerService, IScopeApplication {
        private IViewManagerService _viewManager;

        /// <summary>
        /// The read-only view created in InitialiseApplication wraps this same list, so rebuilds
        /// show through it.
        /// </summary>
        private readonly List<IPageContainer> _openWindows = new List<IPageContainer>();
        private ReadOnlyCollection<IPageContainer> _openWindowsView;
        /// <summary>
        /// Starts at -1, so the first read rebuilds whenever the view manager's count differs from
        /// it.
        /// </summary>
        private int _lastOpenWindowVersion = -1;

        public ReadOnlyCollection<IPageContainer> OpenWindows {
            get {
                if (_viewManager != null) {
                    if (_viewManager.ChangeCount != _lastOpenWindowVersion) {
                        _lastOpenWindowVersion = _viewManager.ChangeCount;
                        _openWindows.Clear();
                        _openWindows.AddRange(_viewManager.IterateViewModels<IPageContainer>());
                    }
                }

                return _openWindowsView;
            }
        }

        public int OpenWindowChangeCount {
            get {
                // A value of -1 means no view manager is attached.
                if (_viewManager == null) {
                    return -1;
                }

                return _viewManager.ChangeCount;
            }
        }

        #region IDataCompareWindowManagerService Implementation

        public void RefreshWindowLists() {
            // The work is queued at Background priority on the UI dispatcher and runs later, after
            // higher-priority items.
            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(_RefreshWindowLists));
        }

        public void CheckOpenWindows() {
            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(_CheckOpenWindows));
        }

        public void CloseAllWindows() {
            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(_CloseAllWindows));
        }

        #endregion IDataCompareWindowManagerService Implementation

        #region IScopeApplication Implementation

        void IScopeApplication.InitialiseApplication() {
            _viewManager = ApplicationInstance.Current.Services.Locate<IViewManagerService>();
            _openWindowsView = new ReadOnlyCollection<IPageContainer>(_openWindows);
        }
        void IScopeApplication.StartApplication() {
        }

        void IScopeApplication.CloseApplication(Exception expError) {
            _viewManager = null;
        }

        #endregion IScopeApplication Implementation

        #region Support Methods
        private void _RefreshWindowLists() {
            if (_viewManager == null) return;

            foreach (var itrWindow in _viewManager.IterateViewModels<IPageContainer>()) {
            }
        }

        private void _CheckOpenWindows() {
            if (_viewManager == null) {
                return;
            }

            // A single open window is never closed here.
            if (OpenWindows.Count == 1) {
                return;
            }

            // Candidates are windows showing only the start page. If all three of three windows
            // are candidates, two close and the first is kept. If only one window among three is a
            // candidate, just that one closes.
            var closingWindows = OpenWindows.Where(dc => (dc.Pages.Count == 1) && (dc.Pages[0] is PageStartModel)).ToList();
            if (closingWindows.Count > 0 && closingWindows.Count == OpenWindows.Count) {
                closingWindows.RemoveAt(0);
            }
            // Closing views does not disturb this loop, because it iterates a snapshot even if
            // OpenWindows is rebuilt.
            foreach(var window_search in closingWindows) {
                _viewManager.CloseView(null, window_search);
            }
        }

        private void _CloseAllWindows() {
            if (_viewManager == null) return;

            // ToList copies the cached list before any view is closed.
            var closingWindows = OpenWindows.ToList();
            foreach (var window_search in closingWindows) {
                _viewManager.CloseView(null, window_search);
            }
        }
        #endregion Support Methods
    }
}
