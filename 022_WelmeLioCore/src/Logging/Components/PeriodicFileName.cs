using System;
using System.Text;
using WelmeLio.Core.Logging;
using WelmeLio.Core.Logging.Components;
using System.IO;
using System.Reflection;

namespace WelmeLio.Core.Logging.Components
{
   /// <summary>
   /// Deals with periodically-changing file-names based
   /// on the current date and time, and a rotation-period,
   /// which can be Hour, Day, Month or Year.
   /// </summary>
   public class PeriodicFileName
   {
      /// <summary>
      /// The directory in which the log's files will be created.
      /// </summary>
      private readonly string _strDirectory;

      /// <summary>
      /// The stub of the log name to use for the file name(s).
      /// </summary>
      private readonly string _strStub;

      /// <summary>
      /// The logging periodicity to use.
      /// </summary>
      private RotationPeriod _rpRotation = RotationPeriod.Day;

      /// <summary>
      /// Instantiate using the supplied directory and stub.
      /// </summary>
      /// <param name="strDirectory">The directory in which to store the log file.</param>
      /// <param name="strStub">The stub to use to create the log file name.</param>
      public PeriodicFileName(string strDirectory, string strStub)
      {
         // Neither value is checked here, so a null stub or directory only fails later, when names
         // or paths are built.
         _strDirectory = strDirectory;
         _strStub = strStub;
      }

      /// <summary>
      /// Instantiate using the supplied directory and the name
      /// of the current application's entry assembly.
      /// </summary>
      /// <param name="strDirectory">The directory in which to store the log file.</param>
      public PeriodicFileName(string strDirectory)
      {
         //	use the name of the entry assembly as our starting point ...
         Assembly asmEntry;
         // GetEntryAssembly can return null when no managed entry assembly exists, for example
         // under some hosts, and Location is then read from null.
         asmEntry = Assembly.GetEntryAssembly();
         _strDirectory = strDirectory;
         // The stub is the entry file name without extension, so "App.exe" gives file names
         // starting "App-".
         _strStub = Path.GetFileNameWithoutExtension(asmEntry.Location);
      }

      /// <summary>
      /// Instantiate using the directory and the name of the
      /// current application's entry assembly.
      /// </summary>
      public PeriodicFileName()
      {
         //	use the name of the entry assembly as our starting point ...
         Assembly asmEntry;

         asmEntry = Assembly.GetEntryAssembly();
         // With no directory supplied, logs go beside the entry assembly's file.
         _strDirectory = Path.GetDirectoryName(asmEntry.Location);
         _strStub = Path.GetFileNameWithoutExtension(asmEntry.Location);
      }

      /// <summary>
      /// Create the directory name.
      /// </summary>
      /// <param name="bAddStubDir">
      /// If true, includes the stub in the directory name.
      /// </param>
      /// <returns>The directory name as a string.</returns>
      public string MakeDirectoryName(bool bAddStubDir)
      {
         // This produces the same directory that MakeFilePath builds, without the trailing
         // separator or the file name.
         StringBuilder strName = new StringBuilder();

         strName.Append(_strDirectory);

         if (bAddStubDir) {
            // With the stub directory on, a directory "C:\Logs" and stub "App" give
            // "C:\Logs\App.Logs".
            strName.Append(Path.DirectorySeparatorChar);
            strName.Append(_strStub);
            strName.Append(".Logs");
         }

         return strName.ToString();
      }

