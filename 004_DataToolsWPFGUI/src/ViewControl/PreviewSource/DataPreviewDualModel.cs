/*
 * Reads a source table off the UI thread and publishes the result back on the UI thread. Setting a
 * new, non-null Source raises TableLoading and starts a background job through the messenger. That
 * job's tracker is held as the current load, which is what IsLoadingData reports. When the job
 * ends, LoadComplete is queued to the dispatcher. Only the tracker that is still current stores
 * its result, raises the change notices and fires TableLoaded.
 */
using System;
using System.Windows;
using DataApp.Shared.Engine.Exchange.Source.Interface;
using WelmeLio.Core.Architecture.Interface;
using WelmeLio.Core.MVVM.ViewModel;
using WelmeLio.Core.TextTable.Implementation.TableRecord;
using static WelmeLio.Core.Architecture.Background;

namespace DataTools.WPFGUI.ViewControl.PreviewSource
{
    /// <summary>
    /// Preview of a source table: setting Source reads it in the background; TableLoaded follows on
    /// the UI thread, with SourceTable null when the read failed.
    /// </summary>
    public class DataPreviewDualModel : BaseViewModel
    {
        private ISourceDescriptor _source;
        private RecordTable _sourceTable;
        private ITracker<RecordTable> _trackerLoad;

        public event EventHandler TableLoading;
        public event EventHandler TableLoaded;

        public ISourceDescriptor Source
        {
            get => _source;
            set
            {
                // Setting null, or the same source again, starts nothing and leaves the last table
                // in place.
                if (SetAndNotify(ref _source, value) && _source != null)
                {
                    StartLoad(_source);
                }
            }
        }

        public RecordTable SourceTable => _sourceTable;

        public bool IsLoadingData => _trackerLoad != null;

        protected override void DisposeObject()
        {
            // Clearing the field also makes any LoadComplete still queued see a stale tracker and
            // return without effect.
            _trackerLoad?.Cancel();
            _trackerLoad = null;
            base.DisposeObject();
        }

        private void StartLoad(ISourceDescriptor source)
        {
            TableLoading?.Invoke(this, EventArgs.Empty);
            // The work delegate calls ReadTable on the source. The completion delegate hands the
            // tracker to the dispatcher, and does nothing if there is no current application.
            _trackerLoad = Messenger.Start<ISourceDescriptor, RecordTable>(source,
                monitor => monitor.Result = monitor.Parameter.ReadTable(),
                tracker => Application.Current?.Dispatcher.BeginInvoke(new Action<ITracker<RecordTable>>(LoadComplete), tracker));
            RaisePropertyChanged(nameof(IsLoadingData));
        }

        private void LoadComplete(ITracker<RecordTable> tracker)
        {
            // A later load replaces this one, so an earlier result is dropped.
            if (tracker != _trackerLoad)
                return;

            // The field is cleared before the result is taken, so IsLoadingData reads false even
            // when taking the result throws.
            _trackerLoad = null;
            try
            {
                // Any exception while taking the result leaves the table null instead of
                // propagating to the dispatcher.
                _sourceTable = tracker.Result;
            }
            catch (Exception)
            {
                _sourceTable = null;
            }
            RaisePropertyChanged(nameof(SourceTable));
            RaisePropertyChanged(nameof(IsLoadingData));
            TableLoaded?.Invoke(this, EventArgs.Empty);
        }
    }
}
