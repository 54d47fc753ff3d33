/*
 * Reads the given file whole as UTF-8, replaces every "DataCleaner." with "DataStream." and writes
 * the result back over the same file in UTF-8.
 */
using System;
using System.IO;
using DataStream.Engine.Job;
using DataStream.Engine.Job.Rules;
using DataStream.Engine.Job.Rules.OutputContainer.Containers;
using DataStream.Engine.Job.Rules.SourceContainer.Containers;
using WelmeLio.Core.Text.Serialisation.Scripting;


namespace DataStream.Engine.Macro
{
    public static class JobMaintainanceMacros
    {
        public static void MigrateFileNameSpace(string fileName)
        {
            string strCode = File.ReadAllText(fileName, System.Text.Encoding.UTF8);
            File.WriteAllText(fileName, strCode.Replace("DataCleaner.", "DataStream."), System.Text.Encoding.UTF8);
        }
    }
}
