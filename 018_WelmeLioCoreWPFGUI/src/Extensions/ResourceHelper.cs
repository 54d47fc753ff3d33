using System.Windows;

namespace WelmeLio.Core.WPFGUI.Extensions
{
	public static class ResourceHelper
	{
		/// <summary>
		/// The missing value is returned when the key is not found or the resource has a different
		/// type.
		/// </summary>
		public static T GetTypedResource<T>(this Application application, string name, T missing)
		{
			object result = application.TryFindResource(name);
			if (result is T typedResult)
			{
				return typedResult;
			}

			return missing;
		}
	}
}
