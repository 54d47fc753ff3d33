/*
 * Colors the grid header cell whenever a header row selection rule is set, without looking at any
 * row data. Its processor is built from the rule when an unequal rule is assigned or when
 * UpdateProcessor is called. A missing processor leaves the header untouched.
 */
using DataApp.Shared.Engine.DataClean.Processors.Selection.Row.Selectors;
using DataApp.Shared.Engine.DataClean.Rules.Selection.Row.Selectors;
using WelmeLio.Core.WPFGUI.TextEditor.TextGrid.Interface;
using WelmeLio.Core.WPFGUI.TextEditor.TextGrid.Source.Specialised.Presenter;
using System.Windows.Media;

namespace DataStream.WPFGUI.WindowView.DataBuilder.Effects
{
  public class RowHeaderSelectorEffect : ICellPresentEffect
  {
    private RuleSelectionRow_Header? _rowSelector;
    private ProcessorSelectionRow_Header? _processorRowSelection;

    private readonly Color? _colorRowSelect;

    public RowHeaderSelectorEffect( Color? colorRowSelect )
    {
      _colorRowSelect = colorRowSelect;
    }

    /// <summary>
    /// A null rule, or one whose processor is not a ProcessorSelectionRow_Header, clears the
    /// processor and stops the coloring.
    /// </summary>
    public RuleSelectionRow_Header? Selector
    {
      get => _rowSelector;

      set
      {
        if ( !Equals( value, _rowSelector ) )
        {
          _rowSelector = value;
          _processorRowSelection = _rowSelector?.CreateProcessor() as ProcessorSelectionRow_Header;
        }
      }
    }

    public void UpdateProcessor()
    {
      _processorRowSelection = _rowSelector?.CreateProcessor() as ProcessorSelectionRow_Header;
    }

    public void Apply( ICellPresenter cellPresenter )
    {
      if ( _processorRowSelection is null )
      {
        return;
      }

      if ( cellPresenter is not CellPresenterGridHeader cell )
      {
        return;
      }

      if ( _processorRowSelection is not null )
      {
        cell.BackgroundColor = _colorRowSelect;
      }
    }
  }
}
