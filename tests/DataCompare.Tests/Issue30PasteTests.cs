using System;
using System.Linq;
using System.Reflection;
using System.Reflection.Emit;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using DataApp.Shared.Engine.Helper;
using DataApp.Shared.WPFGUI.Macro;
using DataApp.Shared.WPFGUI.ViewWindow.TableEditor.Constant;
using DataCompare.Engine.Actions.Constant;
using DataCompare.Engine.Actions.Direct.Edit;
using DataCompare.Engine.Actions.Shared.Model;
using DataCompare.Engine.Document;
using DataCompare.WPFGUI.WindowView.Main.Page.Shared.Interface;
using WelmeLio.Core.TextTable.Storage.TextStoreEditable;
using WelmeLio.Core.TextTable.Storage.TextStoreEditable.CellOperation;
using Xunit;

public class Issue30PasteTests
{
    private static string _clipboard;
    public static string ClipboardData(string format) => _clipboard;

    /// <summary>
    /// WPF's PresentationCore can't load under Mono: the three Clipboard members that the paste
    /// names are built here, the clipboard holding the block that Copy put there.
    /// </summary>
    static Issue30PasteTests()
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
        il.Emit(OpCodes.Call, typeof(Issue30PasteTests).GetMethod(nameof(ClipboardData)));
        il.Emit(OpCodes.Ret);
        il = Method("GetDataObject", dataObject);
        il.Emit(OpCodes.Ldnull);
        il.Emit(OpCodes.Ret);
        clipboard.CreateType();
        AppDomain.CurrentDomain.AssemblyResolve += (sender, args) => args.Name.StartsWith("PresentationCore,") ? assembly : null;
    }

    /// <summary>
    /// Stands in for PanelDocumentModel (its WPF grid can't load here): it shows the document's view
    /// and the selection; every other member answers its default.
    /// </summary>
    private class PanelStandIn : RealProxy
    {
        private readonly DataDocument _document;
        private readonly CellSelection _selection;

        public PanelStandIn(DataDocument document, CellSelection selection) : base(typeof(IDocumentPanelData)) { _document = document; _selection = selection; }

        public override IMessage Invoke(IMessage message)
        {
            var call = (IMethodCallMessage)message;
            var type = ((MethodInfo)call.MethodBase).ReturnType;
            object result = type.IsValueType && type != typeof(void) ? Activator.CreateInstance(type) : null;
            switch (call.MethodName)
            {
                case "get_DocumentView": result = _document.MainView; break;
                case "get_Selection": result = _selection; break;
            }
            return new ReturnMessage(result, null, 0, call.LogicalCallContext, call);
        }
    }

    private static DataDocument Document(params string[] values)
    {
        var table = new Table();
        table.Columns.BeginEdit();
        var columns = new[] { table.Columns.Add("A"), table.Columns.Add("B") };
        table.Columns.EndEdit();
        var row = table.CreateRow();
        table.Rows.Add(row);
        row[columns[0]] = values[0];
        row[columns[1]] = values[1];
        return new DataDocument("Test", table, null);
    }

    /// <summary>
    /// Paste Transparent (WindowMain's PasteTransparent sends CellPlacement.Transparent) writes a
    /// copied row over the selected one and keeps the cell where the copied value is empty.
    /// </summary>
    [Fact]
    public void PasteTransparentKeepsCellsUnderEmptyValues()
    {
        var copied = Document("X", "").MainView.DataView;
        var block = new CellBlock();
        block.Capture(copied, new CellIterator(new CellRect(0, 0, 0, 1)));
        block.UpdateShape(CellBlock.Shape.Block);
        _clipboard = ClipboardManager.SaveCellBlock(block);

        var target = Document("1", "2");
        var panel = (IDocumentPanelData)new PanelStandIn(target, CellSelection.FromCell(0, 0)).GetTransparentProxy();
        var context = new ActionContext(new DocumentContext(target, panel), null, null) { Orientation = DocumentSide.Left };
        new CmdActionPasteView().Execute(context, CellPlacement.Transparent);

        var view = target.MainView.DataView;
        Assert.Equal(new[] { "X", "2" }, Enumerable.Range(0, view.Rows.Count * 2).Select(cell => view[cell / 2, cell % 2]).ToArray());
    }
}
