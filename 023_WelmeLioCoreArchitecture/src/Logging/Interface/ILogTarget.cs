/*
 * Disposable log destination with a MessageType filter, a method that narrows a source type
 * against it, and Write.
 */
using System;
using WelmeLio.Core.Architecture.Logging.Components;

namespace WelmeLio.Core.Architecture.Logging.Interface
{
    public interface ILogTarget : IDisposable
    {
        MessageType MessageFilter { get; }

        MessageType FilterType(MessageType mtSource);

        void Write(LogMessage lmOut);
    }
}
