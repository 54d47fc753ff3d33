/*
 * Contract for a host that exposes the editor job model.
 */
using DataStream.Engine.Job;
using DataStream.WPFGUI.Model;

namespace DataStream.WPFGUI.EditorJobGroup.Interface
{
    public interface IEditJobHost
    { 

        EditorJobModel JobModel { get; }

    }
}
