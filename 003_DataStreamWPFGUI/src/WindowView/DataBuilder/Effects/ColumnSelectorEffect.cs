/*
 * Colors column header cells whose column matches the current column selection rule. Setting the
 * rule builds its processor, and Apply runs that processor against the record table and processor
 * context for each presented header. Other presenters, out-of-range columns and non-matching
 * columns are left untouched.
 */
using DataApp.Shared.Engine.DataClean.Processors.Selection.Column.Shared;
using DataApp.Shared.Engine.DataClean.Rules.Selection.Column.Shared;
using DataApp.Shared.Engine.DataCleanContext;
using WelmeLio.Core.TextTable.Implementation.TableRecord;
using WelmeLio.Core.TextTable.Storage.Shared.Extensions;
using WelmeLio.Core.TextTable.Storage.Shared.Interface;
using WelmeLio.Core.TextTable.Storage.Shared.Storage;
using WelmeLio.Core.WPFGUI.TextEditor.TextGrid.Interface;
using WelmeLio.Core.WPFGUI.TextEditor.TextGrid.Support.Presenter;
using WelmeLio.Core.WPFGUI.TextEditor.TextGrid.Source.Specialised.Presenter;
using System.Windows.Media;

namespace DataStream.WPFGUI.WindowView.DataBuilder.Effects
{
  public class ColumnSelectorEffect : ICellPresentEffect
  {
    private readonly RecordTable _dataSource;
    private readonly ProcessorContextDirect _processorContext;

    private RuleSelectionColumn_Base? _columnSelector;
    private ProcessorSelectionColumn_Base? _processorSelection;

    private readonly Color? _colorColumnSelect;

    public ColumnSelectorEffect( RecordTable dataSource, ProcessorContextDirect processorContext, Color? colorColumnSelect )
    {
      _dataSource = dataSource;
      _processorContext = processorContext;
      _colorColumnSelect = colorColumnSelect;
    }

    /// <summary>
    /// Only an unequal rule rebuilds the processor. A null rule, or one whose processor is not a
    /// ProcessorSelectionColumn_Base, clears the processor and disables coloring.
    /// </summary>
    public RuleSelectionColumn_Base? Selector
    {
      get => _columnSelector;

      set
      {
        if ( !Equals( value, _columnSelector ) )
        {
          _columnSelector = value;
          _processorSelection = _columnSelector?.CreateProcessor() as ProcessorSelectionColumn_Base;
        }
      }
    }

    /// <summary>
    /// Refreshes the processor for the rule already held, since assigning an equal rule does
    /// nothing.
    /// </summary>
    public void UpdateProcessor()
    {
      _processorSelection = _columnSelector?.CreateProcessor() as ProcessorSelectionColumn_Base;
    }

    public void Apply( ICellPresenter cellPresenter )
    {
      if ( _processorSelection is null )
      {
        return;
      }

      if ( cellPresenter is not CellPresenterColumnHeader cell )
      {
        return;
      }

      // A header index beyond the table's column count is skipped rather than indexed.
      if ( !_dataSource.Columns.IsIndexInRange( cell.Column ) )
      {
        return;
      }

      if ( _IsColumnMatch( _dataSource.Columns[cell.Column] ) )
      {
        cell.BackgroundColor = _colorColumnSelect;
      }
    }

    private bool _IsColumnMatch( DataColumn column )
    {
      return _processorSelection!.IsColumnMatch( _processorContext, column );
    }
  }
}
