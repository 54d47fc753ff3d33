/*
 * Looks up its Name in the application's resources and supplies the result when it is a
 * DrawingImage, and null otherwise. As in EmFontSize, a shared template or style target defers the
 * lookup by returning the extension itself.
 */
using System;
using System.Windows;
using System.Windows.Markup;
using System.Windows.Media;

namespace WelmeLio.Core.WPFGUI.Enhancements.MarkupExtensions
{
	[MarkupExtensionReturnType(typeof(string))]
	public class IconDrawingImage : MarkupExtension
	{
		public IconDrawingImage()
		{
		}

		public IconDrawingImage(string name)
			=> this.Name = name;

		[ConstructorArgument("size")]
		public string Name { get; set; }

		public override object ProvideValue(IServiceProvider serviceProvider)
		{
			if (serviceProvider == null)
			{
				return null;
			}

			var targetInfo = (IProvideValueTarget)serviceProvider.GetService(typeof(IProvideValueTarget));
			if (targetInfo.TargetObject.GetType().FullName == "System.Windows.SharedDp")
			{
				return this;
			}

			// The lookup runs once, at evaluation, so a resource replaced later does not reach the
			// target.
			return FetchIcon(this.Name);
		}

		/// <summary>
		/// Returns null for an empty name, a missing key or a resource that is not a DrawingImage.
		/// </summary>
		public static object FetchIcon(string resourceName)
			=> string.IsNullOrEmpty(resourceName) ? null : Application.Current.TryFindResource(resourceName) as DrawingImage;
	}
}
