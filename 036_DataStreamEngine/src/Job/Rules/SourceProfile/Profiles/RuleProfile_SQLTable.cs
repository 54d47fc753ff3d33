/*
 * Lists the table markers of a SQL Server profile; a table is read when any marker matches its
 * name, so an empty list matches no table. The Tables setter makes this profile the owner of the
 * collection it is given.
 */
using System.Linq;
using DataStream.Engine.Job.Helper;
using DataStream.Engine.Job.Rules.SourceProfile.Shared;

namespace DataStream.Engine.Job.Rules.SourceProfile.Profiles
{
    /// <summary>
    /// Reads the tables of a SQL Server source that match one of its table markers.
    /// </summary>
    public class RuleProfile_SQLTable : RuleProfile_Base
    {
        private JobRuleCollection<TableMarker> _tables;

        public RuleProfile_SQLTable()
        {
            Tables = new JobRuleCollection<TableMarker>();
        }

        public JobRuleCollection<TableMarker> Tables { get => _tables; set { _tables = value; value?.SetOwner(this); } }

        public bool IsTableMatch(string tableName) => Tables.Any(marker => marker.IsMatch(tableName));

        public override object Clone()
        {
            RuleProfile_SQLTable clone = (RuleProfile_SQLTable)base.Clone();
            clone.Tables = new JobRuleCollection<TableMarker>();
            // The clone gets a fresh collection of cloned markers, owned by the clone through the
            // setter, so editing its markers leaves this profile's markers unchanged.
            clone.Tables.AddRange(Tables.Select(marker => (TableMarker)marker.Clone()));
            return clone;
        }
    }
}
