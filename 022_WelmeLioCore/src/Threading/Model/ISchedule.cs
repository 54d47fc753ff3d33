/*
 * Contract for schedules: whether one is active, and milliseconds until its next run.
 */
namespace WelmeLio.Core.Threading.Model
	{
	using System;

	public interface ISchedule
		{
		Int32 TimeUntilNextRun(DateTime dtAnchor);
		Boolean IsRunable();
		}
	}
