/*
 * Backs a side panel that lists the source containers and output containers of the job open in the
 * document, loads them in the background and lets the user preview or process their descriptors.
 * It follows the current job page through a mediator message and follows rule edits through the
 * JobRules.JobChanged event. Refresh requests from commands, child items and selection changes
 * only go into four queues. A 50 ms dispatcher timer empties at most one queue per tick, and only
 * while no source-container load is running. Background completions are posted back to the
 * application dispatcher before they touch the collections or the tracker properties.
 */
namespace DataStream.WPFGUI.WindowView.Main.PanelSub
{
    using DataApp.Shared.Engine.Exchange.Model;
    using DataApp.Shared.Engine.Exchange.Source.Interface;
    using DataApp.Shared.WPFGUI.Shared;
    using DataStream.Engine.Actions.Preview;
    using DataStream.Engine.Actions.Process;
    using DataStream.Engine.Job;
    using DataStream.Engine.Job.Events;
    using DataStream.Engine.Job.Processors.Interface;
    using DataStream.WPFGUI.Contract;
    using DataStream.WPFGUI.Messages;
    using DataStream.WPFGUI.Model;
    using DataStream.WPFGUI.WindowView.Main.Interface;
    using DataStream.WPFGUI.WindowView.Main.Page.EditJob;
    using DataStream.WPFGUI.WindowView.Main.PanelSub.Model.Interface;
    using DataStream.WPFGUI.WindowView.Main.PanelSub.Model.Source;
    using DataStream.WPFGUI.WindowView.Main.PanelSub.Model.Target;
    using WelmeLio.ApplicationCore.WPF.ViewModel;
    using WelmeLio.Core.Architecture.Interface;
    using WelmeLio.Core.Architecture.ZoneManager;
    using WelmeLio.Core.MVVM.Helper;
    using WelmeLio.Core.Text.Extensions;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;
    using System.Windows.Threading;

