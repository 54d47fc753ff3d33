/*
 * Converts between paths relative to a location and full paths.
 */
using System.IO;
using DataApp.Shared.Engine.DataLocation.Location.Interface;

namespace DataApp.Shared.Engine.DataLocation.Actions
{
    internal static class LocationPaths
    {
        public static string Combine(ILocation location, string relativePath)
        {
            return string.IsNullOrEmpty(relativePath) ? location.RootPath : Path.Combine(location.RootPath, relativePath);
        }

        public static string MakeRelative(ILocation location, string fullPath)
        {
            string root = location.RootPath.TrimEnd('\\', '/');
            // For root C:\Data\ and path C:\Data\In\A, the root trims to C:\Data and the result is
            // In\A; a path no longer than the trimmed root gives an empty string.
            return fullPath.Length > root.Length ? fullPath.Substring(root.Length).TrimStart('\\', '/') : string.Empty;
        }
    }
}
