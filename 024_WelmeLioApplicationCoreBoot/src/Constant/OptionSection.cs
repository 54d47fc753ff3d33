/*
 * Builds option paths by joining a root name and a key with the separator. For example, LogDebug
 * evaluates to "Application/LogDebug". The Seperator spelling is the real identifier name that
 * callers must use.
 */
namespace WelmeLio.ApplicationCore.Boot.Constant
{
    internal class OptionPathRoots
    {
        public const string ApplicationBase = "Application";
    }

    internal class OptionSections
    {
        public const string Seperator = "/";
    }

    public class OptionPathApplication
    {
        public const string LogDebug = OptionPathRoots.ApplicationBase + OptionSections.Seperator + "LogDebug";
        public const string DisplayStartTime = OptionPathRoots.ApplicationBase + OptionSections.Seperator + "DisplayStartTime";
        public const string Crashed = OptionPathRoots.ApplicationBase + OptionSections.Seperator + "Crashed";
    }
}
