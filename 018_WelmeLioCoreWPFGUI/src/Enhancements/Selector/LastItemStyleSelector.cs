using System.Windows;
using System.Windows.Controls;

namespace WelmeLio.Core.WPFGUI.Enhancements.Selector
{
	/// <summary>
	/// Selects a special style for the last item of an ItemsControl collection
	/// </summary>
	class LastItemStyleSelector : StyleSelector
	{
		public override Style SelectStyle(object item, DependencyObject container)
		{
			// The container must belong to an ItemsControl. Otherwise itemsControl is null and the
			// next line throws.
			ItemsControl itemsControl =
				ItemsControl.ItemsControlFromItemContainer(container);

			int itemIndex =
				itemsControl.ItemContainerGenerator.IndexFromContainer(container);

			// The style is chosen only when the container is created. Adding items later does not
			// restyle the former last item.
			if (itemIndex == itemsControl.Items.Count - 1)
				// Last item: return the 'LastItemStyle' resource
				return (Style)itemsControl.FindResource("LastItemStyle");
			else
				// Any other item: use the default style
				return base.SelectStyle(item, container);
		}
	}
}
