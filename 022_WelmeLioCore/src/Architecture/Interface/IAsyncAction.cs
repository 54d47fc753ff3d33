/*
 * Declares the contracts for asynchronous actions. An action receives a typed Monitor in both
 * Initialise and Execute and can be abandoned. The monitor carries the parameter and a settable
 * result, and takes name, size, message template, progress and error updates. A tracker gives the
 * caller read-only status, position, timing and result, with Cancel and WaitComplete. Every
 * parameter type must implement IParameter and every result type IResult.
 */
using WelmeLio.Core.Threading.Background;
using System;

namespace WelmeLio.Core.Architecture.Interface
{
    public interface IAsynAction<TParameter, TResult>
        where TParameter    : IParameter
        where TResult       : IResult
    {
        void        Initialise(Architecture.AsyncWorker.Monitor<TParameter, TResult> monitor);
        void        Execute(Architecture.AsyncWorker.Monitor<TParameter, TResult> monitor);
        void        Abandon();
    }

    /// <summary>
    /// This interface wins over the imported Threading.Background.IMonitor, because types of the
    /// enclosing namespace take precedence. It exposes a Running property where that interface has
    /// IsExecuting.
    /// </summary>
    public interface IMonitor
    {
        bool        Running         { get; }

        void        Initialise(string strName, int intTaskSize);
        void        Initialise(string strName);
        void        Initialise(int intTaskSize);
        void        SetMessageTemplate(string strMessage);
        void        UpdateProgress(int intTaskPosition);
        void        UpdateError(Exception expError);
    }

    public interface IMonitor<TParameter, TResult> : IMonitor
        where TParameter : IParameter
        where TResult : IResult
    {
        TParameter      Parameter   { get; }
        TResult         Result      { get; set; }
    }

    public interface ITracker : IDisposable
    {
        string      Name            { get; }
        Architecture.AsyncWorker.ActionState.Status
                    Status          { get; }
        int         TaskPosition    { get; }
        int         TaskSize        { get; }
        int         Age             { get; }
        int?        Duration        { get; }
        DateTime?   LastChange      { get; }

        string      GetStatusMessage();
        void        Cancel();
        void        WaitComplete(int intTimeOut);
        bool        IsCompleted();
        bool        IsSucessful();
    }

    public interface ITracker<TResult> : ITracker
        where TResult   : IResult
    {
        TResult     Result          { get; }
    }
}
