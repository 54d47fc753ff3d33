/*
 * Yields a font size relative to the owning window's font size; for example, Size 1.5 in a window
 * with FontSize 14 gives 21.
 */
using System;
using System.Windows;
using System.Windows.Markup;
using WelmeLio.Core.WPFGUI.Extensions;

namespace WelmeLio.Core.WPFGUI.Enhancements.MarkupExtensions
{
	[MarkupExtensionReturnType(typeof(double))]
	public class EmFontSize : MarkupExtension
	{
		public EmFontSize()
		{
		}

		public EmFontSize(double size)
			=> this.Size = size;

		[ConstructorArgument("size")]
		public double Size { get; set; }

		public override object ProvideValue(IServiceProvider serviceProvider)
		{
			if (serviceProvider == null)
			{
				return null;
			}

			var targetInfo = (IProvideValueTarget)serviceProvider.GetService(typeof(IProvideValueTarget));
			// Inside a template or style the target is a shared placeholder, so returning the
			// extension itself defers evaluation until it is applied to a real element.
			if (targetInfo.TargetObject.GetType().FullName == "System.Windows.SharedDp")
			{
				return this;
			}

			var ownerWindow = (targetInfo.TargetObject as DependencyObject).FindFrameworkParent<Window>();
			if (ownerWindow != null)
			{
				return ownerWindow.FontSize * this.Size;
			}

			// Without an owning Window the base size is 12, so Size 1.5 gives 18.
			return 12.0 * this.Size;
		}
	}
}
