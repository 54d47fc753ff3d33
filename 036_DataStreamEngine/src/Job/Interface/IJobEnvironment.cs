using System;
using DataApp.Shared.Engine.FormatList;

namespace DataStream.Engine.Job.Interface
{
    /// <summary>
    /// What a Job takes from the application that runs it: the data profile of a file extension
    /// (null when none fits).
    /// </summary>
    public interface IJobEnvironment
    {
        Func<string, DataProfile> ResolveProfile { get; }
    }
}
