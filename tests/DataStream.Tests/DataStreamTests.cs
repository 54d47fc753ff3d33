using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using DataApp.Shared.Engine.DataClean;
using DataApp.Shared.Engine.DataClean.Helper;
using DataApp.Shared.Engine.DataClean.Rules.Operation.Cell.Rules;
using DataApp.Shared.Engine.DataClean.Rules.Selection.Column.Selectors;
using DataApp.Shared.Engine.DataClean.Rules.Selection.Row.Selectors;
using DataApp.Shared.Engine.Exchange.Constant;
using DataApp.Shared.Engine.Exchange.Model;
using DataApp.Shared.Engine.FormatList;
using DataApp.Shared.Engine.FormatList.Helper;
using DataStream.Engine.Job;
using DataStream.Engine.Job.Helper;
using DataStream.Engine.Job.Interface;
using DataStream.Engine.Job.Rules.OutputContainer.Containers;
using DataStream.Engine.Job.Rules.SourceContainer.Containers;
using DataStream.Engine.Scripting.Script;
using WelmeLio.Core.Text.RuleEngine.Rules;
using WelmeLio.Core.TextTable.Implementation.TableRecord;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class DataStreamTests : IDisposable
{
    private readonly string _folder = Path.Combine(Path.GetTempPath(), "DataStreamTests-" + Guid.NewGuid().ToString("N"));

    public DataStreamTests()
    {
        string examples = Path.Combine(Path.GetDirectoryName(typeof(DataStreamTests).Assembly.Location), "examples");
        foreach (string file in Directory.GetFiles(examples, "*", SearchOption.AllDirectories))
        {
            string target = Path.Combine(_folder, file.Substring(examples.Length + 1));
            Directory.CreateDirectory(Path.GetDirectoryName(target));
            File.Copy(file, target);
        }
    }

    public void Dispose()
    {
        Directory.Delete(_folder, true);
    }

    private class TestEnvironment : IJobEnvironment
    {
        public Func<string, DataProfile> ResolveProfile => ext => DataProfileHelper.FindFromExtension(DataProfileHelper.CreateDefaults(), ext);
    }

    /// <summary>
    /// Runs the program's Main in its own process (the app services need an entry assembly).
    /// </summary>
    private string RunMain(params string[] args)
    {
        string exe = new Uri(typeof(DataStream.Command.Services.AppProductDataStreamService).Assembly.CodeBase).LocalPath;
        bool windows = Environment.OSVersion.Platform == PlatformID.Win32NT;
        string arguments = string.Join(" ", args.Select(arg => "\"" + arg + "\""));
        var start = new ProcessStartInfo(windows ? exe : "mono", windows ? arguments : "\"" + exe + "\" " + arguments)
        {
            UseShellExecute = false,
            RedirectStandardOutput = true,
            WorkingDirectory = _folder,
        };
        using (Process process = Process.Start(start))
        {
            string output = process.StandardOutput.ReadToEnd();
            Assert.True(process.WaitForExit(60000));
            return output;
        }
    }

    [Fact]
    public void MainRunsExampleJobAsLite()
    {
        string output = RunMain("Example.job");

        string jobPath = Path.Combine(_folder, "Example.job");
        Assert.Contains($"Opening Job '{jobPath}'", output);
        Assert.Contains("Opening Cleaner '", output);
        Assert.Contains(" - maximum 3 files for Lite version", output);
        Assert.Contains($"Processing 3 files for '{jobPath}' with Cleaners 'City Upper Case'", output);
        Assert.Contains("Processed 3 files:", output);
        Assert.Equal(3, output.Split('\n').Count(line => line.Contains(" - Complete at 3")));

        string[] written = Directory.GetFiles(Path.Combine(_folder, "output")).Select(Path.GetFileName).OrderBy(name => name).ToArray();
        Assert.Equal(new[] { "customers1.csv", "customers2.csv", "customers3.csv" }, written);
        Assert.Contains("Ann Smith,PARIS,France", File.ReadAllText(Path.Combine(_folder, "output", "customers1.csv")));
    }

    [Fact]
    public void VariablesChangeTheJob()
    {
        JobRules jobRules = JobRules.FromFile(Path.Combine(_folder, "Example.job"));
        var variables = new Dictionary<string, string> { ["SOURCE-1.SOURCELOCATION"] = "in", ["Output-1.OutputLocation"] = "out", ["Output-1.Unknown"] = "x", ["Other.SourceLocation"] = "y" };

        Assert.Equal(2, ScriptJob.ApplyVariables(jobRules, variables));
        Assert.Equal("in", jobRules.SourceContainers.OfType<RuleSource_Directory>().Single().DirectoryPath);
        Assert.Equal("out", jobRules.OutputContainers.OfType<RuleOutput_Directory>().Single().DirectoryPath);
    }

    [Fact]
    public void SourceWrittenOverItselfIsAConflict()
    {
        JobRules jobRules = new JobRules();
        jobRules.SourceContainers.Add(new RuleSource_Directory { ExternalID = "Source-1", DirectoryPath = Path.Combine(_folder, "data") });
        jobRules.OutputContainers.Add(new RuleOutput_Directory { ExternalID = "Output-1", DirectoryPath = Path.Combine(_folder, "data") });
        DescriptorConflictCheck check = new DescriptorConflictCheck();

        List<DescriptorPair> pairs = check.ProcessTasks(jobRules.CreateExecutor(new TestEnvironment()).CreateDescriptors(), pair => pair).ToList();

        Assert.True(check.HasConflicts());
        Assert.Equal(4, check.ConflictCount);
        Assert.All(pairs, pair => Assert.Equal(ConflictState.SourceSourceMatch, pair.StateConflict));
    }

    [Fact]
    public void TwoSourcesOnOneTargetAreAConflict()
    {
        Directory.CreateDirectory(Path.Combine(_folder, "more"));
        File.Copy(Path.Combine(_folder, "data", "customers1.csv"), Path.Combine(_folder, "more", "customers1.csv"));
        JobRules jobRules = new JobRules();
        jobRules.SourceContainers.Add(new RuleSource_Directory { ExternalID = "Source-1", DirectoryPath = Path.Combine(_folder, "data") });
        jobRules.SourceContainers.Add(new RuleSource_Directory { ExternalID = "Source-2", DirectoryPath = Path.Combine(_folder, "more") });
        jobRules.OutputContainers.Add(new RuleOutput_Directory { ExternalID = "Output-1", DirectoryPath = Path.Combine(_folder, "output") });
        DescriptorConflictCheck check = new DescriptorConflictCheck();

        List<DescriptorPair> pairs = check.ProcessTasks(jobRules.CreateExecutor(new TestEnvironment()).CreateDescriptors(), pair => pair).ToList();

        Assert.Equal(5, pairs.Count);
        Assert.Equal(2, check.ConflictCount);
        Assert.Equal(new[] { "customers1.csv", "customers1.csv" }, pairs.Where(pair => pair.StateConflict == ConflictState.TargetClash).Select(pair => pair.Target.Name));
    }

    private static RecordTable Clean(DataCleanRules cleaner, string csv)
    {
        RecordTable table = DataProfileHelper.ReadTable(DataProfileHelper.CreateDefaults()[0], new StringReader(csv));
        new[] { cleaner }.CreateExecutor().ProcessTable(table, new DataCleanTracker(), null);
        return table;
    }

    private static DataCleanRules Cleaner(RuleOperationCell_ChangeCase cellRule = null, RuleOperationCell_TextReplace replaceRule = null)
    {
        DataCleanRules cleaner = new DataCleanRules();
        RuleSelectionRow_All rows = new RuleSelectionRow_All();
        RuleSelectionColumn_ListName columns = new RuleSelectionColumn_ListName { ColumnNames = { "city" } };
        cleaner.RowSelectors.Add(rows);
        cleaner.ColumnSelectors.Add(columns);
        foreach (var rule in new DataApp.Shared.Engine.DataClean.Rules.Operation.Cell.Shared.RuleOperationCell_Base[] { cellRule, replaceRule }.Where(rule => rule != null))
        {
            rule.RowSelectorID = rows.ID;
            rule.ColumnSelectorID = columns.ID;
            cleaner.CellOperators.Add(rule);
        }
        return cleaner;
    }

    [Fact]
    public void ChangeCaseChangesTheSelectedColumnOnEveryRow()
    {
        RecordTable table = Clean(Cleaner(cellRule: new RuleOperationCell_ChangeCase { NewCase = Rule_ChangeCase.CaseChange.Upper }), "Name,City\nann,paris\nbob,oslo");

        Assert.Equal(new[] { "ann", "PARIS", "bob", "OSLO" }, new[] { table[0, 0], table[0, 1], table[1, 0], table[1, 1] });
    }

    [Fact]
    public void TextReplaceChangesTheSelectedColumnOnEveryRow()
    {
        RecordTable table = Clean(Cleaner(replaceRule: new RuleOperationCell_TextReplace { SearchFor = "o", ReplaceWith = "0" }), "Name,City\nbob,oslo\ntom,rome");

        Assert.Equal(new[] { "bob", "0sl0", "tom", "r0me" }, new[] { table[0, 0], table[0, 1], table[1, 0], table[1, 1] });
    }

    [Fact]
    public void CleanerFileIsReadFromJson()
    {
        DataCleanRules cleaner = DataCleanRules.FromFile(Path.Combine(_folder, "CityUpperCase.cleaner"));
        RecordTable table = Clean(cleaner, "Name,City\nann,paris");

        Assert.Equal("City Upper Case", cleaner.Name);
        Assert.Equal("PARIS", table[0, 1]);
    }
}
