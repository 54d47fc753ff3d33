/*
 * Colors row header cells whose row matches the current row selection rule. It also colors the
 * grid header cell when that rule's processor is a header selection. The processor is built from
 * the rule on assignment or by UpdateProcessor, and it is evaluated against the record table and
 * processor context for each presented cell.
 */
using DataApp.Shared.Engine.DataClean.Processors.Selection.Row.Selectors;
using DataApp.Shared.Engine.DataClean.Processors.Selection.Row.Shared;
using DataApp.Shared.Engine.DataClean.Rules.Selection.Row.Selectors;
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
  public class RowSelectorEffect : ICellPresentEffect
  {
    private readonly RecordTable _dataSource;
    private readonly ProcessorContextDirect _processorContext;

    private RuleSelectionRow_Base? _rowSelector;
    private ProcessorSelectionRow_Base? _processorRowSelection;

    private readonly Color? _colorRowSelect;

    public RowSelectorEffect( RecordTable dataSource, ProcessorContextDirect processorContext, Color? colorRowSelect )
    {
      _dataSource = dataSource;
      _processorContext = processorContext;

      _colorRowSelect = colorRowSelect;
    }

    /// <summary>
    /// Rebuilds the processor only for an unequal rule. A null rule clears it and turns the effect
    /// off.
    /// </summary>
    public RuleSelectionRow_Base? Selector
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

    public void UpdateProcessor()
    {
      _processorRowSelection = _rowSelector?.CreateProcessor() as ProcessorSelectionRow_Base;
    }

    public void Apply( ICellPresenter cellPresenter )
    {
      if ( _processorRowSelection is null )
      {
        return;
      }

      // A header selection colors the grid header and returns there, without checking any data
      // row.
      if ( cellPresenter is CellPresenterGridHeader gridHeader
           && _processorRowSelection is ProcessorSelectionRow_Header )
      {
        gridHeader.BackgroundColor = _colorRowSelect;

        return;
      }

      if ( cellPresenter is not CellPresenterRowHeader cell )
      {
        return;
      }

      // Rows outside the table, for example index 10 in a 10-row table, are skipped.
      if ( !_dataSource.Rows.IsIndexInRange( cell.Row ) )
      {
        return;
      }

      if ( _IsRowMatch( _dataSource.Rows[cell.Row] ) )
      {
        cell.BackgroundColor = _colorRowSelect;
      }
    }

    /// <summary>
    /// Only called from Apply after the null check on the processor.
    /// </summary>
    private bool _IsRowMatch( RecordRow rowSource )
    {
      return _processorRowSelection!.IsRowMatch( _processorContext, rowSource );
    }
  }
}
