using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Reflection.Emit;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using DataApp.Shared.Engine.Helper;
using DataApp.Shared.WPFGUI.Macro;
using DataApp.Shared.WPFGUI.ViewWindow.TableEditor.Constant;
using DataCompare.Engine.Actions.AsyncView;
using DataCompare.Engine.Actions.Constant;
using DataCompare.Engine.Actions.Direct.Edit;
using DataCompare.Engine.Actions.Shared.Model;
using DataCompare.Engine.AsyncOperations.DocumentAnalyser.Actions;
using DataCompare.Engine.Document;
using DataCompare.Engine.Document.Compare;
using DataCompare.WPFGUI.ActionView.CompareNavigate;
using DataCompare.WPFGUI.ViewControl.ColumnSelectMap;
using DataCompare.WPFGUI.ViewControl.ColumnSelectMap.Model;
using DataCompare.WPFGUI.WindowView.Main.Page.Shared.Interface;
using WelmeLio.Core.Architecture;
using WelmeLio.Core.TextTable.Storage.TextStoreEditable;
using WelmeLio.Core.TextTable.Storage.TextStoreEditable.CellOperation;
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

    /// <summary>
    /// A map row whose right column is picked twice is still found by the list, so it can be removed.
    /// </summary>
    [Fact]
    public void MapRowWithItsColumnsChangedIsRemoved()
    {
        var columns = Document("A,B,C").MainView.DataView.Columns;
        var map = new ColumnMapItemCollection(item => new WelmeLio.Core.MVVM.ViewModel.BoundTypes.ItemSelect<ColumnMapItem>(item));
        var row = map[map.AddLeft(columns[0])].Model;
        row.RightColumn = columns[1];
        row.RightColumn = columns[2];
        Assert.True(map.Remove(row));
    }

    /// <summary>
    /// Stands in for PanelDocumentModel, whose WPF grid can't load here: it keeps the selection,
    /// shows the document's view and makes the cell iterator as the panel does; every other member
    /// answers its default.
    /// </summary>
    private class PanelStandIn : RealProxy
    {
        private readonly DataDocument _document;
        private CellSelection _selection = new CellSelection();

        public PanelStandIn(DataDocument document) : base(typeof(IDocumentPanelData)) { _document = document; }

        public override IMessage Invoke(IMessage message)
        {
            var call = (IMethodCallMessage)message;
            var type = ((MethodInfo)call.MethodBase).ReturnType;
            object result = type.IsValueType && type != typeof(void) ? Activator.CreateInstance(type) : null;
            switch (call.MethodName)
            {
                case "get_DocumentView": result = _document.MainView; break;
                case "get_Selection": result = _selection; break;
                case "set_Selection": _selection = (CellSelection)call.Args[0]; break;
                case "CreateCellIterator" when call.ArgCount == 3:
                    result = new CellIterator((CellRect)call.Args[0]) { Wrap = (bool)call.Args[2], Position = (Cell)call.Args[1] };
                    break;
            }
            return new ReturnMessage(result, null, 0, call.LogicalCallContext, call);
        }
    }

    /// <summary>
    /// The Differences panel's First/Previous/Next/Last: CmdActionCellNavigate on the context the
    /// page joins (both sides' documents and panels, the comparison, the left side current) stops
    /// on each differing cell in turn, and a step past the last one leaves the selection and says
    /// so. Before any selection, Next starts from the first cell and Previous from the last.
    /// </summary>
    [Fact]
    public void CellStepsVisitEachDifferenceBothWays()
    {
        var left = Document("Id,Name,Note\n1,Ann,x\n2,Bob,y\n3,Cid,z");
        var right = Document("Id,Name,Note\n9,Ann,q\n2,Bea,y\n3,Cid,w");
        var columnMap = new ColumnSelectMapControlModel
        {
            SourceColumnsLeft = left.MainView.DataView.Columns,
            SourceColumnsRight = right.MainView.DataView.Columns
        };
        columnMap.CommandAutoMap.Execute("N");
        var parameters = new CompareDocumentsParams
        {
            LeftView = left.MainView.DataView,
            RightView = right.MainView.DataView,
            ColumnMap = columnMap.CreateMap().ToArray(),
            Region = CultureInfo.InvariantCulture
        };
        var tracker = Background.CreatePrivate().Start<CompareDocumentsAction, CompareDocumentsParams, CompareDocumentsResult>(parameters, null);
        Assert.True(tracker.WaitComplete(10000));
        DocumentCompare compare = tracker.Result.Result;

        var panelLeft = (IDocumentPanelData)new PanelStandIn(left).GetTransparentProxy();
        var panelRight = (IDocumentPanelData)new PanelStandIn(right).GetTransparentProxy();
        var context = new ActionContext(new DocumentContext(left, panelLeft), new DocumentContext(right, panelRight), compare)
        {
            Orientation = DocumentSide.Left
        };
        string Step(NavigationType navigationType)
        {
            var action = new CmdActionCellNavigate();
            Assert.True(CmdActionCellNavigate.CanExecute(context, navigationType));
            action.Execute(context, navigationType);
            return panelLeft.Selection.Bounds.TopLeftCell() + (action.ResultMessage == null ? "" : " none");
        }

        var steps = new[] { NavigationType.Next, NavigationType.Next, NavigationType.Next, NavigationType.Next, NavigationType.Next,
            NavigationType.Previous, NavigationType.Previous, NavigationType.Previous, NavigationType.Previous, NavigationType.Last, NavigationType.First };
        Assert.Equal(new[] { "[0,0]", "[2,0]", "[1,1]", "[2,2]", "[2,2] none", "[1,1]", "[2,0]", "[0,0]", "[0,0] none", "[2,2]", "[0,0]" },
            steps.Select(Step).ToArray());
        panelLeft.Selection = new CellSelection();
        Assert.Equal("[2,2]", Step(NavigationType.Previous));
    }

    private static string _clipboard;
    public static string ClipboardData(string format) => _clipboard;

    /// <summary>
    /// WPF's PresentationCore can't load under Mono: the three Clipboard members that the paste
    /// names are built here, the clipboard holding the block that Copy put there.
    /// </summary>
    static CompareTests()
    {
        var assembly = AppDomain.CurrentDomain.DefineDynamicAssembly(new AssemblyName("PresentationCore"), AssemblyBuilderAccess.Run);
        var module = assembly.DefineDynamicModule("PresentationCore");
        var dataObject = module.DefineType("System.Windows.IDataObject", TypeAttributes.Public | TypeAttributes.Interface | TypeAttributes.Abstract).CreateType();
        var clipboard = module.DefineType("System.Windows.Clipboard", TypeAttributes.Public | TypeAttributes.Abstract | TypeAttributes.Sealed);
        ILGenerator Method(string name, Type returns, params Type[] parameters)
            => clipboard.DefineMethod(name, MethodAttributes.Public | MethodAttributes.Static, returns, parameters).GetILGenerator();
        var il = Method("ContainsData", typeof(bool), typeof(string));
        il.Emit(OpCodes.Ldc_I4_1);
        il.Emit(OpCodes.Ret);
        il = Method("GetData", typeof(object), typeof(string));
        il.Emit(OpCodes.Ldarg_0);
        il.Emit(OpCodes.Call, typeof(CompareTests).GetMethod(nameof(ClipboardData)));
        il.Emit(OpCodes.Ret);
        il = Method("GetDataObject", dataObject);
        il.Emit(OpCodes.Ldnull);
        il.Emit(OpCodes.Ret);
        clipboard.CreateType();
        AppDomain.CurrentDomain.AssemblyResolve += (sender, args) => args.Name.StartsWith("PresentationCore,") ? assembly : null;
    }

    /// <summary>
    /// Paste Transparent (WindowMain's PasteTransparent sends CellPlacement.Transparent) writes a
    /// copied row over the selected one and keeps the cell where the copied value is empty.
    /// </summary>
    [Fact]
    public void PasteTransparentKeepsCellsUnderEmptyValues()
    {
        var block = new CellBlock();
        block.Capture(Document("A,B\nX,").MainView.DataView, new CellIterator(new CellRect(0, 0, 0, 1)));
        block.UpdateShape(CellBlock.Shape.Block);
        _clipboard = ClipboardManager.SaveCellBlock(block);

        var target = Document("A,B\n1,2");
        var panel = (IDocumentPanelData)new PanelStandIn(target).GetTransparentProxy();
        panel.Selection = CellSelection.FromCell(0, 0);
        var context = new ActionContext(new DocumentContext(target, panel), null, null) { Orientation = DocumentSide.Left };
        new CmdActionPasteView().Execute(context, CellPlacement.Transparent);

        var view = target.MainView.DataView;
        Assert.Equal(new[] { "X", "2" }, Enumerable.Range(0, view.Rows.Count * 2).Select(cell => view[cell / 2, cell % 2]).ToArray());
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
