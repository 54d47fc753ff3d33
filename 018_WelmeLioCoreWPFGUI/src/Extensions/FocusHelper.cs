/*
 * Visits all UserControl descendants depth first and asks each one that implements
 * IFocusableElement to update its focus. Only when none does, focus moves to the first focusable
 * element inside the last visible UserControl found.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using WelmeLio.Core.WPFGUI.Extensions.Interface;

namespace WelmeLio.Core.WPFGUI.Extensions
{
	public static class FocusHelper
	{
		public static void FindAndFocusChild(DependencyObject sender)
		{
			int supportedFocusElementCount = 0;
			UserControl? active = null;
			foreach (UserControl control in sender.FindVisualChildren<UserControl>())
			{
				if (control is IFocusableElement focusable)
				{
					focusable.UpdateFocus();
					supportedFocusElementCount++;
				}

				// Find last visible children for focus.
				if (control.Visibility == Visibility.Visible)
				{
					// Only the control's own Visibility is checked, so a control inside a hidden
					// parent can still be chosen.
					active = control;
				}
			}

			if (supportedFocusElementCount == 0 && active != null)
			{
				active.MoveFocus(new TraversalRequest(FocusNavigationDirection.First));
			}
		}
	}
}
