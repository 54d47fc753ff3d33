using System.Globalization;
using System.Linq;
using DataCompare.Engine.Actions.AsyncView;
using DataCompare.Engine.AsyncOperations.DocumentAnalyser.Actions;
using DataCompare.Engine.Document;
using DataCompare.WPFGUI.ViewControl.ColumnSelectMap;
using WelmeLio.Core.Architecture;
using WelmeLio.Core.TextTable.Storage.TextStoreEditable;
using Xunit;

public class CompareTests
{
    private static DataDocument Document(string csv)
    {
        var lines = csv.Split('\n');
        var table = new Table();
        table.Columns.BeginEdit();
        var columns = lines[0].Split(',').Select(name => table.Columns.Add(name)).ToArray();
        table.Columns.EndEdit();
        foreach (var line in lines.Skip(1))
        {
            var row = table.CreateRow();
            table.Rows.Add(row);
            var values = line.Split(',');
            for (int index = 0; index < values.Length; index++)
                row[columns[index]] = values[index];
        }
        return new DataDocument("Test", table, null);
    }

    /// <summary>
    /// The compare page's job: the map panel pairs the columns by name (Auto Map), the page runs
    /// CompareDocumentsAction on its processor with that map, and the summary counts what differs.
    /// </summary>
    [Fact]
    public void AutoMappedCompareFindsTheDifferences()
    {
        var left = Document("Id,Name,Note\n1,Ann,x\n2,Bob,y\n3,Cid,z");
        var right = Document("ID,name\n1,Ann\n2,Bea\n3,Cid\n4,Dan");

        var columnMap = new ColumnSelectMapControlModel
        {
            SourceColumnsLeft = left.MainView.DataView.Columns,
            SourceColumnsRight = right.MainView.DataView.Columns
        };
        columnMap.CommandAutoMap.Execute("N");
        var map = columnMap.CreateMap().ToArray();
        Assert.Equal(new[] { "Id=ID", "Name=name" }, map.Select(m => m.LeftColumn.Name + "=" + m.RightColumn.Name).ToArray());

        var parameters = new CompareDocumentsParams
        {
            LeftView = left.MainView.DataView,
            RightView = right.MainView.DataView,
            ColumnMap = map,
            Region = CultureInfo.InvariantCulture
        };
        var tracker = Background.CreatePrivate().Start<CompareDocumentsAction, CompareDocumentsParams, CompareDocumentsResult>(parameters, null);
        Assert.True(tracker.WaitComplete(10000));
        Assert.True(tracker.IsSucessful());

        var summary = new DifferenceSummarizeAction(tracker.Result.Result).Execute(() => true);
        // Note has no partner, Dan's row is missing on the left, and Bob/Bea differ in one cell.
        Assert.Equal(1, summary.ColumnCount);
        Assert.Equal(1, summary.RowCount);
        Assert.Equal(1, summary.CellCount);
    }
}

public class OptionCacheTests
{
    /// <summary>
    /// An Options page's change is recorded and saved: unchecking a box whose value was never
    /// stored (the page showed its own default, true) counts; setting back what is stored doesn't.
    /// </summary>
    [Fact]
    public void UnstoredValueChangedFromThePagesDefaultIsSaved()
    {
        var store = new WelmeLio.Core.Architecture.Settings.SettingStore(System.IO.Path.GetTempFileName());
        var cache = new DataCompare.WPFGUI.WindowView.Options.Common.OptionCacheSetting(store);
        Assert.True(cache.SetValue("Application/Updates/Enabled", false));
        cache.Save();
        Assert.False(store.GetValue("Application/Updates/Enabled", true));
        Assert.False(cache.SetValue("Application/Updates/Enabled", false));
        Assert.Equal(0, cache.ChangeCount);
    }
}
