/*
 * Builds slash-separated option paths for update settings from root and section constants, all
 * resolved at compile time.
 */
namespace WelmeLio.ApplicationCore.WPF.Constant
{

	internal class OptionPathRoots
	{
		public const string ApplicationBase	= "Application";
	}

	internal class OptionSections
	{
		public const string Updates			= "Updates";
		public const string Seperator		= "/";
	}

	public class OptionPathUpdates
	{
		/// <summary>
		/// Root is "Application/Updates"; Enabled becomes "Application/Updates/Enabled", and each
		/// other key appends its own name the same way.
		/// </summary>
		public const string Root			= OptionPathRoots.ApplicationBase + OptionSections.Seperator + OptionSections.Updates;
		public const string Enabled			= Root + OptionSections.Seperator + "Enabled";
		public const string CheckPeriod		= Root + OptionSections.Seperator + "CheckPeriod";
		public const string Download		= Root + OptionSections.Seperator + "Download";
		public const string UseFuture		= Root + OptionSections.Seperator + "UseFuture";
		public const string Test			= Root + OptionSections.Seperator + "Test";
	}
}
