using WelmeLio.Core.Architecture.Interface;

namespace WelmeLio.Core.Architecture.Events
{
	/// <summary>
	/// Provides data for task events.
	/// </summary>
	public class TaskEventEventArgs
	{
		/// <summary>
		/// May be null; the constructor does not check it.
		/// </summary>
		private readonly ITracker _tracker;
		
		/// <summary>
		/// Create a new instance of the class.
		/// </summary>
		public TaskEventEventArgs(ITracker tracker)
		{
			_tracker = tracker;
		}

		/// <summary>
		/// Gets the tracker associated with the event.
		/// </summary>
		public ITracker Tracker
		{
			get { return _tracker; }
		}
	}
}
