/*
 * Tests for the data-stream job engine and its command-line program: running jobs, applying
 * variables, conflict checks, cleaning rules, undo and change state, output formats, source
 * profiles, preview mode and HTTP sources. Each test gets a private copy of the examples folder
 * that sits beside the test assembly. The constructor builds that copy and Dispose deletes it.
 * Helpers build the inputs: Clean runs a Cleaner over an in-memory CSV, RunJob queues one clean
 * task per descriptor pair, AddOutput wires formats to a new output folder, and ServeOnce answers
 * a single HTTP request. Test parallelization is switched off for the assembly, so these tests run
 * one at a time.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Linq;
using System.Threading.Tasks;
using System.Xml.Linq;
using DataApp.Shared.Engine.AsyncOperations.JobExecution;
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
using DataStream.Engine.Job.CleanerManagement;
using DataStream.Engine.Job.Helper;
using DataStream.Engine.Job.Interface;
using DataStream.Engine.Job.Macro;
using DataStream.Engine.Job.Rules.OutputContainer.Containers;
using DataStream.Engine.Job.Rules.OutputFormat.Formatters;
using DataStream.Engine.Job.Rules.OutputShaper.Shapers;
using DataStream.Engine.Job.Rules.SourceContainer.Containers;
using DataStream.Engine.Job.Rules.SourceProfile.Profiles;
using DataStream.Engine.Scripting.Script;
using WelmeLio.Core.Text.RuleEngine.Rules;
using WelmeLio.Core.Data.FactorySqLite;
using WelmeLio.Core.TextTable.Implementation.TableRecord;
using Xunit;
using static WelmeLio.Core.Text.TextFile.TextFileEncoding;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// xUnit creates a new instance for every test, so every test starts from a fresh copy of the
/// examples and removes it when it ends.
/// </summary>
public class DataStreamTests : IDisposable
{
    /// <summary>
    /// The "N" format gives the GUID as 32 hex digits with no hyphens, so each instance gets a new
    /// folder name under the temp path.
    /// </summary>
    private readonly string _folder = Path.Combine(Path.GetTempPath(), "DataStreamTests-" + Guid.NewGuid().ToString("N"));

    /// <summary>
    /// Copies the whole examples tree, keeping its layout, so relative paths inside the example
    /// Jobs resolve against the copy.
    /// </summary>
    public DataStreamTests()
    {
        // The examples folder is found next to the built test assembly, not through the current
        // directory.
        string examples = Path.Combine(Path.GetDirectoryName(typeof(DataStreamTests).Assembly.Location), "examples");
        foreach (string file in Directory.GetFiles(examples, "*", SearchOption.AllDirectories))
        {
            // Cutting off the examples path and its separator leaves the relative path. For
            // example, examples/data/customers1.csv becomes _folder/data/customers1.csv.
            string target = Path.Combine(_folder, file.Substring(examples.Length + 1));
            Directory.CreateDirectory(Path.GetDirectoryName(target));
            // File.Copy throws if the target already exists, so this relies on the freshly named
            // folder being empty.
            File.Copy(file, target);
        }
    }

    /// <summary>
    /// Runs after each test and deletes the folder and everything the test wrote into it, outputs
    /// included.
    /// </summary>
    public void Dispose()
    {
        Directory.Delete(_folder, true);
    }

    /// <summary>
    /// A minimal job environment. Its only member picks a data profile from the default list by
    /// file extension.
    /// </summary>
    private class TestEnvironment : IJobEnvironment
    {
        public Func<string, DataProfile> ResolveProfile => ext => DataProfileHelper.FindFromExtension(DataProfileHelper.CreateDefaults(), ext);
    }

    /// <summary>
    /// Runs the program's Main in its own process (the app services need an entry assembly), from
    /// the given folder or the Job's.
    /// </summary>
    private string RunMain(params string[] args) => RunMainIn(_folder, args);

    /// <summary>
    /// Starts the program's executable as a child process in the given working folder and returns
    /// everything it wrote to standard output.
    /// </summary>
    private string RunMainIn(string workingFolder, params string[] args)
    {
        // CodeBase is a file URI, so LocalPath turns it back into a file-system path.
        string exe = new Uri(typeof(DataStream.Command.Services.AppProductDataStreamService).Assembly.CodeBase).LocalPath;
        // On Windows the executable runs directly. Elsewhere it runs through mono, with the
        // executable path as mono's first argument.
        bool windows = Environment.OSVersion.Platform == PlatformID.Win32NT;
        // Each argument is wrapped in double quotes and any quote inside it is escaped with a
        // backslash. For example, a"b becomes "a\"b", so the quote stays part of that single
        // argument.
        string arguments = string.Join(" ", args.Select(arg => "\"" + arg.Replace("\"", "\\\"") + "\""));
        var start = new ProcessStartInfo(windows ? exe : "mono", windows ? arguments : "\"" + exe + "\" " + arguments)
        {
            UseShellExecute = false,
            RedirectStandardOutput = true,
            WorkingDirectory = workingFolder,
        };
        // Output is read to the end before waiting. A child that fills the redirected pipe would
        // block if nobody read it.
        using (Process process = Process.Start(start))
        {
            string output = process.StandardOutput.ReadToEnd();
            // The test fails if the program has not exited within 60 seconds.
            Assert.True(process.WaitForExit(60000));
            return output;
        }
    }

    /// <summary>
    /// Runs the example Job through the program and checks its log lines, the Lite limit message
    /// and the three files it writes.
    /// </summary>
    [Fact]
    public void MainRunsExampleJobAsLite()
    {
        string output = RunMain("Example.datajob");

        string jobPath = Path.Combine(_folder, "Example.datajob");
        Assert.Contains($"Opening Job '{jobPath}'", output);
        Assert.Contains("Opening Cleaner '", output);
        Assert.Contains(" - maximum 3 files for Lite version", output);
        Assert.Contains($"Processing 3 files for '{jobPath}' with Cleaners 'City Upper Case'", output);
        Assert.Contains("Processed 3 files:", output);
        // Exactly three log lines must report completion, one for each processed file.
        Assert.Equal(3, output.Split('\n').Count(line => line.Contains(" - Complete at 3")));

        // Sorting makes the check independent of the order in which the directory lists its files.
        string[] written = Directory.GetFiles(Path.Combine(_folder, "output")).Select(Path.GetFileName).OrderBy(name => name).ToArray();
        Assert.Equal(new[] { "customers1.csv", "customers2.csv", "customers3.csv" }, written);
        // PARIS in upper case shows the job's Cleaner ran on the City column before the file was
        // written.
        Assert.Contains("Ann Smith,PARIS,France", File.ReadAllText(Path.Combine(_folder, "output", "customers1.csv")));
    }

    /// <summary>
    /// Variables are keyed as ExternalID.Property.
    /// </summary>
    [Fact]
    public void VariablesChangeTheJob()
    {
        JobRules jobRules = JobRules.FromFile(Path.Combine(_folder, "Example.datajob"));
        // Only two keys should apply: the Source-1 key, which differs only in letter case, and the
        // Output-1 key. The unknown property and the unknown container are expected to be ignored.
        var variables = new Dictionary<string, string> { ["SOURCE-1.SOURCELOCATION"] = "in", ["Output-1.OutputLocation"] = "out", ["Output-1.Unknown"] = "x", ["Other.SourceLocation"] = "y" };

        // The returned count is the number of variables applied, so the two keys that match
        // nothing must not be counted.
        Assert.Equal(2, ScriptJob.ApplyVariables(jobRules, variables));
        Assert.Equal("in", jobRules.SourceContainers.OfType<RuleSource_Directory>().Single().DirectoryPath);
        Assert.Equal("out", jobRules.OutputContainers.OfType<RuleOutput_Directory>().Single().DirectoryPath);
    }

    /// <summary>
    /// A source and an output that share one folder would make each file its own target.
    /// </summary>
    [Fact]
    public void SourceWrittenOverItselfIsAConflict()
    {
        JobRules jobRules = new JobRules();
        jobRules.SourceContainers.Add(new RuleSource_Directory { ExternalID = "Source-1", DirectoryPath = Path.Combine(_folder, "data") });
        jobRules.OutputContainers.Add(new RuleOutput_Directory { ExternalID = "Output-1", DirectoryPath = Path.Combine(_folder, "data") });
        DescriptorConflictCheck check = new DescriptorConflictCheck();

        // The identity selector returns the pairs unchanged, so the list holds each pair after the
        // check has marked it.
        List<DescriptorPair> pairs = check.ProcessTasks(jobRules.CreateExecutor(new TestEnvironment()).CreateDescriptors(), pair => pair).ToList();

        Assert.True(check.HasConflicts());
        Assert.Equal(4, check.ConflictCount);
        // Every pair is expected to carry the same conflict state, not just the first one found.
        Assert.All(pairs, pair => Assert.Equal(ConflictState.SourceSourceMatch, pair.StateConflict));
    }

    /// <summary>
    /// Copies customers1.csv into a second source folder, so two sources produce a target with the
    /// same name in one output folder.
    /// </summary>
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

        // The data folder's pairs plus the one pair from the extra folder are expected to give
        // five in all.
        Assert.Equal(5, pairs.Count);
        Assert.Equal(2, check.ConflictCount);
        // Both pairs aimed at customers1.csv are marked as clashing, not only the second, which is
        // why the conflict count is two.
        Assert.Equal(new[] { "customers1.csv", "customers1.csv" }, pairs.Where(pair => pair.StateConflict == ConflictState.TargetClash).Select(pair => pair.Target.Name));
    }

    /// <summary>
    /// Reads the CSV with the first default profile, cleans the table in place and returns that
    /// same table.
    /// </summary>
    private static RecordTable Clean(DataCleanRules cleaner, string csv)
    {
        RecordTable table = DataProfileHelper.ReadTable(DataProfileHelper.CreateDefaults()[0], new StringReader(csv));
        new[] { cleaner }.CreateExecutor().ProcessTable(table, new DataCleanTracker(), null);
        return table;
    }

    /// <summary>
    /// Builds a Cleaner that selects every row and the column named "city". The CSVs use "City",
    /// and the tests still expect that column to change.
    /// </summary>
    private static DataCleanRules Cleaner(RuleOperationCell_ChangeCase cellRule = null, RuleOperationCell_TextReplace replaceRule = null)
    {
        DataCleanRules cleaner = new DataCleanRules();
        RuleSelectionRow_All rows = new RuleSelectionRow_All();
        RuleSelectionColumn_ListName columns = new RuleSelectionColumn_ListName { ColumnNames = { "city" } };
        cleaner.RowSelectors.Add(rows);
        cleaner.ColumnSelectors.Add(columns);
        // Rules passed as null are skipped, so either rule, or both, can be given. Each rule is
        // tied to the two selectors through their IDs.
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

        // Indexing is [row, column]. Only column 1, City, changes, and the Name values stay as
        // written.
        Assert.Equal(new[] { "ann", "PARIS", "bob", "OSLO" }, new[] { table[0, 0], table[0, 1], table[1, 0], table[1, 1] });
    }

    [Fact]
    public void TextReplaceChangesTheSelectedColumnOnEveryRow()
    {
        RecordTable table = Clean(Cleaner(replaceRule: new RuleOperationCell_TextReplace { SearchFor = "o", ReplaceWith = "0" }), "Name,City\nbob,oslo\ntom,rome");

        // Every "o" is replaced, not just the first: oslo becomes 0sl0.
        Assert.Equal(new[] { "bob", "0sl0", "tom", "r0me" }, new[] { table[0, 0], table[0, 1], table[1, 0], table[1, 1] });
    }

    [Fact]
    public void CleanerFileIsReadFromJson()
    {
        // The Cleaner in the example file is expected to upper-case City, the same rule that
        // MainRunsExampleJobAsLite sees applied.
        DataCleanRules cleaner = DataCleanRules.FromFile(Path.Combine(_folder, "CityUpperCase.dataclean"));
        RecordTable table = Clean(cleaner, "Name,City\nann,paris");

        Assert.Equal("City Upper Case", cleaner.Name);
        Assert.Equal("PARIS", table[0, 1]);
    }

    /// <summary>
    /// A Cleaner opened from its file records its edits for undo, and reading it recorded none.
    /// </summary>
    [Fact]
    public void OpenedCleanerUndoesAnEdit()
    {
        DataCleanRules cleaner = DataCleanRules.FromFile(Path.Combine(_folder, "CityUpperCase.dataclean"));
        // Loading the file must leave nothing on the undo stack.
        Assert.False(cleaner.CanUndo);

        cleaner.RowSelectors.Add(new RuleSelectionRow_All());
        // Undoing the one recorded edit must remove the selector that was just added.
        cleaner.Undo();

        // A single selector left means the undo went back to the file's own content.
        Assert.Single(cleaner.RowSelectors);
    }

    /// <summary>
    /// A Job opened from its file has nothing to undo: reading it is no edit.
    /// </summary>
    [Fact]
    public void OpenedJobHasNothingToUndo()
    {
        // Reading the Job file must not count as an edit.
        Assert.False(JobRules.FromFile(Path.Combine(_folder, "Example.datajob")).CanUndo);
    }

    /// <summary>
    /// A Job made by Create Job From File starts with nothing to undo, as an opened one does.
    /// </summary>
    [Fact]
    public void JobFromFileHasNothingToUndo()
    {
        // A Job built from a data file must also start with an empty undo stack.
        Assert.False(JobCreation.FromFile(Path.Combine(_folder, "data", "customers1.csv")).CanUndo);
    }

    /// <summary>
    /// A Cleaner embedded in an opened Job is unchanged (so is the Job's page); a rename is a change.
    /// </summary>
    [Fact]
    public void RenamingAnOpenedCleanerIsAChange()
    {
        JobRules job = JobRules.CreateNew();
        job.CleanerReferences.Add(new CleanerReferenceEmbedded { Cleaner = DataCleanRules.FromFile(Path.Combine(_folder, "CityUpperCase.dataclean")) });
        // Saving and reopening makes the embedded Cleaner go through the Job's file format before
        // the change check.
        job.SaveAs(Path.Combine(_folder, "Embedded.job"));
        DataCleanRules cleaner = JobRules.FromFile(Path.Combine(_folder, "Embedded.job")).CleanerReferences.OfType<CleanerReferenceEmbedded>().Single().Cleaner;
        // The reloaded Cleaner must not count as changed just because it was read.
        Assert.False(cleaner.HasChanged());

        cleaner.Name = "City Capitals";

        Assert.True(cleaner.HasChanged());
    }

    /// <summary>
    /// A duplicated embedded Cleaner is its own: its own ID, and a rule added to it stays out of
    /// the original.
    /// </summary>
    [Fact]
    public void DuplicatedEmbeddedCleanerIsItsOwn()
    {
        CleanerReferenceEmbedded original = new CleanerReferenceEmbedded { Cleaner = DataCleanRules.FromFile(Path.Combine(_folder, "CityUpperCase.dataclean")) };
        // The Clone result is cast back to the concrete reference type to reach its Cleaner.
        CleanerReferenceEmbedded copy = (CleanerReferenceEmbedded)original.Clone();

        copy.Cleaner.RowSelectors.Add(new RuleSelectionRow_All());

        // A different ID shows the copy is a separate Cleaner, not the same instance shared by
        // both references.
        Assert.NotEqual(original.Cleaner.ID, copy.Cleaner.ID);
        // The added selector must appear only in the copy, so the collections are not shared.
        Assert.Equal(original.Cleaner.RowSelectors.Count + 1, copy.Cleaner.RowSelectors.Count);
    }

    /// <summary>
    /// Runs a Job's pairs as the program does: a clean task for each on the job manager.
    /// </summary>
    private static void RunJob(JobRules jobRules, params DataCleanRules[] cleaners)
    {
        // One executor built from all the given Cleaners is shared by every queued task.
        DataCleanExecutor executor = cleaners.CreateExecutor();
        using (JobExecuteManager manager = new JobExecuteManager())
        {
            // Each descriptor pair becomes one clean task, from its source to its target.
            foreach (DescriptorPair pair in jobRules.CreateExecutor(new TestEnvironment()).CreateDescriptors())
                manager.QueueCleanTask(pair.Source, pair.Target, executor);
            manager.StartProcessing();
            // Polls every 50 ms with no time limit until the manager reports that no task is
            // active. Disposing the manager follows only after that.
            while (manager.IsActive())
                System.Threading.Thread.Sleep(50);
        }
    }

    /// <summary>
    /// A clean task's LastChange moves once the worker has set its end status (after the action's
    /// TaskComplete), so the progress popup's item takes up its final status.
    /// </summary>
    [Fact]
    public void TrackerLastChangeMovesWhenTheTasksEndStatusIsSet()
    {
        // Uses the first pair of the example Job, but only its source is needed.
        DescriptorPair pair = JobRules.FromFile(Path.Combine(_folder, "Example.datajob")).CreateExecutor(new TestEnvironment()).CreateDescriptors().First();
        using (JobExecuteManager manager = new JobExecuteManager())
        {
            bool ended = false;
            DateTime? atActionEnd = null;
            // Records the tracker's LastChange at the moment the action reports completion.
            manager.TaskComplete += (sender, args) => { atActionEnd = args.Tracker.LastChange; ended = true; };
            // The task is queued with no target and no executor, because the test only watches the
            // tracker's status.
            DataCleanTracker tracker = manager.QueueCleanTask(pair.Source, null, null);
            manager.StartProcessing();

            // Waits up to five seconds for LastChange to move past the value seen in TaskComplete,
            // which shows the end status was set after that event.
            Assert.True(System.Threading.SpinWait.SpinUntil(() => ended && tracker.LastChange != atActionEnd, 5000));
            Assert.Equal(WelmeLio.Core.Architecture.AsyncWorker.ActionState.Status.Complete, tracker.Status);
        }
    }

    /// <summary>
    /// Flattens a table into header names followed by the cells, row by row. For example, Name,City
    /// and ann,paris give Name, City, ann, paris.
    /// </summary>
    private static string[] Cells(RecordTable table)
    {
        return Enumerable.Range(0, table.Columns.Count).Select(column => table.Columns[column].Name)
            .Concat(Enumerable.Range(0, table.Rows.Count).SelectMany(row => Enumerable.Range(0, table.Columns.Count).Select(column => table[row, column])))
            .ToArray();
    }

    /// <summary>
    /// Adds an output folder under the test folder and attaches each format to it through the
    /// container's ID.
    /// </summary>
    private RuleOutput_Directory AddOutput(JobRules jobRules, string folder, params DataStream.Engine.Job.Rules.OutputFormat.Shared.RuleFormat_Base[] formats)
    {
        RuleOutput_Directory output = new RuleOutput_Directory { DirectoryPath = Path.Combine(_folder, folder) };
        jobRules.OutputContainers.Add(output);
        foreach (var format in formats)
        {
            format.ContainerID = output.ID;
            jobRules.OutputFormats.Add(format);
        }
        return output;
    }

    /// <summary>
    /// Runs the program from a different working folder, so the Job's relative output paths must
    /// resolve against the Job file's folder.
    /// </summary>
    [Fact]
    public void MainRunsSplitJobFromAnotherFolderIntoTheJobsFolders()
    {
        string elsewhere = Path.Combine(_folder, "elsewhere");
        Directory.CreateDirectory(elsewhere);

        // The path is passed with its own quotes. RunMainIn escapes them, so they reach the
        // program as part of the argument.
        string output = RunMainIn(elsewhere, "\"" + Path.Combine(_folder, "Split.datajob") + "\"");

        Assert.Contains(" - maximum 3 files for Lite version", output);
        Assert.Equal(3, output.Split('\n').Count(line => line.Contains(".json - Complete at 3")));
        string split = Path.Combine(_folder, "output", "split");
        // Ordinal ordering puts Split.log first, because 'S' (0x53) sorts before 'c' (0x63).
        Assert.Equal(new[] { "Split.log", "customers1_1.json", "customers1_2.json", "customers2_1.json", "customers2_2.json", "customers3_1.json", "customers3_2.json" },
            Directory.GetFiles(split).Select(Path.GetFileName).OrderBy(name => name, StringComparer.Ordinal));
        // The first split file is expected to hold the header and the first two upper-cased rows.
        Assert.Equal(new[] { "Name", "City", "Country", "Ann Smith", "PARIS", "France", "Bob Jones", "OSLO", "Norway" },
            Cells(new RuleProfile_JSON().ReadTable(new StreamReader(Path.Combine(split, "customers1_1.json")), null)));
        Assert.Equal(new[] { "customers1.csv -> customers1_1.json (Format-1)", "customers1.csv -> customers1_2.json (Format-1)", "customers2.csv -> customers2_1.json (Format-1)" },
            File.ReadAllLines(Path.Combine(split, "Split.log")).OrderBy(line => line, StringComparer.Ordinal).Take(3));
    }

    /// <summary>
    /// Writes one source file through every format and reads each result back.
    /// </summary>
    [Fact]
    public void EachFormatWritesItsKindOfFile()
    {
        JobRules jobRules = new JobRules();
        // FileFilter limits the source to a single file, so each format writes one output.
        jobRules.SourceContainers.Add(new RuleSource_Directory { DirectoryPath = Path.Combine(_folder, "data"), FileFilter = "customers1.csv" });
        AddOutput(jobRules, "out", new RuleFormat_CSV(), new RuleFormat_Token(), new RuleFormat_HTML(), new RuleFormat_XML(), new RuleFormat_SQLiteDb(), new RuleFormat_SQLTable());
        AddOutput(jobRules, "template", new RuleFormat_TextTemplate { Template = "{Name} of {City}" });

        RunJob(jobRules);

        // No Cleaner runs, so the cells keep their case. The value "new york, ny" has a comma
        // inside it, which the formats must keep within the one cell.
        string[] expected = { "Name", "City", "Country", "Ann Smith", "paris", "France", "Bob Jones", "oslo", "Norway", "Cid Brown", "new york, ny", "USA" };
        string Out(string name) => Path.Combine(_folder, "out", name);
        // Six formats are attached, but the folder is expected to hold exactly these five file
        // names.
        Assert.Equal(new[] { "customers1.csv", "customers1.db", "customers1.html", "customers1.txt", "customers1.xml" }, Directory.GetFiles(Path.Combine(_folder, "out")).Select(Path.GetFileName).OrderBy(name => name));
        // The CSV output must match the source file line for line.
        Assert.Equal(File.ReadAllLines(Path.Combine(_folder, "data", "customers1.csv")), File.ReadAllLines(Out("customers1.csv")));
        // The Token format writes a pipe-delimited header line.
        Assert.Equal("Name|City|Country", File.ReadAllLines(Out("customers1.txt"))[0]);
        Assert.Equal(expected, Cells(new RuleProfile_Token().ReadTable(new StreamReader(Out("customers1.txt")), null)));
        Assert.Equal(expected, Cells(new RuleProfile_HTMLTable().ReadTable(new StreamReader(Out("customers1.html")), null)));
        // The XML layout is a root element holding Row elements, with one child element per column
        // name.
        Assert.Equal("paris", XDocument.Load(Out("customers1.xml")).Root.Element("Row").Element("City").Value);
        Assert.Equal(expected, Cells(new RuleProfile_XML().ReadTable(new StreamReader(Out("customers1.xml")), null)));
        Assert.Equal(new[] { "Ann Smith of paris", "Bob Jones of oslo", "Cid Brown of new york, ny" }, File.ReadAllLines(Path.Combine(_folder, "template", "customers1.txt")));
        // The database is opened through the SQLite helper, and the query runs on the scope's
        // connection.
        using (SQLiteScopeConnection connection = SQLiteScopeConnection.OpenDataBase(Out("customers1.db")))
        using (var scope = connection.EnterUpdate())
        using (var command = connection.Factory.CreateCommand())
        {
            command.Connection = scope.Connection;
            // The table takes its name from the source file, customers1.
            command.CommandText = "SELECT City FROM customers1 WHERE Name = 'Cid Brown'";
            Assert.Equal("new york, ny", command.ExecuteScalar());
        }
    }

    /// <summary>
    /// Column names holding a space or a double quote: JSON keeps the name (and stays readable), a
    /// template's token names the column with its space.
    /// </summary>
    [Fact]
    public void FormatsKeepColumnNamesWithSpacesAndQuotes()
    {
        Directory.CreateDirectory(Path.Combine(_folder, "odd"));
        // The second header is a quoted CSV field with a doubled quote, so it reads as Size
        // followed by one quote character.
        File.WriteAllText(Path.Combine(_folder, "odd", "sizes.csv"), "First Name,\"Size\"\"\"\nAnn,5\n");
        JobRules jobRules = new JobRules();
        jobRules.SourceContainers.Add(new RuleSource_Directory { DirectoryPath = Path.Combine(_folder, "odd"), FileFilter = "*.csv" });
        AddOutput(jobRules, "json", new RuleFormat_JSON());
        AddOutput(jobRules, "template", new RuleFormat_TextTemplate { Template = "{First Name} is in" });

        RunJob(jobRules);

        // The JSON output must keep both names as written and stay readable by the JSON profile.
        Assert.Equal(new[] { "First Name", "Size\"", "Ann", "5" }, Cells(new RuleProfile_JSON().ReadTable(new StreamReader(Path.Combine(_folder, "json", "sizes.json")), null)));
        // The template token {First Name} must resolve to the column whose name contains a space.
        Assert.Equal("Ann is in", File.ReadAllText(Path.Combine(_folder, "template", "sizes.txt")).Trim());
    }

    [Fact]
    public void ProfileDecidesHowTheSourcesAreRead()
    {
        Directory.CreateDirectory(Path.Combine(_folder, "tokens"));
        // UTF-16 without a byte order mark: only the profile's encoding reads it.
        File.WriteAllText(Path.Combine(_folder, "tokens", "people.txt"), "Name|City\nZo\u00eb|paris\nBob|oslo\n", new UnicodeEncoding(false, false));
        JobRules jobRules = new JobRules();
        RuleSource_Directory source = new RuleSource_Directory { DirectoryPath = Path.Combine(_folder, "tokens"), FileFilter = "*.txt" };
        jobRules.SourceContainers.Add(source);
        RuleProfile_Token profile = new RuleProfile_Token { ContainerID = source.ID };
        // The profile is bound to this source through ContainerID and fixes UTF-16 little-endian.
        profile.TextFile.Encoding = EncodingSupported.UTF16_LE;
        jobRules.SourceProfiles.Add(profile);
        AddOutput(jobRules, "out", new RuleFormat_CSV());
        string jobFile = Path.Combine(_folder, "tokens.job");
        // Saving and reopening checks that the profile and its encoding come back from the Job
        // file.
        jobRules.SaveAs(jobFile);
        jobRules = JobRules.FromFile(jobFile);

        // Exactly one profile must be found for the reloaded source container.
        Assert.Single(jobRules.CreateExecutor(new TestEnvironment()).FindProfiles(jobRules.SourceContainers[0]));
        RunJob(jobRules);

        // The ë must arrive intact in the CSV output.
        Assert.Equal(new[] { "Name,City", "Zo\u00eb,paris", "Bob,oslo" }, File.ReadAllLines(Path.Combine(_folder, "out", "people.csv")));
    }

    [Fact]
    public void RowFilterShaperSplitsMatchedRowsFromTheRest()
    {
        DataCleanRules cleaner = new DataCleanRules();
        RuleSelectionColumn_ListName country = new RuleSelectionColumn_ListName { ColumnNames = { "Country" } };
        // A row filter selecting rows whose Country column equals France.
        RuleSelectionRow_Filter france = new RuleSelectionRow_Filter { ColumnSelectorID = country.ID, Value = "France" };
        cleaner.ColumnSelectors.Add(country);
        cleaner.RowSelectors.Add(france);
        JobRules jobRules = new JobRules();
        jobRules.SourceContainers.Add(new RuleSource_Directory { DirectoryPath = Path.Combine(_folder, "data"), FileFilter = "customers1.csv" });
        // The shaper uses the row filter through its ID, and the CSV format uses the shaper
        // through ShaperID.
        RuleShaper_RowFilter shaper = new RuleShaper_RowFilter { SelectorID = france.ID };
        jobRules.OutputShapers.Add(shaper);
        AddOutput(jobRules, "out", new RuleFormat_CSV { ShaperID = shaper.ID });

        RunJob(jobRules, cleaner);

        // Matching rows go to the normal file name.
        Assert.Equal(new[] { "Name,City,Country", "Ann Smith,paris,France" }, File.ReadAllLines(Path.Combine(_folder, "out", "customers1.csv")));
        // The remaining rows go to a second file with the suffix _other, and the quoted value with
        // a comma keeps its quotes.
        Assert.Equal(new[] { "Name,City,Country", "Bob Jones,oslo,Norway", "Cid Brown,\"new york, ny\",USA" }, File.ReadAllLines(Path.Combine(_folder, "out", "customers1_other.csv")));
    }

    [Fact]
    public void HeaderRuleRenamesTheColumnOnly()
    {
        DataCleanRules cleaner = new DataCleanRules();
        // A row selector for the header row only.
        RuleSelectionRow_Header header = new RuleSelectionRow_Header();
        RuleSelectionColumn_ListName city = new RuleSelectionColumn_ListName { ColumnNames = { "City" } };
        cleaner.RowSelectors.Add(header);
        cleaner.ColumnSelectors.Add(city);
        cleaner.CellOperators.Add(new RuleOperationCell_TextReplace { SearchFor = "City", ReplaceWith = "Town", RowSelectorID = header.ID, ColumnSelectorID = city.ID });

        RecordTable table = Clean(cleaner, "Name,City\nann,City");

        // Only the header cell becomes Town. The data cell that also reads City is left alone.
        Assert.Equal(new[] { "Name", "Town", "ann", "City" }, Cells(table));
    }

    [Fact]
    public void PreviewModeGivesTheTextInsteadOfWritingTheFile()
    {
        DataApp.Shared.Engine.Exchange.Source.Interface.ISource source = new DataApp.Shared.Engine.Exchange.Source.Common.TableSource(
            DataProfileHelper.ReadTable(DataProfileHelper.CreateDefaults()[0], new StringReader("Name,City\nann,paris")), null);
        // Setting Preview-Mode in the source's value bag asks the target for text instead of a
        // file.
        source.ValueBag["Preview-Mode"] = true;
        string file = Path.Combine(_folder, "preview", "people.csv");
        var target = new DataStream.Engine.Descriptor.Target.TargetDescriptorText(file, new RuleFormat_CSV(), null, null);
        var broker = new DataApp.Shared.Engine.Exchange.Shaper.DataBroker(new DataCleanRules[0].CreateExecutor());
        var data = new DataApp.Shared.Engine.Exchange.Source.Model.SourceData();

        // The broker runs in a fixed order: Initialise with the schema and target, ProcessRow for
        // each fetched row, then Finalise.
        broker.Initialise(source.OpenSchema(), target, source.ValueBag, null);
        while (source.FetchRow(data))
            broker.ProcessRow(new DataCleanTracker(), data);
        broker.Finalise(new DataCleanTracker(), true);

        Assert.True(target.SupportPreview);
        // The preview text is left under Preview-Result with lines split by Environment.NewLine.
        // An empty string stands in if the key is missing.
        Assert.Equal(new[] { "Name,City", "ann,paris" }, source.ValueBag.GetValue<string>("Preview-Result", string.Empty).Split(new[] { Environment.NewLine }, StringSplitOptions.None));
        // In preview mode no file, and so no preview folder, is created.
        Assert.False(File.Exists(file));
    }

    /// <summary>
    /// A URL source is read in its profile's encoding, as a folder's files are.
    /// </summary>
    [Fact]
    public void HTTPSourceIsReadInTheProfilesEncoding()
    {
        // UTF-16 without a byte order mark or charset: only the profile's encoding reads it.
        using (HttpListener listener = ServeOnce(new UnicodeEncoding(false, false).GetBytes("Name,City\r\nZo\u00eb,K\u00f6ln\r\n"), out string address, out Task serve))
        {
            JobRules jobRules = new JobRules();
            RuleSource_HTTPRequest source = new RuleSource_HTTPRequest { Url = address + "people.csv" };
            jobRules.SourceContainers.Add(source);
            RuleProfile_CSV profile = new RuleProfile_CSV { ContainerID = source.ID };
            profile.TextFile.Encoding = EncodingSupported.UTF16_LE;
            jobRules.SourceProfiles.Add(profile);

            // ReadTable makes the one HTTP request that ServeOnce answers.
            var table = jobRules.CreateExecutor(new TestEnvironment()).FindSources(profile).Single().ReadTable();

            // Checks that the server task finished within ten seconds, so the request really was
            // served.
            Assert.True(serve.Wait(10000));
            // Köln comes out right only if the profile's UTF-16 encoding was used, because the
            // response carries no charset.
            Assert.Equal("K\u00f6ln", table[0, 1]);
        }
    }

    /// <summary>
    /// A URL whose extension has no data profile is read through the Job's JSON profile.
    /// </summary>
    [Fact]
    public void HTTPSourceIsReadThroughAJSONProfile()
    {
        using (HttpListener listener = ServeOnce(Encoding.UTF8.GetBytes("[{\"Name\":\"Ann\",\"City\":\"Oslo\"},{\"Name\":\"Tom\",\"City\":\"Rome\"}]"), out string address, out Task serve))
        {
            JobRules jobRules = new JobRules();
            // The .json extension is expected to have no default profile, so the JSON profile
            // bound to this source must be the one used.
            RuleSource_HTTPRequest source = new RuleSource_HTTPRequest { Url = address + "people.json" };
            jobRules.SourceContainers.Add(source);
            RuleProfile_JSON profile = new RuleProfile_JSON { ContainerID = source.ID };
            jobRules.SourceProfiles.Add(profile);

            var table = jobRules.CreateExecutor(new TestEnvironment()).FindSources(profile).Single().ReadTable();

            Assert.True(serve.Wait(10000));
            // Each JSON object becomes a row and its keys become the columns, in the order they
            // appear.
            Assert.Equal(new[] { "Ann", "Oslo", "Tom", "Rome" }, new[] { table[0, 0], table[0, 1], table[1, 0], table[1, 1] });
        }
    }

    /// <summary>
    /// Answers one request on a free loopback port with the body.
    /// </summary>
    private static HttpListener ServeOnce(byte[] body, out string address, out Task serve)
    {
        // Binding to port 0 lets the operating system pick a free loopback port. The listener is
        // stopped straight away, so the HttpListener can take that port.
        TcpListener free = new TcpListener(IPAddress.Loopback, 0);
        free.Start();
        int port = ((IPEndPoint)free.LocalEndpoint).Port;
        free.Stop();
        HttpListener listener = new HttpListener();
        // The prefix must end in a slash, and callers add the file name to this address.
        address = $"http://127.0.0.1:{port}/";
        listener.Prefixes.Add(address);
        listener.Start();
        // GetContext blocks until the first request arrives. The task writes the body, closes the
        // response and ends, so only one request is answered.
        serve = Task.Run(() =>
        {
            HttpListenerContext context = listener.GetContext();
            context.Response.OutputStream.Write(body, 0, body.Length);
            context.Response.Close();
        });
        // The caller owns the listener and disposes it, which stops it, at the end of its using
        // block.
        return listener;
    }
}
