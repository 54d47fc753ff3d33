using System;
using WelmeLio.Core.Architecture.Threading.Background;

namespace WelmeLio.Core.Forms.Background
{
	/// <summary>
	/// Names the background task that started or finished.
	/// </summary>
	public class TaskChangeEventArgs : EventArgs
	{
		private readonly TaskMonitored _taskMonitored;

		public TaskChangeEventArgs(TaskMonitored taskMonitored)
		{
			_taskMonitored = taskMonitored;
		}

		public TaskMonitored Task
		{
			get { return _taskMonitored; }
		}
	}
}
