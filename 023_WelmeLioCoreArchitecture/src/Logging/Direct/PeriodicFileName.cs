using System;
using System.IO;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;


namespace WelmeLio.Core.Architecture.Logging.Direct
{
	/// <summary>
	///   Assembles an output file name based on periodic intervals (e.g. a file per day).
	///   The RotationPeriod will default to a FilePerDay.
	/// </summary>
	public class PeriodicFileName
	{
		/// <summary>
		///   File stub name...
		/// </summary>
		private readonly string _strDirectory;
		private readonly string _strStub;

		/// <summary>
		///   This is the interval between which we rotate to new output files...
		/// </summary>
		public enum RotationPeriod
		{
			/// <summary>
			/// Rotate hourly.
			/// </summary>
			Hour = 0,
			/// <summary>
			/// Rotate daily.
			/// </summary>
			Day,
			/// <summary>
			/// Rotate monthly.
			/// </summary>
			Month,
			/// <summary>
			/// Rotate yearly.
			/// </summary>
			Year
		}

		/// <summary>
		///   Rotation period defines what kind of decoration is added to the output file name.
		/// </summary>
		private readonly RotationPeriod _rpRotation = RotationPeriod.Day;

		/// <summary>
		///   Create an instance of the PeriodicFileName class.
		/// </summary>
		/// <param name="strDirectory">Output file directory.</param>
		/// <param name="strStub">Output file stub.</param>
		public PeriodicFileName(string strDirectory, string strStub)
		{
			_strDirectory = strDirectory;
			_strStub = strStub;
		}

		/// <summary>
		///   Create an instance of the PeriodicFileName class.
		/// </summary>
		public PeriodicFileName(string strDirectory)
		{
			// Uses the entry executable's name as the stub; GetEntryAssembly can be null when
			// hosted from unmanaged code.
			string strExePath = Assembly.GetEntryAssembly().Location;

			_strDirectory = strDirectory;
			_strStub = Path.GetFileNameWithoutExtension(strExePath);
		}

		/// <summary>
		///   Create an instance of the PeriodicFileName class.
		/// </summary>
		public PeriodicFileName()
		{
			string strExePath = Assembly.GetEntryAssembly().Location;

			_strDirectory = Path.GetDirectoryName(strExePath);
			_strStub = Path.GetFileNameWithoutExtension(strExePath);
		}

		/// <summary>
		///   Make the base output directory.
		/// </summary>
		/// <param name="bAddStubDir">
		///   If true, append a "stub"-dir to the path (e.g. "c:\path\app.exe" --> "c:\path\app.Logs").
		/// </param>
		/// <returns>Returns a string with the new directory name.</returns>
		public string MakeDirectoryName(bool bAddStubDir)
		{
			StringBuilder sbPath = new StringBuilder();

			sbPath.Append(_strDirectory);
			if (bAddStubDir) {
				sbPath.Append(Path.DirectorySeparatorChar);
				sbPath.Append(_strStub);
				sbPath.Append(".Logs");
			}

			return sbPath.ToString();
		}

		/// <summary>
		///   Make the output file name based on the current rotation period.
		/// </summary>
		/// <returns>Returns a string with the new file name.</returns>
		public string MakeFileName()
		{
			// The time is read once so all fields in the name come from the same instant.
			DateTime dtNow = DateTime.Now;

			switch (_rpRotation) {
				case RotationPeriod.Hour: {
					// Hourly example: stub "app" at 14:05 on 14 Jan 2008 gives
					// "app-2008-01-14-14.log".
					return String.Format("{0}-{1:0000}-{2:00}-{3:00}-{4:00}.log", _strStub, dtNow.Year, dtNow.Month, dtNow.Day, dtNow.Hour);
				}
				case RotationPeriod.Day: {
					return String.Format("{0}-{1:0000}-{2:00}-{3:00}.log", _strStub, dtNow.Year, dtNow.Month, dtNow.Day);
				}
				case RotationPeriod.Month: {
					return String.Format("{0}-{1:0000}-{2:00}.log", _strStub, dtNow.Year, dtNow.Month);
				}
				default: // Year
					return String.Format("{0}-{1:0000}.log", _strStub, dtNow.Year);
			}
		}


		/// <summary>
		///   Make the output file path based on the current rotation period.
		/// </summary>
		/// <param name="bAddStubDir">
		///   If true, append a "stub"-dir to the path (e.g. "c:\path\app.exe" --> "c:\path\app.Logs\app-2008-01-14.log").
		/// </param>
		/// <returns>Returns a string with the new file name.</returns>
		public string MakeFilePath(bool bAddStubDir)
		{
			StringBuilder sbPath = new StringBuilder();
			DateTime dtNow = DateTime.Now;

			sbPath.Append(_strDirectory);
			if (bAddStubDir) {
				sbPath.Append(Path.DirectorySeparatorChar);
				sbPath.Append(_strStub);
				sbPath.Append(".Logs");
			}
			// Unlike MakeDirectoryName, this adds a trailing separator before the file name.
			sbPath.Append(Path.DirectorySeparatorChar);

			switch (_rpRotation) {
				case RotationPeriod.Hour: {
					sbPath.AppendFormat("{0}-{1:0000}-{2:00}-{3:00}-{4:00}.log", _strStub, dtNow.Year, dtNow.Month, dtNow.Day, dtNow.Hour);
					break;
				}
				case RotationPeriod.Day: {
					sbPath.AppendFormat("{0}-{1:0000}-{2:00}-{3:00}.log", _strStub, dtNow.Year, dtNow.Month, dtNow.Day);
					break;
				}
				case RotationPeriod.Month: {
					sbPath.AppendFormat("{0}-{1:0000}-{2:00}.log", _strStub, dtNow.Year, dtNow.Month);
					break;
				}
				default: // Year
					sbPath.AppendFormat("{0}-{1:0000}.log", _strStub, dtNow.Year);
					break;
			}

			return sbPath.ToString();
		}


