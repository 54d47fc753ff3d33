/*
 * A JobRuleCollection holding cleaner references, adding nothing more.
 */
using DataStream.Engine.Job.Helper;

namespace DataStream.Engine.Job.CleanerManagement
{
    public class CleanerReferenceCollection : JobRuleCollection<CleanerReference>
    {
    }
}
