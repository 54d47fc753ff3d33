/*
 * Reports whether a schedule may run and the time until its next run, measured from an anchor
 * time.
 */
using System;

namespace WelmeLio.Core.Threading.Model
{
    public interface ISchedule
    {
        bool                IsRunable();
        int                 TimeUntilNextRun(DateTime dtAnchor);
    }
}