		/// <summary>
		///   This returns a stamp for the current rotation period: the ticks of the
		///   current time truncated to the rotation period.  The stamp changes whenever
		///   the output file name changes.
		/// </summary>
		/// <returns>Returns the stamp in ticks.</returns>
		public long GetStamp()
		{
			DateTime dtNow = DateTime.Now;
			int intYear = 0;
			int intMonth = 1;
			int intDay = 1;
			int intHour = 0;

			intYear = dtNow.Year;
			switch (_rpRotation) {
				case RotationPeriod.Hour: {
					intMonth = dtNow.Month;
					intDay = dtNow.Day;
					intHour = dtNow.Hour;
					break;
				}
				case RotationPeriod.Day: {
					intMonth = dtNow.Month;
					intDay = dtNow.Day;
					break;
				}
				case RotationPeriod.Month: {
					intMonth = dtNow.Month;
					break;
				}
				default: // Year
					break;
			}

			// Fields not used by the period keep their initial values; monthly example: March
			// 2008 gives new DateTime(2008, 3, 1, 0, 0, 0).
			DateTime dtStamp = new DateTime(intYear, intMonth, intDay, intHour, 0, 0);
			return dtStamp.Ticks;
		}


		/// <summary>
		///   This converts the rotation period to a time span
		///   multiplied by the count.  This is used for figuring out which files to remove.
		/// </summary>
		/// <param name="intCount">Multiplier (e.g number of rotation periods to keep).</param>
		/// <returns>Returns a timespan the represents a safe interval.</returns>
		public TimeSpan GetWindow(int intCount)
		{
			TimeSpan tsMetric = default(TimeSpan);

			switch (_rpRotation) {
				case RotationPeriod.Hour: {
					tsMetric = TimeSpan.FromHours(intCount);
					break;
				}
				case RotationPeriod.Day: {
					tsMetric = TimeSpan.FromDays(intCount);
					break;
				}
				case RotationPeriod.Month: {
					// 30.4375 days is 365.25 divided by 12, an average month.
					tsMetric = TimeSpan.FromDays(intCount*30.4375);
					break;
				}
				default: // Year
					tsMetric = TimeSpan.FromDays(intCount*365.25);
					break;
			}

			return tsMetric;
		}


		/// <summary>
		///   Scan an output file name for anything that resembles a date-stamp.
		/// </summary>
		/// <param name="strFileName">
		///   Output file path/name to scan.
		///   Doesn't need to be an existing file.  We just look for date-stamps in the name.
		/// </param>
		/// <returns>
		///   Returns the date-stamp as a DateTimeStruct, or DateTime.MinValue if no
		///   date-stamp was found.
		/// </returns>
		public DateTime ParseFileNameDate(string strFileName)
		{

			// The pattern accepts a 2 to 4 digit year and optional month, day and hour parts, so
			// files from any rotation period are recognised. The regex is built again on every
			// call.
			Regex reTst = new Regex(
				Regex.Escape(_strStub) + @"-(?<year>\d{2,4})(-(?<month>\d{1,2}))?(-(?<day>\d{1,2}))?(-(?<hour>\d{1,2}))?" + Regex.Escape(".log"),
				RegexOptions.Compiled | RegexOptions.IgnoreCase);
			int intYear = 0;
			int intMonth = 0;
			int intDay = 0;
			int intHour = 0;
			Match mtcMain = null;

			mtcMain = reTst.Match(strFileName);
			if (mtcMain.Success) {
				intYear = GetGroupValue(mtcMain, "year");
				// An absent month or day is taken as 1; an absent hour reads as 0.
				intMonth = mtcMain.Groups["month"].Success ? GetGroupValue(mtcMain, "month") : 1;
				intDay = mtcMain.Groups["day"].Success ? GetGroupValue(mtcMain, "day") : 1;
				intHour = GetGroupValue(mtcMain, "hour");
				try {
					return new DateTime(intYear, intMonth, intDay, intHour, 0, 0);
				}
				catch {
					// In case our date was bogus.
				}
			}

			return DateTime.MinValue;
		}


		/// <summary>
		///   Safely return an int value form a Regex group name.
		/// </summary>
		/// <param name="mtcName">Results of a regex match.</param>
		/// <param name="strName">Name of a regex group to examine.</param>
		/// <returns>Returns an integer value, or zero if there was nothing to return.</returns>
		private int GetGroupValue(Match mtcName, string strName)
		{
			Group grpValue = mtcName.Groups[strName];
			// An optional group that did not take part in the match has Length 0, which is read as
			// 0.
			if (grpValue.Length > 0) {
				try {
					return Int32.Parse(grpValue.Value);
				}
				catch {
					// In case the value could not be parsed.
				}
			}
			return 0;
		}
	}
}
