/*
 * Tests that build Data Tools operations over small CSV files in a folder of their own, run them
 * through the job manager and check the written files line by line. Start turns an operation into
 * a data-clean executor whose profile lookup maps a file extension to one of the default data
 * profiles. Finish queues that executor on a new JobExecuteManager, starts processing and waits
 * for the tracker to complete, returning its end status. Run asserts CanExecute and then chains
 * Start and Finish, so tests that expect an error, or that edit the operation between start and
 * finish, call Start and Finish themselves.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading;
using DataApp.Shared.Engine.AsyncOperations.JobExecution;
using DataApp.Shared.Engine.AsyncOperations.JobExecution.Interface;
using DataApp.Shared.Engine.DataClean;
using DataApp.Shared.Engine.FormatList.Helper;
using DataTools.Engine.Operation.Definition;
using DataTools.Engine.Operation.Definition.RowSplit;
using DataTools.Engine.Operation.Definition.RowSplit.Model;
using DataTools.Engine.Operation.Definition.Shared;
using WelmeLio.Core.Architecture.AsyncWorker;
using WelmeLio.Core.Architecture.Interface;
using WelmeLio.Core.Text.TextFile;
using Xunit;

/// <summary>
/// Data Tools operations run as its main window starts them: queued on the job manager, profiles
/// found by extension among the default data profiles.
/// </summary>
public class DataToolsTests : IDisposable
{
    /// <summary>
    /// A new Guid in "N" format (32 hex digits, no hyphens) gives each instance its own folder, and
    /// xUnit makes one instance per test, so no two tests share input or output files.
    /// </summary>
    private readonly string _folder = Path.Combine(Path.GetTempPath(), "DataToolsTests-" + Guid.NewGuid().ToString("N"));

    public DataToolsTests()
    {
        Directory.CreateDirectory(_folder);
    }

    public void Dispose()
    {
        // Recursive delete also removes every output file and split part the test wrote.
        Directory.Delete(_folder, true);
    }

    /// <summary>
    /// The encoding is passed in so a test can choose whether a byte order mark is written; the
    /// full path is returned for use as a source or compare file name.
    /// </summary>
    private string WriteFile(string name, string text, Encoding encoding)
    {
        string path = Path.Combine(_folder, name);
        File.WriteAllText(path, text, encoding);
        return path;
    }

    /// <summary>
    /// CanExecute is asserted before running, so a test that fails here points at how the operation
    /// was set up rather than at the run itself.
    /// </summary>
    private void Run(OperationDefinition_Base operation)
    {
        Assert.True(operation.CanExecute());
        Assert.Equal(ActionState.Status.Complete, Finish(Start(operation)));
    }

    /// <summary>
    /// The executor that Start makes of the operation.
    /// </summary>
    private static IDataCleanTask Start(OperationDefinition_Base operation)
    {
        // The profile lookup creates the default profiles afresh on each call and picks one by the
        // extension it is given.
        return (IDataCleanTask)operation.CreateExecutor(ext => DataProfileHelper.FindFromExtension(DataProfileHelper.CreateDefaults(), ext));
    }

    private static ActionState.Status Finish(IDataCleanTask executor)
    {
        // The manager is disposed only after the tracker's status has been read below.
        using (var manager = new JobExecuteManager())
        {
            DataCleanTracker tracker = manager.QueueCleanTask(executor);
            manager.StartProcessing();
            // SpinUntil returns false after 30 seconds, which fails the assertion instead of
            // hanging the test run.
            Assert.True(SpinWait.SpinUntil(tracker.IsCompleted, 30000));
            return tracker.Status;
        }
    }

    /// <summary>
    /// Notes the tracker's row count at each progress report.
    /// </summary>
    private class ProgressProbe : IMonitor
    {
        /// <summary>
        /// Set by the test before Execute, because each progress report reads it.
        /// </summary>
        public DataCleanTracker Tracker;
        public readonly List<int> RowCounts = new List<int>();
        /// <summary>
        /// The probe reports a running monitor with no position or size of its own; only
        /// UpdateProgress records anything.
        /// </summary>
        public bool Running => true;
        public int TaskPosition => 0;
        public int TaskSize => 0;
        public void Initialise(string strName, int intTaskSize) { }
        public void Initialise(string strName) { }
        public void Initialise(int intTaskSize) { }
        public void SetMessageTemplate(string strMessage) { }
        /// <summary>
        /// Records the tracker's row count as it stands when each report arrives.
        /// </summary>
        public void UpdateProgress(int intTaskPosition) => RowCounts.Add(Tracker.RowCount);
        public void UpdateError(Exception expError) { }
    }

    [Fact]
    public void TrackerCountsRowsWhileTheOperationRuns()
    {
        var operation = new OperationDefinition_DeduplicateRow
        {
            FileNameSource = WriteFile("rows.csv", "Id\r\n1\r\n1\r\n2\r\n", new UTF8Encoding(false)),
            FileNameOutput = Path.Combine(_folder, "out.csv"),
        };
        operation.ColumnsKey.Add(new ColumnRef { Name = "Id" });
        var probe = new ProgressProbe { Tracker = new DataCleanTracker() };

        ((IDataCleanTask)operation.CreateExecutor(ext => DataProfileHelper.FindFromExtension(DataProfileHelper.CreateDefaults(), ext))).Execute(probe.Tracker, probe);

        // Three reports for three data rows: the duplicate "1" is counted too, so the row count
        // follows rows read, not rows kept.
        Assert.Equal(new[] { 1, 2, 3 }, probe.RowCounts);
    }

    /// <summary>
    /// An operation's LastChange moves once the worker has set its end status (after the action's
    /// TaskComplete), so DataTools' status takes up the final one.
    /// </summary>
    [Fact]
    public void TrackerLastChangeMovesWhenTheOperationsEndStatusIsSet()
    {
        var operation = new OperationDefinition_DeduplicateRow
        {
            FileNameSource = WriteFile("rows.csv", "Id\r\n1\r\n", new UTF8Encoding(false)),
            FileNameOutput = Path.Combine(_folder, "out.csv"),
        };
        operation.ColumnsKey.Add(new ColumnRef { Name = "Id" });
        using (var manager = new JobExecuteManager())
        {
            bool ended = false;
            DateTime? atActionEnd = null;
            // Captures LastChange as it stood when the manager raised TaskComplete.
            manager.TaskComplete += (sender, args) => { atActionEnd = args.Tracker.LastChange; ended = true; };
            DataCleanTracker tracker = manager.QueueCleanTask(Start(operation));
            manager.StartProcessing();

            // Passes only once LastChange differs from the captured value, that is, once something
            // changed the tracker after TaskComplete; the end status is then checked.
            Assert.True(SpinWait.SpinUntil(() => ended && tracker.LastChange != atActionEnd, 5000));
            Assert.Equal(ActionState.Status.Complete, tracker.Status);
        }
    }

    [Fact]
    public void DeduplicateKeepsFirstOfEachKeyAndDropsKeysOfTheCompareFile()
    {
        var operation = new OperationDefinition_DeduplicateRow
        {
            // Keys are told apart as text: culture rules make "strasse" and "stra\u00dfe" one.
            FileNameSource = WriteFile("source.csv", "Id,Name\r\n1,a\r\n2,b\r\n2,b2\r\n3,c\r\nstrasse,d\r\nstra\u00dfe,e\r\n", new UTF8Encoding(false)),
            FileNameCompare = WriteFile("compare.csv", "Id,Other\r\n3,x\r\n", new UTF8Encoding(false)),
            FileNameOutput = Path.Combine(_folder, "out.csv"),
        };
        // Without a key column the operation cannot run.
        Assert.False(operation.CanExecute());
        operation.ColumnsKey.Add(new ColumnRef { Name = "Id" });

        Run(operation);

        // "2,b2" goes as the second row with key 2, and "3,c" goes because the compare file holds
        // key 3; both street spellings stay because keys are compared as text.
        Assert.Equal(new[] { "Id,Name", "1,a", "2,b", "strasse,d", "stra\u00dfe,e" }, File.ReadAllLines(operation.FileNameOutput));
    }

    [Fact]
    public void MergeColumnsPutsTheJoinedValueWhereTheFirstPickedColumnWas()
    {
        var operation = new OperationDefinition_MergeColumn
        {
            FileNameSource = WriteFile("people.csv", "First,Age,Last\r\nAnn,30,Lee\r\n", new UTF8Encoding(false)),
            FileNameOutput = Path.Combine(_folder, "merged.csv"),
            MergedName = "Name",
        };
        // One merge column alone is not enough to run.
        operation.ColumnsMerge.Add(new ColumnRef { Name = "Last" });
        Assert.False(operation.CanExecute());
        operation.ColumnsMerge.Add(new ColumnRef { Name = "First" });

        Run(operation);

        // "Last" was picked first, so its value leads ("Lee Ann", joined with a space) and the
        // merged column stands where "Last" stood, after "Age", once "First" is removed.
        Assert.Equal(new[] { "Age,Name", "30,Lee Ann" }, File.ReadAllLines(operation.FileNameOutput));
    }

    /// <summary>
    /// UTF-16 without a byte order mark, two lines before the header, ';' found by auto detection
    /// although the CSV profile says ','.
    /// </summary>
    [Fact]
    public void SplitByCountReadsTheSourceWithItsEncodingSkippedLinesAndDetectedSeparator()
    {
        // Three data rows split by two give part_1 with two rows and part_2 with one, each named
        // from the output file with a numbered suffix.
        var operation = new OperationDefinition_SplitRow
        {
            FileNameSource = WriteFile("report.csv", "Report of May\r\nprinted 1.6.\r\nName;City\r\nZoë;Köln\r\nAnn;Paris\r\nBo;Oslo\r\n", new UnicodeEncoding(false, false)),
            FileNameOutput = Path.Combine(_folder, "part.csv"),
            SplitShape = new SplitShape_RowCount { RowCount = 2 },
        };
        // The file was written as UTF-16 little endian without a byte order mark, so the encoding
        // has to be given here.
        operation.DelimitersSourceSource.Encoding = TextFileEncoding.EncodingSupported.UTF16_LE;
        // Skips the two report lines so "Name;City" is read as the header.
        operation.DelimitersSourceSource.LinesToSkip = 2;
        operation.DelimitersSourceSource.AutoDetectEnabled = true;
        // Output columns follow the order they are added here, City before Name, the reverse of
        // the source.
        operation.ColumnsOutput.Add(new ColumnRef { Name = "City" });
        operation.ColumnsOutput.Add(new ColumnRef { Name = "Name" });

        Run(operation);

        // Each part repeats the header and is written with ',' even though the source used ';'.
        Assert.Equal(new[] { "City,Name", "Köln,Zoë", "Paris,Ann" }, File.ReadAllLines(Path.Combine(_folder, "part_1.csv")));
        Assert.Equal(new[] { "City,Name", "Oslo,Bo" }, File.ReadAllLines(Path.Combine(_folder, "part_2.csv")));
    }

    /// <summary>
    /// Two unnamed buckets both name the output file itself.
    /// </summary>
    [Fact]
    public void SplitPartsThatShareANameAreWrittenTogether()
    {
        // Interleaved allocation hands rows to the buckets in turn: a and c to the first, b and d
        // to the second.
        var shape = new SplitShape_RowRatio { Allocation = SplitShape_RowRatio.AllocationType.Interleaved };
        shape.Buckets.Add(new RatioBucket());
        shape.Buckets.Add(new RatioBucket());
        var operation = new OperationDefinition_SplitRow
        {
            FileNameSource = WriteFile("names.csv", "Name\r\na\r\nb\r\nc\r\nd\r\n", new UTF8Encoding(false)),
            FileNameOutput = Path.Combine(_folder, "out.csv"),
            SplitShape = shape,
        };
        operation.ColumnsOutput.Add(new ColumnRef { Name = "Name" });

        Run(operation);

        // Both buckets write to out.csv under a single header, the first bucket's rows before the
        // second's.
        Assert.Equal(new[] { "Name", "a", "c", "b", "d" }, File.ReadAllLines(operation.FileNameOutput));
    }

    /// <summary>
    /// Culture rules make "strasse" and "stra\u00dfe" one; as file names they are two.
    /// </summary>
    [Fact]
    public void SplitPartsOfDifferentNamesAreWrittenToTheirOwnFiles()
    {
        // Each column value names its own part file, the value becoming a suffix of the output
        // name.
        var shape = new SplitShape_ColumnValue();
        shape.ColumnValues.Add(new ColumnValue { Column = "Street", Value = "strasse" });
        shape.ColumnValues.Add(new ColumnValue { Column = "Street", Value = "stra\u00dfe" });
        var operation = new OperationDefinition_SplitRow
        {
            FileNameSource = WriteFile("streets.csv", "Street\r\nstrasse\r\nstra\u00dfe\r\n", new UTF8Encoding(false)),
            FileNameOutput = Path.Combine(_folder, "out.csv"),
            SplitShape = shape,
        };
        operation.ColumnsOutput.Add(new ColumnRef { Name = "Street" });

        Run(operation);

        // The two spellings are kept apart as file names, giving two files with one row each.
        Assert.Equal(new[] { "Street", "strasse" }, File.ReadAllLines(Path.Combine(_folder, "out_strasse.csv")));
        Assert.Equal(new[] { "Street", "stra\u00dfe" }, File.ReadAllLines(Path.Combine(_folder, "out_stra\u00dfe.csv")));
    }

    [Fact]
    public void ARunStartedAndThenEditedWritesWhatItWasStartedWith()
    {
        var shape = new SplitShape_ColumnValue();
        shape.ColumnValues.Add(new ColumnValue { Column = "Country", Value = "UK" });
        var operation = new OperationDefinition_SplitRow
        {
            FileNameSource = WriteFile("places.csv", "Country,City\r\nUK,Leeds\r\nFR,Paris\r\n", new UTF8Encoding(false)),
            FileNameOutput = Path.Combine(_folder, "out.csv"),
            SplitShape = shape,
        };
        operation.ColumnsOutput.Add(new ColumnRef { Name = "City" });
        operation.ColumnsOutput.Add(new ColumnRef { Name = "Country" });
        // The executor is made before the edits below, which must not reach the run.
        IDataCleanTask executor = Start(operation);

        // The value, the output columns and the output separator are all changed after start.
        shape.ColumnValues[0].Value = "FR";
        operation.ColumnsOutput.RemoveAt(1);
        operation.DelimetersOutput.ProfilesEnabled = false;
        operation.DelimetersOutput.FieldSeparate = ";";
        Assert.Equal(ActionState.Status.Complete, Finish(executor));

        // The file still holds the UK row, both columns and ',' as at start.
        Assert.Equal(new[] { "City,Country", "Leeds,UK" }, File.ReadAllLines(Path.Combine(_folder, "out_UK.csv")));
        // No FR part is written, although the edited shape now asks for one.
        Assert.False(File.Exists(Path.Combine(_folder, "out_FR.csv")));
    }

    /// <summary>
    /// Largest cell 1 KB, a cell of 2000 characters.
    /// </summary>
    [Fact]
    public void ACellLongerThanTheLimitEndsTheRunInAnError()
    {
        var operation = new OperationDefinition_MergeRow
        {
            FileNameSource = WriteFile("long.csv", "Text\r\n" + new string('a', 2000) + "\r\nb\r\n", new UTF8Encoding(false)),
            FileNameOutput = Path.Combine(_folder, "out.csv"),
        };
        // The 1 KB limit is smaller than the 2000-character cell, so reading that row fails.
        operation.DelimitersSourceSource.MaxCellSize = 1;

        Assert.Equal(ActionState.Status.Error, Finish(Start(operation)));
        // After the error no output file exists.
        Assert.False(File.Exists(operation.FileNameOutput));
    }
}
