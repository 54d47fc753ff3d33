/*
 * Records whether a detect task found its resource: _DetectComplete stores the answer, stamps
 * Complete and posts a Found or Not found message to the task monitor.
 */
using System;
using WelmeLio.Core.WEBEngine.InternetFetch.Interfaces;
using WelmeLio.Core.WEBEngine.Versions.InternetFetch.Result.Shared;

namespace WelmeLio.Core.WEBEngine.Versions.InternetFetch.Result.Detect
{
    /// <summary>
    /// The result of a detect task: whether the resource exists.
    /// </summary>
    public class ResultDetect : ResultBase
    {
        /// <summary>
        /// Stays false until _DetectComplete runs.
        /// </summary>
        private bool _bExists;

        public ResultDetect(IResourceReader resourceReader) : base(resourceReader)
        {
        }

        public bool Exists
        {
            get { return _bExists; }
        }

        internal void _DetectComplete(ISiteFetchTaskMonitor taskMonitor, bool bExists)
        {
            _bExists = bExists;
            Complete = DateTime.Now;

            // taskMonitor is dereferenced, so a task nobody tracks must still pass a monitor, such
            // as EmptyMonitor.
            taskMonitor.UpdateMessage(bExists ? "Found" : "Not found");
        }
    }
}
