using System;

namespace WelmeLio.Core.Threading.Background
{
    /// <summary>
    /// A task monitor provides task execution status information to the task workers.
    /// </summary>
    public interface IMonitor
    {
        bool                    IsExecuting();

        void                    Initialise(string strName, int intTaskSize);
        void                    Initialise(string strName);
        void                    Initialise(int intTaskSize);
        void                    SetMessageTemplate(string strMessage);
        void                    UpdateProgress(int intTaskPosition);
        void                    UpdateError(Exception expError);
    }
}
