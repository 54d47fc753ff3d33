/*
 * Hit-testing helpers for mouse and drag positions: checking a point against an element's render
 * size, finding the item container under a point, and telling whether a point lies in the upper
 * half of an element.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;

namespace WelmeLio.Core.WPFGUI.Extensions;

internal static class UIHelper
{
	public static bool IsMousePhysicallyOver(Popup? popup)
	{
		if (popup == null || popup.Child == null)
		{
			return false;
		}

		return IsMousePhysicallyOver(popup.Child);
	}

	public static bool IsMousePhysicallyOver(UIElement? element)
	{
		if (element == null)
		{
			return false;
		}

		var relativePosition = Mouse.GetPosition(element);
		// Edges count as inside: for a 100 by 20 element, (100, 20) is over it and (100.5, 5) is
		// not.
		if (relativePosition.X < 0 || relativePosition.Y < 0)
		{
			return false;
		}

		if (relativePosition.X > element.RenderSize.Width)
		{
			return false;
		}

		return relativePosition.Y <= element.RenderSize.Height;
	}

	internal static UIElement GetUIElement(ItemsControl container, Point position)
	{
		UIElement promisedElement = container.InputHitTest(position) as UIElement;
		if (promisedElement != null)
		{
			UIElement element = promisedElement;
			while (element != null)
			{
				// Walks up from the hit element until it reaches a container generated for an item
				// of this control. The result is null if the point hits nothing or lies outside
				// every item.
				if (container.ItemContainerGenerator.ItemFromContainer(element) != DependencyProperty.UnsetValue)
				{
					return element;
				}

				element = VisualTreeHelper.GetParent(element) as UIElement;
			}
		}

		return null;
	}

	internal static bool IsPositionAboveElement(UIElement i, Point relativePosition)
	{
		// For an element 40 high, Y 19.9 is above and Y 20 is not; the element must be a
		// FrameworkElement, or the cast throws.
		if (relativePosition.Y < ((FrameworkElement)i).ActualHeight / 2)
		{
			return true;
		}

		return false;
	}
}
