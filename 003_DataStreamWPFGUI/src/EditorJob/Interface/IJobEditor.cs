/*
 * Minimal contract that exposes one job rule, without extending the editor panel contract.
 */
using DataStream.Engine.Job.Rules;

namespace DataStream.WPFGUI.EditorJob.Interface
{
    public interface IJobEditor
    {
        JobRule_Base Rule { get; }

    }
}