      /// <summary>
      /// Create the actual file name.
      /// </summary>
      /// <returns>The actual file name as a string.</returns>
      public string MakeFileName()
      {
         //	figure out the date and time ...
         DateTime dtNow = DateTime.Now;

         //	and choose the file name format
         //	depending on the rotation-period ...
         switch (_rpRotation) {
            // Fixed-width fields make names sort in time order, for example stub "App" at 9
            // o'clock on day 5 of month 3 gives "App-YYYY-03-05-09.log".
            case RotationPeriod.Hour:
               return
                   String.Format("{0}-{1:0000}-{2:00}-{3:00}-{4:00}.log",
                      _strStub,
                      dtNow.Year,
                      dtNow.Month,
                      dtNow.Day,
                      dtNow.Hour);
            case RotationPeriod.Day:
               return
                   String.Format("{0}-{1:0000}-{2:00}-{3:00}.log",
                      _strStub,
                      dtNow.Year,
                      dtNow.Month,
                      dtNow.Day);
            case RotationPeriod.Month:
               return String.Format("{0}-{1:0000}-{2:00}.log",
                  _strStub,
                  dtNow.Year,
                  dtNow.Month);
         }

         // Year and any value outside Hour, Day or Month fall through to the year-only name.
         return String.Format("{0}-{1:0000}.log",
                      _strStub,
                      dtNow.Year);
      }

      /// <summary>
      /// Create a complete log-file path.
      /// </summary>
      /// <param name="bAddStubDir">
      /// If true, includes the stub in the directory name.
      /// </param>
      /// <returns>Returns a file-path for the new log-file.</returns>
      public string MakeFilePath(bool bAddStubDir)
      {
         // This must stay in step with MakeDirectoryName and MakeFileName, or files end up
         // somewhere other than where the directory and name helpers point.
         StringBuilder strPath = new StringBuilder();

         //	figure out the date and time ...
         DateTime dtNow = DateTime.Now;

         //	build the directory name ...
         strPath.Append(_strDirectory);

         if (bAddStubDir) {
            strPath.Append(Path.DirectorySeparatorChar);
            strPath.Append(_strStub);
            strPath.Append(".Logs");
         }

         //	append the directory separator ...
         strPath.Append(Path.DirectorySeparatorChar);

         //	and choose the file name format
         //	depending on the rotation-period ...
         switch (_rpRotation) {
            case RotationPeriod.Hour:
               strPath.AppendFormat("{0}-{1:0000}-{2:00}-{3:00}-{4:00}.log",
                      _strStub,
                      dtNow.Year,
                      dtNow.Month,
                      dtNow.Day,
                      dtNow.Hour);
               break;
            case RotationPeriod.Day:
               strPath.AppendFormat("{0}-{1:0000}-{2:00}-{3:00}.log",
                      _strStub,
                      dtNow.Year,
                      dtNow.Month,
                      dtNow.Day);
               break;
            case RotationPeriod.Month:
               strPath.AppendFormat("{0}-{1:0000}-{2:00}.log",
                  _strStub,
                  dtNow.Year,
                  dtNow.Month);
               break;
            default:
               strPath.AppendFormat("{0}-{1:0000}.log",
                      _strStub,
                      dtNow.Year);
               break;
         }

         return strPath.ToString();
      }

      /// <summary>
      /// Rotation choice enumeration for log file-name
      /// periodicity.
      /// </summary>
      public enum RotationPeriod : int
      {
         /// <summary>
         /// The explicit values keep the numbers stable if they are stored or compared as integers.
         /// </summary>
         Hour = 0,
         Day = 1,
         Month = 2,
         Year = 3
      }

