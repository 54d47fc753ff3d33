using System.Windows;

namespace WelmeLio.Core.WPFGUI.Extensions
{
	public static class ResourceHelper
	{
		/// <summary>
		/// FindResource throws when the key is not found. The missing value is returned only when
		/// the resource exists but has a different type.
		/// </summary>
		public static T GetTypedResource<T>(this Application application, string name, T missing)
		{
			object result = application.FindResource(name);
			if (result is T typedResult)
			{
				return typedResult;
			}

			return missing;
		}
	}
}
