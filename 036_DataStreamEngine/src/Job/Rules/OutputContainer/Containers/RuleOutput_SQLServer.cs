/*
 * Output rule that writes each source into a SQL Server table. Targets get OpenConnection as a
 * delegate, not an open connection, so a connection opens only when the target calls it.
 * OpenConnection chooses a Windows login or UserName with the password decrypted at that moment.
 * Only RuleFormat_SQLTable is accepted; other formats give null.
 */
using System.IO;
using DataApp.Shared.Engine.Exchange.LoggerDescriptor.Interface;
using DataApp.Shared.Engine.Exchange.Shaper.Interface;
using DataApp.Shared.Engine.Exchange.Source.Interface;
using DataApp.Shared.Engine.Exchange.Target.Interface;
using DataStream.Engine.Descriptor.Target;
using DataStream.Engine.Job.Rules.OutputContainer.Shared;
using DataStream.Engine.Job.Rules.OutputFormat.Formatters;
using DataStream.Engine.Job.Rules.OutputFormat.Shared;
using WelmeLio.Core.Data.FactorySql;
using WelmeLio.Core.Encrypt;

namespace DataStream.Engine.Job.Rules.OutputContainer.Containers
{
    /// <summary>
    /// Writes each source into a table of a SQL Server database (Windows login, or UserName and
    /// UserPassword when UseIntegratedSecurity is off); the table is
    /// named TableName, or after the source file when TableName is empty. Of the formats it
    /// holds the SQL table.
    /// </summary>
    public class RuleOutput_SQLServer : RuleOutput_Base
    {
        private string _serverName = string.Empty;
        private string _dataBaseName = string.Empty;
        private string _tableName = string.Empty;
        /// <summary>
        /// On by default, so a new rule uses the Windows login and ignores UserName and
        /// UserPassword.
        /// </summary>
        private bool _useIntegratedSecurity = true;
        private string _userName = string.Empty;
        private string _userPassword = string.Empty;

        public string ServerName { get => _serverName; set => SetAndNotify(ref _serverName, value); }

        public string DataBaseName { get => _dataBaseName; set => SetAndNotify(ref _dataBaseName, value); }

        public string TableName { get => _tableName; set => SetAndNotify(ref _tableName, value); }

        public bool UseIntegratedSecurity { get => _useIntegratedSecurity; set => SetAndNotify(ref _useIntegratedSecurity, value); }

        public string UserName { get => _userName; set => SetAndNotify(ref _userName, value); }

        /// <summary>
        /// Kept encrypted (PasswordHelper).
        /// </summary>
        public string UserPassword { get => _userPassword; set => SetAndNotify(ref _userPassword, value); }

        public SqlScopeConnection OpenConnection()
        {
            // The stored password is decrypted only here, each time a connection is opened.
            return UseIntegratedSecurity
                ? SqlScopeConnection.OpenDataBase(ServerName, DataBaseName)
                : SqlScopeConnection.OpenDataBase(ServerName, DataBaseName, UserName, PasswordHelper.DecryptString(UserPassword));
        }

        public override ITargetDescriptor CreateTarget(ISourceDescriptor source)
        {
            return new TargetDescriptorSqlServer(ServerName, DataBaseName, GetTableName(source), OpenConnection);
        }

        protected override ITargetDescriptor CreateTarget(ISourceDescriptor source, RuleFormat_Base format, ITargetNamer shaper, ILoggerDescriptor logger)
        {
            return format is RuleFormat_SQLTable ? new TargetDescriptorSqlServer(ServerName, DataBaseName, GetTableName(source), OpenConnection, shaper, logger) : null;
        }

        /// <summary>
        /// Example: with TableName empty, "sales.csv" goes to table "sales". With TableName
        /// "Orders", every source goes into "Orders".
        /// </summary>
        private string GetTableName(ISourceDescriptor source) => string.IsNullOrEmpty(TableName) ? Path.GetFileNameWithoutExtension(source.Name) : TableName;
    }
}
