/*
 * Finds the base tables of a SQL Server database and yields one source descriptor for each table
 * that a SQL table profile of this container matches. Without a profile argument, the profiles are
 * taken from the Job root's SourceProfiles whose ContainerID equals this rule's ID. With a profile
 * argument, only that profile counts. FindTables reads the table names over a connection from
 * OpenConnection and hands the OpenConnection method itself to each descriptor, so a source can
 * open its own connection when it is read.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using DataApp.Shared.Engine.Exchange.Source.Interface;
using DataApp.Shared.Engine.FormatList;
using DataStream.Engine.Descriptor.Source;
using DataStream.Engine.Job.Interface;
using DataStream.Engine.Job.Rules.SourceContainer.Shared;
using DataStream.Engine.Job.Rules.SourceProfile.Profiles;
using DataStream.Engine.Job.Rules.SourceProfile.Shared;
using WelmeLio.Core.Data.CRM.Interface;
using WelmeLio.Core.Data.FactorySql;
using WelmeLio.Core.Encrypt;

namespace DataStream.Engine.Job.Rules.SourceContainer.Containers
{
    /// <summary>
    /// The tables of a SQL Server database that the Job's SQL table profiles for this container
    /// name.
    /// </summary>
    public class RuleSource_SQLServer : RuleSource_Base
    {
        private string _serverName = string.Empty;
        private string _dataBaseName = string.Empty;
        /// <summary>
        /// When true, OpenConnection passes neither UserName nor UserPassword.
        /// </summary>
        private bool _useIntegratedSecurity = true;
        private string _userName = string.Empty;
        private string _userPassword = string.Empty;

        public string ServerName { get => _serverName; set => SetAndNotify(ref _serverName, value); }

        public string DataBaseName { get => _dataBaseName; set => SetAndNotify(ref _dataBaseName, value); }

        public bool UseIntegratedSecurity { get => _useIntegratedSecurity; set => SetAndNotify(ref _useIntegratedSecurity, value); }

        public string UserName { get => _userName; set => SetAndNotify(ref _userName, value); }

        /// <summary>
        /// Kept encrypted (PasswordHelper).
        /// </summary>
        public string UserPassword { get => _userPassword; set => SetAndNotify(ref _userPassword, value); }

        public SqlScopeConnection OpenConnection()
        {
            // The password is decrypted only when a connection is opened, and the property keeps
            // the encrypted text.
            return UseIntegratedSecurity
                ? SqlScopeConnection.OpenDataBase(ServerName, DataBaseName)
                : SqlScopeConnection.OpenDataBase(ServerName, DataBaseName, UserName, PasswordHelper.DecryptString(UserPassword));
        }

        /// <summary>
        /// Each table is read in the CSV profile (the cells come as text).
        /// </summary>
        public override IEnumerable<ISourceDescriptor> FindSources(IJobEnvironment environment)
        {
            // If the rule is not under a JobRules root, profiles is null and FindTables yields
            // nothing.
            List<RuleProfile_SQLTable> profiles = (GetRootElement() as JobRules)?.SourceProfiles.OfType<RuleProfile_SQLTable>().Where(profile => profile.ContainerID == ID).ToList();
            return FindTables(environment, profiles);
        }

        /// <summary>
        /// The tables that a SQL table profile names.
        /// </summary>
        public override IEnumerable<ISourceDescriptor> FindSources(IJobEnvironment environment, RuleProfile_Base profile)
        {
            // A profile of any other type becomes null, so no table is found for it.
            return FindTables(environment, profile is RuleProfile_SQLTable profileTable ? new List<RuleProfile_SQLTable> { profileTable } : null);
        }

        private IEnumerable<ISourceDescriptor> FindTables(IJobEnvironment environment, List<RuleProfile_SQLTable> profiles)
        {
            // This check comes before any connection is opened, so the database is not touched
            // when no profile applies. Being an iterator, none of this runs until the result is
            // enumerated.
            if (profiles == null || profiles.Count == 0)
                yield break;

            // The CSV profile is resolved once and shared by every table, so the cells are read as
            // text.
            DataProfile dataProfile = environment.ResolveProfile(".csv");
            // ListTables runs once, and each table is yielded at most once even when several
            // profiles match it.
            foreach (string tableName in ListTables().Where(table => profiles.Any(profile => profile.IsTableMatch(table))))
            {
                // The method group is passed rather than an open connection, so this listing's
                // connection is already closed here.
                yield return new SourceDescriptorSqlTable(OpenConnection, ServerName, DataBaseName, tableName, dataProfile);
            }
        }

        /// <summary>
        /// Returns the names of the base tables in name order as one list, read completely before
        /// any descriptor is yielded.
        /// </summary>
        private List<string> ListTables()
        {
            List<string> tables = new List<string>();
            using (SqlScopeConnection connection = OpenConnection())
            using (IScopeInstance scope = connection.EnterUpdate())
            using (IDbCommand command = connection.Factory.CreateCommand())
            {
                // The command must use the scope's connection and transaction to run inside it.
                command.Connection = scope.Connection;
                command.Transaction = scope.Transaction;
                // The TABLE_TYPE filter leaves out views. The value is bound as a parameter, not
                // written into the SQL.
                command.CommandText = "SELECT TABLE_NAME FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_TYPE = @TableType ORDER BY TABLE_NAME";
                IDbDataParameter parameter = connection.Factory.CreateParameter("@TableType");
                parameter.Value = "BASE TABLE";
                command.Parameters.Add(parameter);
                using (IDataReader reader = command.ExecuteReader())
                {
                    // Column 0 is TABLE_NAME, the only column selected.
                    while (reader.Read())
                        tables.Add(reader.GetString(0));
                }
                // The scope is exited with false only after the reader has been closed.
                scope.Exit(false);
            }
            return tables;
        }
    }
}
