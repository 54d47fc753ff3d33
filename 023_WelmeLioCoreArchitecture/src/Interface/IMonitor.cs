/*
 * Progress side handed to running work. It sets a name and total size and a message template,
 * reports the current position, records errors, and exposes Running.
 */
using System;

namespace WelmeLio.Core.Architecture.Interface
{
    public interface IMonitor
    {
        bool Running { get; }
        int TaskPosition { get; }
        int TaskSize { get; }
        void Initialise(string strName, int intTaskSize);
        void Initialise(string strName);
        void Initialise(int intTaskSize);
        void SetMessageTemplate(string strMessage);
        void UpdateProgress(int intTaskPosition);
        void UpdateError(Exception expError);
    }
}
