/*
 * Groups the items of a collection view by the column selector of their wrapped cell rule
 * operation.
 */
using System.ComponentModel;
using DataApp.Shared.Engine.DataClean.Rules.Operation.Cell.Shared;
using WelmeLio.Core.MVVM.ViewModel.BoundTypes;

namespace DataStream.WPFGUI.WindowView.Main.Converters;

public class RuleOperationCellColumnDescriptor : GroupDescription
{
    public override object? GroupNameFromItem(object? item, int level, System.Globalization.CultureInfo culture)
    {
        // Items of another type, or without a model, get a null group name.
        return (item as ItemSelect<RuleOperationCell_Base>)?.Model?.ColumnSelector;
    }
}
