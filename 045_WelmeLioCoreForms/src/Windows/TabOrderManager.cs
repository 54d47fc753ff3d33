using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace WelmeLio.Core.Forms.Windows
{
  /// <summary>
  /// Sets the tab order of a control tree from the controls' positions, and runs the added control
  /// actions on the container and every control below it while doing so.
  /// </summary>
  public class TabOrderManager
  {
    /// <summary>
    /// AcrossFirst tabs along a row (by Top, then Left); DownFirst down a column (by Left, then
    /// Top); None keeps the tab order and only runs the actions.
    /// </summary>
    public enum TabScheme
    {
      None,
      AcrossFirst,
      DownFirst
    }

    private readonly Control _cntrContainer;
    private readonly List<Action<Control>> _lstActions = new List<Action<Control>>();

    public TabOrderManager(Control cntrContainer)
    {
      _cntrContainer = cntrContainer;
    }

    public void AddControlAction(Action<Control> actControl)
    {
      _lstActions.Add(actControl);
    }

    public void SetTabOrder(TabScheme tsScheme)
    {
      SetTabOrder(_cntrContainer, tsScheme);
    }

    private void SetTabOrder(Control cntrParent, TabScheme tsScheme)
    {
      foreach (Action<Control> actControl in _lstActions)
        actControl(cntrParent);

      IEnumerable<Control> enmChildren = cntrParent.Controls.Cast<Control>();
      if (tsScheme == TabScheme.AcrossFirst)
        enmChildren = enmChildren.OrderBy(c => c.Top).ThenBy(c => c.Left);
      else if (tsScheme == TabScheme.DownFirst)
        enmChildren = enmChildren.OrderBy(c => c.Left).ThenBy(c => c.Top);

      int nTabIndex = 0;
      foreach (Control cntrChild in enmChildren.ToList())
      {
        if (tsScheme != TabScheme.None)
          cntrChild.TabIndex = nTabIndex++;

        SetTabOrder(cntrChild, tsScheme);
      }
    }
  }
}