      /// <summary>
      /// Return the time-stamp of the current rotation-period.
      /// </summary>
      /// <returns>The time-stamp in ticks.</returns>
      public long GetStamp()
      {
         // The time is cut back to the start of the current period: with Hour, 14:37 becomes 14:00
         // on the same day.
         DateTime dt = DateTime.Now;
         int year = 0;
         int month = 1;
         int day = 1;
         int hour = 0;

         year = dt.Year;

         switch (_rpRotation) {
            case RotationPeriod.Hour:
               month = dt.Month;
               day = dt.Day;
               hour = dt.Hour;
               break;
            case RotationPeriod.Day:
               month = dt.Month;
               day = dt.Day;
               break;
            case RotationPeriod.Month:
               month = dt.Month;
               break;
         }

         // Fields the period does not use keep their initial values.
         dt = new DateTime(year, month, day, hour, 0, 0);

         return dt.Ticks;
      }
      /// <summary>
      /// Return the length-of-time of the current rotation-period
      /// as a TimeSpan.
      /// </summary>
      /// <param name="intCount">How many periods to return.</param>
      /// <returns>The TimeSpan.</returns>
      public TimeSpan GetWindow(int intCount)
      {
         // Month and Year are approximations, not calendar lengths.
         TimeSpan ts = new TimeSpan();

         switch (_rpRotation) {
            case RotationPeriod.Hour:
               ts = TimeSpan.FromHours(intCount);
               break;
            case RotationPeriod.Day:
               ts = TimeSpan.FromDays(intCount);
               break;
            case RotationPeriod.Month:
               // 30.4375 days is 365.25 / 12, an average month, so a count of 2 gives 60.875 days.
               ts = TimeSpan.FromDays(intCount * 30.4375);
               break;
            default:
               // 365.25 days averages in leap years, so a count of 4 gives 1461 days.
               ts = TimeSpan.FromDays(intCount * 365.25);
               break;
         }

         return ts;
      }

      /// <summary>
      /// Given an actual file-name, works out which file-name
      /// template it conforms to.
      /// </summary>
      /// <param name="strFileName">
      /// The file-name to examine.  This can be just the name
      /// and extension without any directory path components.
      /// </param>
      /// <returns>
      /// A DateTime being the timestamp of the file-name.
      /// </returns>
      public DateTime ParseFileNameDate(string strFileName)
      {
         // The pattern is not anchored, so a stub match anywhere in the name counts, and
         // IgnoreCase also accepts ".LOG" and a stub in a different case.
         System.Text.RegularExpressions.Regex rgxTest =
         new System.Text.RegularExpressions.Regex(
            System.Text.RegularExpressions.Regex.Escape(_strStub) +
            "-(?<year>\\d{2,4})" +
            "(-(?<month>\\d{1,2}))?" +
            "(-(?<day>\\d{1,2}))?" +
            "(-(?<hour>\\d{1,2}))?" +
            System.Text.RegularExpressions.Regex.Escape(".log"),
            System.Text.RegularExpressions.RegexOptions.IgnoreCase |
            System.Text.RegularExpressions.RegexOptions.Compiled);

         int year = 0;
         int month = 0;
         int day = 0;
         int hour = 0;

         System.Text.RegularExpressions.Match mtch = null;
         // Only the first match in the name is used.
         mtch = rgxTest.Match(strFileName);

         if (mtch.Success) {
            //	this is our file ...
            year = GetGroupValue(mtch, "year");
            // An absent hour reads as 0 through GetGroupValue; an absent month or day is taken as 1.
            month = mtch.Groups["month"].Success ? GetGroupValue(mtch, "month") : 1;
            day = mtch.Groups["day"].Success ? GetGroupValue(mtch, "day") : 1;
            hour = GetGroupValue(mtch, "hour");

            try {
               // Any combination DateTime rejects, such as month 13 or hour 25, throws here and is
               // swallowed, so the caller gets MinValue.
               return new DateTime(year, month, day, hour, 0, 0);
            } catch { }
         }

         // MinValue means the name is not one of this stub's log files, or its date could not be
         // built.
         return System.DateTime.MinValue;
      }

      /// <summary>
      /// Returns 0 for a group that did not match or whose digits fail to parse, so a missing part
      /// never throws.
      /// </summary>
      private int GetGroupValue(System.Text.RegularExpressions.Match mtcName, string strName)
      {
         System.Text.RegularExpressions.Group gp = mtcName.Groups[strName];

         // An unmatched optional group has length 0.
         if (gp.Length > 0) {
            try {
               return Int32.Parse(gp.Value);
            } catch { }
         }

         return 0;
      }
   }
}
