/*
 * Base view model for editing a cleaner reference rather than a job rule. It holds the reference
 * and the job container, and it forwards each PropertyChanged name from the reference to
 * OnReferenceChanged for subclasses. The subscription is removed on disposal. It also exposes the
 * application's resource service to subclasses.
 */
using DataStream.Engine.Job;
using DataStream.Engine.Job.CleanerManagement;
using DataStream.WPFGUI.Contract;
using DataStream.WPFGUI.EditorJob.Interface;
using WelmeLio.ApplicationCore.WPF.ViewModel;
using WelmeLio.Core.Architecture.ZoneManager;

namespace DataStream.WPFGUI.EditorJob
{
    public class JobEditorModel_CleanerBase<TCleanRef> : BaseComponentViewModel where TCleanRef : CleanerReference
    {
        private IDataStreamResourceService _sharedResource;
        private readonly IJobContainer _jobContainer;
        private TCleanRef _cleanerReference;

        protected JobEditorModel_CleanerBase(IJobContainer jobContainer, TCleanRef cleanerReference)
        {
            _jobContainer = jobContainer;

            _cleanerReference = cleanerReference;
            // cleanerReference must not be null; this handler is removed again in DisposeObject.
            _cleanerReference.PropertyChanged += _cleanerReference_PropertyChanged;
        }

        protected override void DisposeObject()
        {
            if (_cleanerReference != null)
            {
                _cleanerReference.PropertyChanged -= _cleanerReference_PropertyChanged;
                _cleanerReference = null;
            }

            base.DisposeObject();
        }

        /// <summary>
        /// Located through the application's service registry on first access and cached
        /// afterwards, so ZoneApplication.Current must exist by the time a subclass first reads
        /// this.
        /// </summary>
        protected IDataStreamResourceService SharedResources => _sharedResource ?? (_sharedResource = ZoneApplication.Current.Services.Locate<IDataStreamResourceService>());

        public TCleanRef Rule => _cleanerReference;

        public IJobContainer JobContainer => _jobContainer;

        public JobRules JobRules => _jobContainer?.JobRules;

        protected virtual void OnReferenceChanged(string propertyName)
        {
        }
        private void _cleanerReference_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            OnReferenceChanged(e.PropertyName);
        }
    }
}
