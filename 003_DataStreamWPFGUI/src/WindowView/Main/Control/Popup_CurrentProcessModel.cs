using System.Collections.Generic;
using System.Linq;
using DataApp.Shared.Engine.AsyncOperations.JobExecution;
using DataApp.Shared.Engine.DataClean;
using DataApp.Shared.Engine.Exchange.Model;
using DataStream.Engine.Job.Helper;
using DataStream.WPFGUI.Model;
using WelmeLio.Core.MVVM.ViewModel;

namespace DataStream.WPFGUI.WindowView.Main.Control
{
    /// <summary>
    /// The tasks sent for processing, one group per run, shown in the process popup.
    /// </summary>
    public class Popup_CurrentProcessModel : BaseViewModel
    {
        private readonly JobExecuteManager _jobProcessor;
        private readonly FileCleanHandleGroup _processGroups = new FileCleanHandleGroup();
        private readonly StatusReport _statusReport = new StatusReport();
        private bool _isOpen;

        public Popup_CurrentProcessModel(JobExecuteManager jobProcessor)
        {
            _jobProcessor = jobProcessor;
        }

        public FileCleanHandleGroup ProcessGroups => _processGroups;

        public bool IsOpen
        {
            get => _isOpen;
            set => SetAndNotify(ref _isOpen, value);
        }

        public bool IsProcessing => _processGroups.Any(group => (bool)group.IsProcessing);

        /// <summary>
        /// Queues the pairs that do not clash (a source written over itself, or two sources on one
        /// target, are shown as errors instead) and returns how many were queued.
        /// </summary>
        public int ProcessDescriptors(IEnumerable<DescriptorPair> listDescriptors, DataCleanExecutor cleanerExecutor, string sourceName)
        {
            FileCleanHandleCollection processGroup = new FileCleanHandleCollection(sourceName ?? string.Empty);
            int queued = 0;
            foreach (FileCleanHandle handle in new DescriptorConflictCheck().ProcessTasks(listDescriptors, pair => new FileCleanHandle(pair)).ToList())
            {
                if (handle.QueueTask(_jobProcessor, cleanerExecutor) != null)
                    queued++;
                processGroup.Add(handle);
            }
            if (processGroup.HaveHandles)
            {
                _processGroups.Insert(_processGroups.FindNewPosition(), processGroup);
                _jobProcessor.StartProcessing();
                CheckStatus();
            }
            return queued;
        }

        public void CheckStatus()
        {
            _statusReport.Reset();
            _processGroups.CheckStatus(_statusReport);
            RaisePropertyChanged(nameof(IsProcessing));
        }
    }
}
