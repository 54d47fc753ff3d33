/*
 * Colors text cells whose column and row both match the current column and row selection rules. A
 * cell gets one color when the cell operation rule would change its text and another when it would
 * not. Each rule becomes a processor when it is set, and those processors run against the shared
 * record table and processor context each time a cell is presented. Both selection processors must
 * exist for any coloring, while the cell operation is optional.
 */
using DataApp.Shared.Engine.DataClean.Processors.Operation.Cell.Shared;
using DataApp.Shared.Engine.DataClean.Processors.Selection.Column.Shared;
using DataApp.Shared.Engine.DataClean.Processors.Selection.Row.Shared;
using DataApp.Shared.Engine.DataClean.Rules.Operation.Cell.Shared;
using DataApp.Shared.Engine.DataClean.Rules.Selection.Column.Shared;
using DataApp.Shared.Engine.DataClean.Rules.Selection.Row.Shared;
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
  public class CellSelectorEffect : ICellPresentEffect
  {
    private readonly RecordTable _dataSource;
    /// <summary>
    /// Passed to every processor call.
    /// </summary>
    private readonly ProcessorContextDirect _processorContext;

    private RuleSelectionColumn_Base? _columnSelector;
    private ProcessorSelectionColumn_Base? _processorColumnSelection;

    private RuleSelectionRow_Base? _rowSelector;
    private ProcessorSelectionRow_Base? _processorRowSelection;

    private RuleOperationCell_Base? _cellOperation;
    private ProcessorOperationCell_Base? _processorCellOperation;

    /// <summary>
    /// A null color passed in is assigned as-is to the background of matching cells.
    /// </summary>
    private readonly Color? _colorCellSelect;
    private readonly Color? _colorCellChange;

    public CellSelectorEffect( RecordTable dataSource, ProcessorContextDirect processorContext, Color? colorCellSelect, Color? colorCellChange )
    {
      _dataSource = dataSource;
      _processorContext = processorContext;

      _colorCellSelect = colorCellSelect;
      _colorCellChange = colorCellChange;
    }

    /// <summary>
    /// Assigning an unequal rule rebuilds its processor, and assigning an equal rule keeps the
    /// existing one. A null rule, or one whose processor is not a ProcessorSelectionColumn_Base,
    /// leaves the processor null and turns the effect off.
    /// </summary>
    public RuleSelectionColumn_Base? ColumnSelector
    {
      get => _columnSelector;

      set
      {
        if ( !Equals( value, _columnSelector ) )
        {
          _columnSelector = value;
          _processorColumnSelection = _columnSelector?.CreateProcessor() as ProcessorSelectionColumn_Base;
        }
      }
    }

    public RuleSelectionRow_Base? RowSelector
    {
      get => _rowSelector;

      set
      {
        if ( !Equals( value, _rowSelector ) )
        {
          _rowSelector = value;
          _processorRowSelection = _rowSelector?.CreateProcessor() as ProcessorSelectionRow_Base;
        }
      }
    }

    public RuleOperationCell_Base? CellOperation
    {
      get => _cellOperation;

      set
      {
        if ( !Equals( value, _cellOperation ) )
        {
          _cellOperation = value;
          _processorCellOperation = _cellOperation?.CreateProcessor() as ProcessorOperationCell_Base;
        }
      }
    }

    /// <summary>
    /// The setters rebuild only when an unequal rule is assigned, so this refreshes all three
    /// processors for the rules already held.
    /// </summary>
    public void UpdateProcessor()
    {
      _processorColumnSelection = _columnSelector?.CreateProcessor() as ProcessorSelectionColumn_Base;
      _processorRowSelection = _rowSelector?.CreateProcessor() as ProcessorSelectionRow_Base;
      _processorCellOperation = _cellOperation?.CreateProcessor() as ProcessorOperationCell_Base;
    }

    public void Apply( ICellPresenter cellPresenter )
    {
      // Coloring needs both selections, so a column rule with no row rule colors nothing.
      if ( _processorColumnSelection is null
           || _processorRowSelection is null )
      {
        return;
      }

      if ( cellPresenter is not CellPresenterCellText cell )
      {
        return;
      }

      // Indexes beyond the table's columns or rows are skipped, so the cell keeps its current
      // background.
      if ( !_dataSource.Columns.IsIndexInRange( cell.Column ) )
      {
        return;
      }

      if ( !_dataSource.Rows.IsIndexInRange( cell.Row ) )
      {
        return;
      }

      DataColumn column = _dataSource.Columns[cell.Column];
      RecordRow rowSource = _dataSource.Rows[cell.Row];

      if ( _IsColumnMatch( column )
           && _IsRowMatch( rowSource ) )
      {
        // Without a cell operation hasChange is false, so every matching cell gets the select
        // color.
        bool hasChange = _HasCellChange( column, rowSource, cell.CellText );

        if ( hasChange )
        {
          cell.BackgroundColor = _colorCellChange;
        }
        else
        {
          cell.BackgroundColor = _colorCellSelect;
        }
      }
    }

    /// <summary>
    /// Runs the cell operation on the displayed text and compares ordinally. For example, "abc"
    /// processed to "ABC" counts as a change, while text returned unchanged does not.
    /// </summary>
    private bool _HasCellChange( DataColumn column, ITextRow rowSource, string cellValue )
    {
      if ( _processorCellOperation is null )
      {
        return false;
      }

      return !string.Equals( _processorCellOperation.ProcessValue( _processorContext, column, rowSource, cellValue ), cellValue );
    }

    private bool _IsColumnMatch( IDataColumn column )
    {
      // Only reached from Apply after both selection processors were checked for null.
      return _processorColumnSelection!.IsColumnMatch( _processorContext, column );
    }

    private bool _IsRowMatch( ITextRow rowSource )
    {
      return _processorRowSelection!.IsRowMatch( _processorContext, rowSource );
    }
  }
}
