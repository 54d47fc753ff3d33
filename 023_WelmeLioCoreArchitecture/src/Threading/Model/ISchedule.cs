/*
 * Says whether a task may run, and the time until its next run measured from an anchor time.
 */
using System;

namespace WelmeLio.Core.Architecture.Threading.Model
{
    public interface ISchedule
    {
        bool IsRunable();
        int TimeUntilNextRun(DateTime dtAnchor);
    }
}
