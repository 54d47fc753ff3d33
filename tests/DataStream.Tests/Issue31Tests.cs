using System.IO;
using DataApp.Shared.Engine.DataClean;
using DataApp.Shared.Engine.DataClean.Rules.Selection.Row.Selectors;
using DataStream.Engine.Job;
using Xunit;

/// <summary>
/// Undo in a Cleaner and a Job opened from their files (the shipped examples).
/// </summary>
public class Issue31Tests
{
    private static readonly string Examples = Path.Combine(Path.GetDirectoryName(typeof(Issue31Tests).Assembly.Location), "examples");

    [Fact]
    public void OpenedCleanerUndoesAnEdit()
    {
        DataCleanRules cleaner = DataCleanRules.FromFile(Path.Combine(Examples, "CityUpperCase.dataclean"));
        Assert.False(cleaner.CanUndo);

        cleaner.RowSelectors.Add(new RuleSelectionRow_All());
        cleaner.Undo();

        Assert.Single(cleaner.RowSelectors);
    }

    [Fact]
    public void OpenedJobHasNothingToUndo()
    {
        Assert.False(JobRules.FromFile(Path.Combine(Examples, "Example.datajob")).CanUndo);
    }
}
