/*
 * Exposes selected rule settings of a job as variables named "ExternalID.Name" and writes such
 * variables back into the rules. ListVariables walks the rules from AllRules and yields directory
 * paths for directory source and output rules, and server and database names for SQL Server output
 * rules. ApplyVariables splits each key into rule ID and variable name, finds the matching rule by
 * ID and hands the pair to ApplyVariable. Both sides use the names SourceLocation, OutputLocation,
 * ServerName and DatabaseName, so a listed variable can be edited and applied back. Rules of any
 * other type yield nothing and accept nothing.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using DataStream.Engine.Job;
using DataStream.Engine.Job.Interface;
using DataStream.Engine.Job.Rules;
using DataStream.Engine.Job.Rules.OutputContainer.Containers;
using DataStream.Engine.Job.Rules.SourceContainer.Containers;
using WelmeLio.Core.Data;
using WelmeLio.Core.Data.Schema;
using WelmeLio.Core.Text.Serialisation.Scripting;
using WelmeLio.Core.TextTable.Storage.Shared.Interface;
using WelmeLio.Core.Data.FactorySql;
using WelmeLio.Core.IO.Extentions;
using WelmeLio.Core.IO;



namespace DataStream.Engine.Scripting.Script
{
    public static class ScriptJob
    {
        #region VariableResolver (Job)

        /// <summary>
        /// Concatenates the per-rule lists in the order AllRules returns them; as an iterator it
        /// reads the rules only when enumerated, not when called.
        /// </summary>
        public static IEnumerable<KeyValuePair<string, string>> ListVariables(JobRules jobRules)
        {
            foreach (JobRule_Base jobRule in jobRules.AllRules())
            {
                foreach (KeyValuePair<string, string> kvpVariable in ListVariables(jobRule))
                    yield return kvpVariable;
            }
        }

        /// <summary>
        /// Any rule not of the three matched types yields an empty sequence. Example: a SQL Server
        /// output rule with ExternalID "Out1" yields "Out1.ServerName" and "Out1.DatabaseName".
        /// </summary>
        public static IEnumerable<KeyValuePair<string, string>> ListVariables(IJobRule jobRule)
        {
            if (jobRule is RuleSource_Directory rule_SourceDirectory)
            {
                yield return new KeyValuePair<string, string>($"{jobRule.ExternalID}.SourceLocation", rule_SourceDirectory.DirectoryPath);
            }
            else if (jobRule is RuleOutput_Directory rule_OutputDirectory)
            {
                yield return new KeyValuePair<string, string>($"{jobRule.ExternalID}.OutputLocation", rule_OutputDirectory.DirectoryPath);
            }
            else if (jobRule is RuleOutput_SQLServer outputSQLServer)
            {
                yield return new KeyValuePair<string, string>($"{jobRule.ExternalID}.ServerName", outputSQLServer.ServerName);
                yield return new KeyValuePair<string, string>($"{jobRule.ExternalID}.DatabaseName", outputSQLServer.DataBaseName);
            }
        }

        public static int ApplyVariables(JobRules jobRules, IEnumerable<KeyValuePair<string, string>> enumVariables)
        {
            int count = 0;
            // The id part cannot contain a dot, so a key splits at its first dot:
            // "Out1.ServerName" gives id "Out1" and var "ServerName", and "a.b.c" gives id "a" and
            // var "b.c"; keys with no dot fail to match and are skipped.
            Regex regex = new Regex(@"(?<id>[\w\d_-]+)\.(?<var>.*)", RegexOptions.IgnoreCase | RegexOptions.Compiled);
            foreach (KeyValuePair<string, string> kvpVariable in enumVariables)
            {
                Match match = regex.Match(kvpVariable.Key);
                if (match.Success)
                {
                    string strExternalID = match.Groups["id"].Value;
                    string strVariableName = match.Groups["var"].Value;
                    // FirstOrDefault gives null for an unknown ID, which ApplyVariable reports as
                    // not applied; if several rules share an ID, only the first is changed.
                    if (ApplyVariable(jobRules.AllRules().FirstOrDefault(rule => string.Equals(rule.ExternalID, strExternalID, System.StringComparison.OrdinalIgnoreCase)), strVariableName, kvpVariable.Value))
                        count++;
                }
            }
            // Counts only variables actually assigned; unmatched keys, unknown IDs and unknown
            // names add nothing.
            return count;
        }

        /// <summary>
        /// Returns true only when the value was written to the rule; a null rule returns false.
        /// </summary>
        public static bool ApplyVariable(IJobRule jobRule, string variableName, string variableValue)
        {
            if (jobRule == null) return false;
            if (jobRule is RuleSource_Directory rule_SourceDirectory)
            {
                // Names are compared without case, like the key pattern (command-line option names arrive upper-cased).
                if (string.Equals(variableName, "SourceLocation", System.StringComparison.OrdinalIgnoreCase))
                {
                    rule_SourceDirectory.DirectoryPath = variableValue;
                    return true;
                }
            }
            else if (jobRule is RuleSource_HTTPRequest)
            {
                return false;
            }
            else if (jobRule is RuleOutput_Directory rule_OutputDirectory)
            {
                if (string.Equals(variableName, "OutputLocation", System.StringComparison.OrdinalIgnoreCase))
                {
                    rule_OutputDirectory.DirectoryPath = variableValue;
                    return true;
                }
                else
                    return false;
            }
            else if (jobRule is RuleOutput_SQLServer outputSQLServer)
            {
                // Upper-casing the name gives the same case-insensitive match as the directory
                // branches, so "servername" and "ServerName" both hit the first case.
                switch (variableName.ToUpperInvariant())
                {
                    case "SERVERNAME":
                        outputSQLServer.ServerName = variableValue;
                        return true;
                    case "DATABASENAME":
                        outputSQLServer.DataBaseName = variableValue;
                        return true;
                    default:
                        return false;
                }
            }
            // Reached by a directory source given any name other than SourceLocation, and by every
            // rule type not tested above.
            return false;
        }



        #endregion

    }

}
