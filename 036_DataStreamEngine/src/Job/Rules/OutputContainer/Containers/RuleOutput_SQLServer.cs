using System.IO;
using DataApp.Shared.Engine.Exchange.Source.Interface;
using DataApp.Shared.Engine.Exchange.Target.Interface;
using DataStream.Engine.Descriptor.Target;

namespace DataStream.Engine.Job.Rules.OutputContainer.Containers
{
    /// <summary>
    /// Writes each source into a table of a SQL Server database (Windows login); the table is
    /// named TableName, or after the source file when TableName is empty.
    /// </summary>
    public class RuleOutput_SQLServer : RuleOutput_Base
    {
        public string ServerName { get; set; } = string.Empty;

        public string DataBaseName { get; set; } = string.Empty;

        public string TableName { get; set; } = string.Empty;

        public override ITargetDescriptor CreateTarget(ISourceDescriptor source)
        {
            string strTable = string.IsNullOrEmpty(TableName) ? Path.GetFileNameWithoutExtension(source.Name) : TableName;
            return new TargetDescriptorSqlServer(ServerName, DataBaseName, strTable);
        }
    }
}
