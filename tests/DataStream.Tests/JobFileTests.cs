using System;
using System.IO;
using DataStream.Engine.Job;
using DataStream.Engine.Job.Macro;
using DataStream.Engine.Job.Rules.SourceContainer.Containers;
using Xunit;

/// <summary>
/// The Job files the DataStream window makes: a Job from a folder, and the batch file that runs a
/// saved Job with the console program.
/// </summary>
public class JobFileTests : IDisposable
{
    private readonly string _folder = Path.Combine(Path.GetTempPath(), "JobFileTests-" + Guid.NewGuid().ToString("N"));

    public JobFileTests()
    {
        Directory.CreateDirectory(_folder);
        File.WriteAllText(Path.Combine(_folder, "people.csv"), "Name,Town\nAnn,Leeds\n");
    }

    public void Dispose()
    {
        Directory.Delete(_folder, true);
    }

    [Fact]
    public void JobFromFolderIsSavedAndOpenedAgain()
    {
        string jobFile = Path.Combine(_folder, "folder.datajob");
        JobCreation.FromDirectory(_folder).SaveAs(jobFile);

        JobRules job = JobRules.FromFile(jobFile);

        RuleSource_Directory source = Assert.IsType<RuleSource_Directory>(Assert.Single(job.SourceContainers));
        Assert.Equal(Path.GetFileName(_folder), source.Name);
        Assert.Equal(Path.GetFullPath(_folder), source.DirectoryPath);
        Assert.Equal("*.*", source.FileFilter);
        Assert.Equal(jobFile, job.FileName);
        Assert.False(job.HasChanged());
    }

    [Fact]
    public void BatchFileRunsTheConsoleProgramOnTheSavedJob()
    {
        string jobFile = Path.Combine(_folder, "folder.datajob");
        JobCreation.FromDirectory(_folder).SaveAs(jobFile);
        // The console program is built beside the GUI (and this test), so its folder stands for
        // the GUI's.
        string consoleExe = new Uri(typeof(DataStream.Command.Services.AppProductDataStreamService).Assembly.CodeBase).LocalPath;

        string batchFile = JobBatch.MakeBatchFile(JobRules.FromFile(jobFile), Path.GetDirectoryName(consoleExe), true);

        Assert.Equal(Path.ChangeExtension(jobFile, ".bat"), batchFile);
        string[] lines = File.ReadAllLines(batchFile);
        Assert.Equal(new[] { "@ECHO OFF", $"\"{consoleExe}\" \"{jobFile}\"" }, lines);
    }
}