    /// <summary>
    /// The StartFetchItems overloads and the refresh command only queue work. Nothing loads until a
    /// timer tick picks the queue up, so callers must not expect items to be loaded when the call
    /// returns.
    /// </summary>
    public class PanelJobThroughPutModel : BaseComponentViewModel,
                                           ISidePanelPreviewContainer,
                                           ISidePanel
    {
        private IDataStreamResourceService _sharedResource;
        private IDocumentContainer _documentContainer;
        /// <summary>
        /// JobRules marks this flag whenever it changes. On each tick the timer asks PerformChange
        /// whether a full forced refresh is due, and that check comes before every queued item. The
        /// 100 is passed straight to the helper's constructor.
        /// </summary>
        private readonly DebounceFlag _flagDataProcess = new DataApp.Shared.WPFGUI.Shared.DebounceFlag(100);
        private PageEditorJobModel _jobContainer;
        private JobRules _jobRules;
        /// <summary>
        /// Created in a field initializer, so it ticks on the dispatcher of the thread that builds
        /// the view model. That lets the tick handler touch the queues and collections without
        /// locking.
        /// </summary>
        private readonly DispatcherTimer _timerUpdate = new DispatcherTimer();
        private string _searchText = string.Empty;
        private readonly SourceContainerItemCollection _sourceContainerItemCollection;
        private readonly TargetContainerItemCollection _targetContainerItemCollection;
        /// <summary>
        /// Pending refresh queues. ActionRefresh, the StartFetchItems overloads and the
        /// SourceDescriptorCurrent setter fill them, and the timer drains them. They are plain
        /// lists, so an item queued twice before a tick is loaded twice.
        /// </summary>
        private readonly List<SourceContainerItem> _listRefreshSourceContainers = new List<SourceContainerItem>();
        private readonly List<ProfileTreeItemProfile> _listRefreshSourceProfiles = new List<ProfileTreeItemProfile>();
        private readonly List<TargetContainerItem> _listRefreshTargetContainers = new List<TargetContainerItem>();
        private readonly List<OutputTreeItemFormat> _listRefreshTargetFormats = new List<OutputTreeItemFormat>();
        /// <summary>
        /// The source descriptor selected in the tree. Format nodes are reloaded against it when
        /// their queue is drained.
        /// </summary>
        private ISourceDescriptor _sourceDescriptorCurrent;
        private FileCleanHandle _previewDescriptorCurrent;
        private bool _highlightRefresh;
        /// <summary>
        /// The ID of the last preview handle. SettingsLoad and SettingsSave persist it under
        /// "SourceLastSelected", and a null handle never clears it.
        /// </summary>
        private long _lastSelectedSource;

        /// <summary>
        /// Each tracker is non-null while its background action is pending. Its Sync completion
        /// handler sets it back to null on the dispatcher.
        /// </summary>
        private ITracker _trackerLoadSourceContainer;
        private ITracker _trackerLoadTargetContainer;
        private ITracker _trackerResolveSources;
        private RelayCommand _relayCmdSearchClear;
        private RelayCommand _relayCmdRefresh;
        private RelayCommand _relayCmdShowDataDesigner;
        private RelayCommand _relayCmdProcess;

        /// <summary>
        /// Registers for job-change messages before anything else. In design mode it skips loading
        /// settings and starting the timer, so queued refreshes never drain there. Finally it
        /// adopts the current page when that page is a job editor. Any other page gives null, which
        /// leaves JobRules null, so HaveJob is false and no load starts.
        /// </summary>
        public PanelJobThroughPutModel(ZoneBase modelZone)
            : base(modelZone)
        {
            _sourceContainerItemCollection = new SourceContainerItemCollection(this,
                                                                               (ISourceContainer source) => new SourceContainerItem(source));
            _targetContainerItemCollection = new TargetContainerItemCollection(this,
                                                                               (IOutputContainer target) => new TargetContainerItem(target));

            this.Zone.Mediator.Register<MsgSourceJobChanged>(this, Handler_MsgSourceJobChanged);

            if (!InDesignMode())
            {
                SettingsLoad();

                _timerUpdate.Tick += _timerUpdate_Tick;
                _timerUpdate.Interval = TimeSpan.FromMilliseconds(50);
                _timerUpdate.IsEnabled = true;
            }

            this.JobContainer = this.Document.PageCurrent as PageEditorJobModel;
        }

        #region Disposable

        /// <summary>
        /// Stops the timer and unhooks its handler so no tick runs after disposal. Settings are
        /// saved in design mode as well.
        /// </summary>
        protected override void DisposeObject()
        {
            if (!InDesignMode())
            {
                _timerUpdate.Tick -= _timerUpdate_Tick;
                _timerUpdate.IsEnabled = false;
            }

            SettingsSave();

            base.DisposeObject();
        }

        #endregion Disposable

        #region Public Properties

        /// <summary>
        /// Assigning a different page also replaces JobRules with that page's rules, or with null
        /// when the page is null. Assigning the same page does nothing.
        /// </summary>
        public PageEditorJobModel JobContainer
        {
            get
            {
                return _jobContainer;
            }
            set
            {
                if (this.SetAndNotify(ref _jobContainer,
                                      value,
                                      nameof(JobContainer)))
                {
                    this.JobRules = _jobContainer?.JobRules;
                }
            }
        }

        /// <summary>
        /// Moves the JobChanged subscription from the old rules to the new ones, so only the
        /// current job raises events here. MarkChange then lets the next free timer tick discard
        /// the queued source work and run Refresh(true).
        /// </summary>
        public JobRules JobRules
        {
            get
            {
                return _jobRules;
            }
            private set
            {
                if (!Equals(_jobRules,
                            value))
                {
                    if (_jobRules != null)
                    {
                        _jobRules.JobChanged -= _jobRules_JobChanged;
                    }

                    _jobRules = value;

                    if (_jobRules != null)
                    {
                        _jobRules.JobChanged += _jobRules_JobChanged;
                    }

                    this.RaisePropertyChanged(nameof(JobRules));
                    _flagDataProcess.MarkChange();
                }
            }
        }

        /// <summary>
        /// Gate used by both container loads: with no job, Refresh starts nothing.
        /// </summary>
        public bool HaveJob
        {
            get
            {
                return _jobRules != null;
            }
        }

        public SourceContainerItemCollection SourceContainers
        {
            get
            {
                return _sourceContainerItemCollection;
            }
        }

        public TargetContainerItemCollection TargetContainers
        {
            get
            {
                return _targetContainerItemCollection;
            }
        }

        /// <summary>
        /// Setting a different handle records its ID for persistence and raises change
        /// notification. Setting null keeps the previously recorded ID.
        /// </summary>
        public FileCleanHandle CurrentDescriptor
        {
            get
            {
                return _previewDescriptorCurrent;
            }
            set
            {
                if (_previewDescriptorCurrent != value)
                {
                    this._previewDescriptorCurrent = value;

                    if (_previewDescriptorCurrent != null)
                    {
                        _lastSelectedSource = _previewDescriptorCurrent.ID;
                    }

                    this.RaisePropertyChanged(nameof(CurrentDescriptor));
                }
            }
        }

        /// <summary>
        /// On a change, queues every format node directly under each target container's ItemTree,
        /// so a later tick reloads their outputs against the new source. Nested nodes of other
        /// types are not queued.
        /// </summary>
        public ISourceDescriptor SourceDescriptorCurrent
        {
            get
            {
                return _sourceDescriptorCurrent;
            }
            set
            {
                if (_sourceDescriptorCurrent != value)
                {
                    this._sourceDescriptorCurrent = value;

                    foreach (var targetContainer in _targetContainerItemCollection)
                    {
                        foreach (var treeItemFormat in targetContainer.ItemTree.Children.OfType<OutputTreeItemFormat>())
                        {
                            _listRefreshTargetFormats.Add(treeItemFormat);
                        }
                    }

                    this.RaisePropertyChanged(nameof(SourceDescriptorCurrent));
                }
            }
        }

        public ITracker TaskLoadSourceContainer
        {
            get
            {
                return _trackerLoadSourceContainer;
            }
            set
            {
                if (this.SetAndNotify(ref _trackerLoadSourceContainer,
                                      value,
                                      nameof(TaskLoadSourceContainer)))
                {
                    this.RaisePropertyChanged(nameof(IsLoadingSourceContainer));
                }
            }
        }

        /// <summary>
        /// False when no load tracker is set; otherwise true until the tracker reports completion.
        /// The same pattern backs the other two loading flags.
        /// </summary>
        public InvertableBool IsLoadingSourceContainer
        {
            get
            {
                return _trackerLoadSourceContainer == null ? (InvertableBool)false : (InvertableBool)!_trackerLoadSourceContainer.IsCompleted();
            }
        }

        public ITracker TaskLoadTargetContainer
        {
            get
            {
                return _trackerLoadTargetContainer;
            }
            set
            {
                if (this.SetAndNotify(ref _trackerLoadTargetContainer,
                                      value,
                                      nameof(TaskLoadTargetContainer)))
                {
                    this.RaisePropertyChanged(nameof(IsLoadingTargetContainer));
                }
            }
        }

        public InvertableBool IsLoadingTargetContainer
        {
            get
            {
                return _trackerLoadTargetContainer == null ? (InvertableBool)false : (InvertableBool)!_trackerLoadTargetContainer.IsCompleted();
            }
        }

        public ITracker TaskResolveSources
        {
            get
            {
                return _trackerResolveSources;
            }
            set
            {
                if (this.SetAndNotify(ref _trackerResolveSources,
                                      value,
                                      nameof(TaskResolveSources)))
                {
                    this.RaisePropertyChanged(nameof(IsResolvingSources));
                }
            }
        }

        public InvertableBool IsResolvingSources
        {
            get
            {
                return _trackerResolveSources == null ? (InvertableBool)false : (InvertableBool)!_trackerResolveSources.IsCompleted();
            }
        }

        /// <summary>
        /// Located once from the application services on first use and cached after that.
        /// </summary>
        private IDataStreamResourceService SharedResources
        {
            get
            {
                return _sharedResource ?? (_sharedResource = ZoneApplication.Current.Services.Locate<IDataStreamResourceService>());
            }
        }

        /// <summary>
        /// Located from the zone on first access. A null lookup is not cached, so the next access
        /// tries again.
        /// </summary>
        public IDocumentContainer Document
        {
            get
            {
                if (_documentContainer == null)
                {
                    _documentContainer = this.Zone.Locate<IDocumentContainer>();
                }

                return _documentContainer;
            }
        }

        /// <summary>
        /// Set by Added or Changed job events to show that the lists may be stale. A forced Refresh
        /// clears it.
        /// </summary>
        public bool HighlightRefresh
        {
            get
            {
                return _highlightRefresh;
            }
            set
            {
                this.SetAndNotify(ref _highlightRefresh,
                                  value,
                                  nameof(HighlightRefresh));
            }
        }

        /// <summary>
        /// Each change of text calls UpdateFilteredDescriptors.
        /// </summary>
        public string SearchText
        {
            get
            {
                return _searchText;
            }
            set
            {
                if (this.SetAndNotify(ref _searchText,
                                      value,
                                      nameof(SearchText)))
                {
                    UpdateFilteredDescriptors();
                }
            }
        }

        #endregion Public Properties

        /// <summary>
        /// A container load starts when its collection is empty or the refresh is forced. For
        /// example, Refresh(false) with three loaded source containers and no targets starts only
        /// the target load. Each Start method also refuses to run while its own load is pending or
        /// no job is set.
        /// </summary>
        public void Refresh(bool forceRefresh)
        {
            if (forceRefresh)
            {
                this.HighlightRefresh = false;
            }

            if (_sourceContainerItemCollection.Count == 0 ||
                forceRefresh)
            {
                StartLoadSourceContainer();
            }

            if (_targetContainerItemCollection.Count == 0 ||
                forceRefresh)
            {
                StartLoadTargetContainer();
            }
        }

        /// <summary>
        /// Added and Changed only raise the highlight and do not reload anything. Removed drops the
        /// entries for that rule ID from both collections, but only when the item is a
        /// JobRule_Base. Other actions are ignored.
        /// </summary>
        private void _jobRules_JobChanged(JobRules sender,
                                          JobChangeEventArgs args)
        {
            switch (args.Action)
            {
                case JobChangeAction.Added:
                case JobChangeAction.Changed:
                    this.HighlightRefresh = true;
                    break;

                case JobChangeAction.Removed:
                    if (args.Item is DataStream.Engine.Job.Rules.JobRule_Base repoItem)
                    {
                        _sourceContainerItemCollection.RemoveRule(repoItem.ID);

                        _targetContainerItemCollection.RemoveRule(repoItem.ID);
                    }

                    break;
            }
        }

        #region Commands

        /// <summary>
        /// Each command is built on first access and reused after that, so bindings always see the
        /// same instance.
        /// </summary>
        public RelayCommand CommandSearchClear
        {
            get
            {
                return _relayCmdSearchClear ?? (_relayCmdSearchClear = new RelayCommand(ActionSearchClear,
                                                                                        ActionCanSearchClear));
            }
        }

        public RelayCommand CommandRefresh
        {
            get
            {
                return _relayCmdRefresh ?? (_relayCmdRefresh = new RelayCommand(ActionRefresh,
                                                                                CanRefresh));
            }
        }

        public RelayCommand CommandShowDataDesigner
        {
            get
            {
                return _relayCmdShowDataDesigner ?? (_relayCmdShowDataDesigner = new RelayCommand(ActionShowDataDesigner,
                                                                                                  CanShowDataDesigner));
            }
        }

        public RelayCommand CommandProcess
        {
            get
            {
                return _relayCmdProcess ?? (_relayCmdProcess = new RelayCommand(ActionProcess,
                                                                                CanProcess));
            }
        }

        private void ActionSearchClear(object objParam)
        {
            SearchText = string.Empty;
        }

        /// <summary>
        /// Enabled only when neither container load is running and there is search text to clear.
        /// </summary>
        private bool ActionCanSearchClear(object objParam)
        {
            return !(bool)IsLoadingSourceContainer &&
                   !(bool)IsLoadingTargetContainer &&
                   !string.IsNullOrEmpty(_searchText);
        }

        /// <summary>
        /// The parameter picks the work. The panel itself triggers an immediate forced refresh. A
        /// container or tree node is queued for the timer instead of being loaded here. Any other
        /// object does nothing.
        /// </summary>
        private void ActionRefresh(object obj)
        {
            if (Equals(this,
                       obj))
            {
                Refresh(true);

                return;
            }
            else if (obj is SourceContainerItem paramSourceContainer)
            {
                _listRefreshSourceContainers.Add(paramSourceContainer);

                return;
            }
            else if (obj is ProfileTreeItemProfile treeItemProfile)
            {
                _listRefreshSourceProfiles.Add(treeItemProfile);

                return;
            }
            else if (obj is TargetContainerItem paramTargetContainer)
            {
                _listRefreshTargetContainers.Add(paramTargetContainer);

                return;
            }
            else if (obj is OutputTreeItemFormat paramOutputFormat)
            {
                _listRefreshTargetFormats.Add(paramOutputFormat);

                return;
            }
        }

        /// <summary>
        /// Accepts the same types that ActionRefresh dispatches on. For the panel itself it tests
        /// the type, while the action compares against this instance.
        /// </summary>
        private bool CanRefresh(object obj)
        {
            return obj is PanelJobThroughPutModel ||
                   obj is SourceContainerItem ||
                   obj is ProfileTreeItemProfile ||
                   obj is TargetContainerItem ||
                   obj is OutputTreeItemFormat;
        }

        /// <summary>
        /// A source descriptor gets a preview handle with a null target, and an output descriptor
        /// pairs its source and target. The handle is assigned before the open message is
        /// broadcast, so it is already in place when the message goes out.
        /// </summary>
        private void ActionShowDataDesigner(object obj)
        {
            if (obj is ProfileTreeItemDescriptor sourceDescriptor)
            {
                this.CurrentDescriptor = new FileCleanHandle(sourceDescriptor.SourceDescriptor,
                                                             null);

                Zone.Mediator.SendAll(this,
                                      new MsgShowDataDesigner { Open = true });
            }
            else if (obj is OutputTreeItemDescriptor outputDescriptor)
            {
                this.CurrentDescriptor = new FileCleanHandle(outputDescriptor.SourceDescriptor,
                                                             outputDescriptor.TargetDescriptor);

                Zone.Mediator.SendAll(this,
                                      new MsgShowDataDesigner { Open = true });
            }
        }

        private bool CanShowDataDesigner(object obj)
        {
            return obj is ProfileTreeItemDescriptor ||
                   obj is OutputTreeItemDescriptor;
        }

        /// <summary>
        /// ISourceDescriptorContainer is tested first, so an object that implements both interfaces
        /// takes the source path. That path resolves the sources in the background and then
        /// processes them, while descriptor pairs go straight to processing. Both lists are
        /// materialised with ToList before they are handed on.
        /// </summary>
        private void ActionProcess(object obj)
        {
            if (obj is ISourceDescriptorContainer paramSource)
            {
                this.StartResolveSources(paramSource.ResolveSources()
                                                    .ToList());
            }
            else if (obj is IDescriptorPairContainer paramDescriptorPair)
            {
                this.StartProcessTasks(paramDescriptorPair.ResolveDescriptors()
                                                          .ToList());
            }
        }

        private bool CanProcess(object obj)
        {
            return obj is ISourceDescriptorContainer ||
                   obj is IDescriptorPairContainer;
        }

        #endregion Commands

        /// <summary>
        /// The whole body is skipped while a source-container load is running, so queued target
        /// work waits for it too. After that, a pending debounce runs a forced refresh and discards
        /// the queued source items but keeps the target queues. Otherwise the first non-empty
        /// queue, in the order source containers, profiles, target containers, formats, is loaded
        /// with a fresh executor and cleared. For example, with one source container and one format
        /// queued, the container loads on this tick and the format on a tick at least 50 ms later.
        /// </summary>
        private void _timerUpdate_Tick(object sender,
                                       EventArgs e)
        {
            if (((bool)IsLoadingSourceContainer) == false)
            {
                if (_flagDataProcess.PerformChange())
                {
                    // Only the source queues are cleared here; queued target containers and
                    // formats survive and drain on later ticks.
                    _listRefreshSourceContainers.Clear();
                    _listRefreshSourceProfiles.Clear();

                    this.Refresh(true);
                }
                else if (_listRefreshSourceContainers.Count > 0)
                {
                    // Each drained batch gets a new executor built from the current JobRules, so
                    // loads always run against the rules as they are at tick time.
                    JobExecutor jobExecutor = this.JobRules.CreateExecutor(new JobEnvironment());

                    foreach (var source in _listRefreshSourceContainers)
                    {
                        source.StartLoadSource(jobExecutor);
                    }

                    _listRefreshSourceContainers.Clear();
                }
                else if (_listRefreshSourceProfiles.Count > 0)
                {
                    JobExecutor jobExecutor = this.JobRules.CreateExecutor(new JobEnvironment());

                    foreach (var source in _listRefreshSourceProfiles)
                    {
                        source.StartLoadSource(jobExecutor);
                    }

                    _listRefreshSourceProfiles.Clear();
                }
                else if (_listRefreshTargetContainers.Count > 0)
                {
                    JobExecutor jobExecutor = this.JobRules.CreateExecutor(new JobEnvironment());

                    foreach (var target in _listRefreshTargetContainers)
                    {
                        target.StartLoadTarget(jobExecutor);
                    }

                    _listRefreshTargetContainers.Clear();
                }
                else if (_listRefreshTargetFormats.Count > 0)
                {
                    JobExecutor jobExecutor = this.JobRules.CreateExecutor(new JobEnvironment());

                    foreach (var target in _listRefreshTargetFormats)
                    {
                        target.StartLoadTarget(jobExecutor,
                                               _sourceDescriptorCurrent);
                    }

                    _listRefreshTargetFormats.Clear();
                }
            }
        }

        /// <summary>
        /// Queues the container for the next free timer tick.
        /// </summary>
        public void StartFetchItems(SourceContainerItem targetContainerItem)
        {
            _listRefreshSourceContainers.Add(targetContainerItem);
        }

        public void StartFetchItems(ProfileTreeItemProfile treeItemProfile)
        {
            _listRefreshSourceProfiles.Add(treeItemProfile);
        }

        /// <summary>
        /// When nothing is previewed yet, the profile's first descriptor child is selected and
        /// becomes the preview handle, with a null target. A profile with no descriptor children,
        /// or an existing preview, leaves everything unchanged.
        /// </summary>
        public void CompleteFetchItems(ProfileTreeItemProfile treeItemProfile)
        {
            if (this.CurrentDescriptor == null)
            {
                ProfileTreeItemDescriptor descriptor0 = treeItemProfile.Children.OfType<ProfileTreeItemDescriptor>()
                                                                       .FirstOrDefault();

                if (descriptor0 != null)
                {
                    descriptor0.IsSelected = true;

                    this.CurrentDescriptor = new FileCleanHandle(descriptor0.SourceDescriptor,
                                                                 null);
                }
            }
        }

        /// <summary>
        /// Goes through the SourceDescriptorCurrent setter, so choosing a new source queues all
        /// target format nodes for a reload.
        /// </summary>
        public void SourceItemSelected(ProfileTreeItemDescriptor profileTreeItemDescriptor)
        {
            this.SourceDescriptorCurrent = profileTreeItemDescriptor.SourceDescriptor;
        }

        /// <summary>
        /// Queues the target container for the next free timer tick.
        /// </summary>
        public void StartFetchItems(TargetContainerItem targetContainerItem)
        {
            _listRefreshTargetContainers.Add(targetContainerItem);
        }

        /// <summary>
        /// Queues the format node for the next free timer tick. It is loaded against whichever
        /// source descriptor is current when the queue drains.
        /// </summary>
        public void StartFetchItems(OutputTreeItemFormat treeItemFormat)
        {
            _listRefreshTargetFormats.Add(treeItemFormat);
        }

        public void TargetItemSelected(OutputTreeItemDescriptor outputTreeItemDescriptor)
        {
        }

        ///////////////////////////////////////////////////////////
        #region Mediator

        private bool Handler_MsgSourceJobChanged(object sender,
                                                 MsgSourceJobChanged targetChanged)
        {
            // Re-reads the document's current page. It returns true after adopting a job editor
            // page, and false when the current page is anything else, in which case JobContainer
            // keeps its previous value.
            if (this.Document.PageCurrent is PageEditorJobModel pagezJobEditor)
            {
                this.JobContainer = pagezJobEditor;

                return true;
            }

            return false;
        }

        #endregion Mediator
        ///////////////////////////////////////////////////////////
        #region Source Load Thread

        private void StartLoadSourceContainer()
        {
            // Does nothing while a source load is pending or no job is set. Storing the tracker
            // makes IsLoadingSourceContainer read true, which also pauses the timer's queue
            // draining until the load finishes.
            if (((bool)this.IsLoadingSourceContainer) == false &&
                this.HaveJob)
            {
                FindSourceContainersParams param = new FindSourceContainersParams
                { ProcessorExecutor = this.JobRules.CreateExecutor(new JobEnvironment()) };

                this.TaskLoadSourceContainer = this.SharedResources.SharedProcessor.Start<FindSourceContainersAction,
                                                                                          FindSourceContainersParams,
                                                                                          FindSourceContainersResult>(param,
                                                                                                                      AsyncLoadSourceContainerComplete);
            }
        }

        /// <summary>
        /// Reading Result may throw when the action failed. The exception is swallowed and null is
        /// posted instead, so the dispatcher side still clears the tracker and the panel does not
        /// stay in the loading state.
        /// </summary>
        private void AsyncLoadSourceContainerComplete(ITracker<FindSourceContainersResult> tracker)
        {
            FindSourceContainersResult result = null;

            try
            {
                result = tracker.Result;
            }
            catch (Exception)
            { }

            // BeginInvoke queues the UI-side handler on the application dispatcher without
            // waiting, so the collection is only changed on the UI thread.
            Application.Current.Dispatcher.BeginInvoke(new Action<FindSourceContainersResult>(SyncLoadSourceContainerComplete),
                                                       result);
        }

        /// <summary>
        /// Clears the tracker before anything else, so the loading flag drops even when the load
        /// failed. A null result leaves the existing containers in place.
        /// </summary>
        private void SyncLoadSourceContainerComplete(FindSourceContainersResult targetResult)
        {
            this.TaskLoadSourceContainer = null;

            if (targetResult != null)
            {
                var results = targetResult.Result;

                _sourceContainerItemCollection.Load(results);
            }
        }

        #endregion Source Load Thread

        ///////////////////////////////////////////////////////////
        #region Output Load Thread

        private void StartLoadTargetContainer()
        {
            // Same guards as the source load, but against the target tracker. A running target
            // load does not pause the timer.
            if (((bool)this.IsLoadingTargetContainer) == false &&
                this.HaveJob)
            {
                FindTargetContainersParams param = new FindTargetContainersParams
                { ProcessorExecutor = this.JobRules.CreateExecutor(new JobEnvironment()) };

                this.TaskLoadTargetContainer = this.SharedResources.SharedProcessor.Start<FindTargetContainersAction,
                                                                                          FindTargetContainersParams,
                                                                                          FindTargetContainersResult>(param,
                                                                                                                      AsyncLoadTargetContainerComplete);
            }
        }

        /// <summary>
        /// A failed target load is swallowed and posted as null, just like the source load.
        /// </summary>
        private void AsyncLoadTargetContainerComplete(ITracker<FindTargetContainersResult> tracker)
        {
            FindTargetContainersResult result = null;

            try
            {
                result = tracker.Result;
            }
            catch (Exception)
            { }

            Application.Current.Dispatcher.BeginInvoke(new Action<FindTargetContainersResult>(SyncLoadTargetContainerComplete),
                                                       result);
        }

        /// <summary>
        /// Clears the target tracker first, then loads the results only when a result arrived. A
        /// null result leaves the existing target containers in place.
        /// </summary>
        private void SyncLoadTargetContainerComplete(FindTargetContainersResult targetResult)
        {
            this.TaskLoadTargetContainer = null;

            if (targetResult != null)
            {
                var results = targetResult.Result;

                _targetContainerItemCollection.Load(results);
            }
        }

        #endregion Output Load Thread

        ///////////////////////////////////////////////////////////
        #region Process Thread

        private void StartResolveSources(List<ISourceDescriptor> sourceDescriptors,
                                         int? maximumTasks = null)
        {
            // With no JobRules there is no executor and the request is silently dropped, leaving
            // TaskResolveSources untouched. ActionProcess never passes maximumTasks, so it stays
            // null there.
            JobExecutor jobExecutor = this.JobRules?.CreateExecutor(new JobEnvironment());

            if (jobExecutor != null)
            {
                CreateSourceDescriptorsParams param = new DataStream.Engine.Actions.Process.CreateSourceDescriptorsParams
                {
                    ProcessorExecutor = jobExecutor,
                    SourceDescriptors = sourceDescriptors,
                    MaximumTasks = maximumTasks
                };

                this.TaskResolveSources = this.SharedResources.SharedProcessor.Start<CreateSourceDescriptorsAction,
                                                                                               DataStream.Engine.Actions.Process.CreateSourceDescriptorsParams,
                                                                                               CreateSourceDescriptorsResult>(param,
                                                                                                                              AsyncResolveSourcesComplete);
            }
        }

        /// <summary>
        /// Failures are swallowed, so null reaches the dispatcher and processing is skipped.
        /// </summary>
        private void AsyncResolveSourcesComplete(ITracker<CreateSourceDescriptorsResult> tracker)
        {
            CreateSourceDescriptorsResult result = null;

            try
            {
                result = tracker.Result;
            }
            catch (Exception)
            { }

            Application.Current.Dispatcher.BeginInvoke(new Action<CreateSourceDescriptorsResult>(SyncResolveSourcesComplete),
                                                       result);
        }

        /// <summary>
        /// A null result gives a null list, which StartProcessTasks ignores.
        /// </summary>
        private void SyncResolveSourcesComplete(CreateSourceDescriptorsResult sourceResult)
        {
            this.TaskResolveSources = null;

            this.StartProcessTasks(sourceResult?.DescriptorList);
        }

        /// <summary>
        /// Hands the descriptor pairs, together with the cleaners resolved for the current
        /// JobRules, to the document's processing, labelled "Preview Panel". A null list starts
        /// nothing.
        /// </summary>
        private void StartProcessTasks(List<DescriptorPair> sourceResult)
        {
            if (sourceResult == null)
            {
                return;
            }

            var cleans = this.Document.ResolveJobCleanersExecutor(this.JobRules);

            this.Document.StartProcessing(sourceResult,
                                          cleans,
                                          "Preview Panel");
        }

        #endregion Process Thread

        private void UpdateFilteredDescriptors()
        {
            if (!string.IsNullOrEmpty(_searchText))
            {
                string searchWildCard = Search.MakeOpenWildcard(_searchText);
            }
        }

        /// <summary>
        /// Restores the last selected source ID, defaulting to 0 when no value is stored.
        /// </summary>
        private void SettingsLoad()
        {
            _lastSelectedSource = base.ViewSettings.GetValue("SourceLastSelected",
                                                             0);
        }

        /// <summary>
        /// Writes the last selected source ID back to the view settings under the same key that
        /// SettingsLoad reads.
        /// </summary>
        private void SettingsSave()
        {
            base.ViewSettings["SourceLastSelected"] = _lastSelectedSource;
        }
    }
}
