/*
 * Callbacks a task uses to wake its manager and to report its start, errors and completion.
 */
using System;

namespace WelmeLio.Core.Architecture.Threading
{
    public interface ITaskManager
    {
        void WakeManager();
        void TaskStarting(ITask task);
        void ReportError(Exception expError);
        void TaskComplete(ITask task);
    }
}
