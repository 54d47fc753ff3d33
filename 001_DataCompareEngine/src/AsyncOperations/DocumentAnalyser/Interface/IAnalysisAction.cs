/*
 * Declares an analysis step whose Execute returns a TResult, given a bool-returning delegate.
 */
using System;

namespace DataCompare.Engine.AsyncOperations.DocumentAnalyser.Interface
{

    public interface IAnalysisAction<TResult>
    {
        TResult Execute(Func<bool> funcRunning);
    }
}
