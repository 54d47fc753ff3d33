/*
 * Builds rotating log file names and paths from a directory, a stub and a rotation period, and
 * reads the period's date back out of such names. MakeFileName, MakeFilePath, GetStamp and
 * GetWindow all switch on the same _rpRotation value. A file named for the current hour, day,
 * month or year therefore lines up with that period's start tick and length. Constructors take the
 * directory and stub from the caller, or fall back to the entry assembly's file name and folder.
 * ParseFileNameDate reverses the naming pattern and gives DateTime.MinValue when a name does not
 * fit it.
 */
#region [ Using Directives ]

using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;

#endregion

namespace WelmeLio.Core.Architecture.Logging.Components
{
  public class PeriodicFileName
  {
    #region [ Enumeration : RotationPeriod ]

    /// <summary>
    /// Listed from finest to coarsest; any value outside these four ends up in the Year branch, or
    /// gives the same result as Year, in every switch below.
    /// </summary>
    public enum RotationPeriod : int
    {
      Hour = 0,
      Day = 1,
      Month = 2,
      Year = 3
    }

    #endregion

    public PeriodicFileName(string strDirectory, string strStub)
    {
      _strDirectory = strDirectory;
      _strStub = strStub;
    } // end constructor PeriodicFileName

    /// <summary>
    /// The stub is the entry assembly's file name without its extension, so a program file Tool.exe
    /// gives the stub Tool.
    /// </summary>
    public PeriodicFileName(string strDirectory)
    {
      Assembly assProgram = Assembly.GetEntryAssembly();
      _strDirectory = strDirectory;
      _strStub = Path.GetFileNameWithoutExtension(assProgram.Location);
    } // end constructor PeriodicFileName

    /// <summary>
    /// Also uses the entry assembly's own folder as the log directory.
    /// </summary>
    public PeriodicFileName()
    {
      Assembly assProgram = Assembly.GetEntryAssembly();
      _strDirectory = Path.GetDirectoryName(assProgram.Location);
      _strStub = Path.GetFileNameWithoutExtension(assProgram.Location);
    } // end constructor PeriodicFileName


    #region [ Public Methods ]

    /// <summary>
    /// Returns the directory unchanged, or with bAddStubDir adds a subfolder named after the stub
    /// plus .Logs, so directory D and stub app give D/app.Logs, using the platform separator.
    /// </summary>
    public String MakeDirectoryName(Boolean bAddStubDir)
    {
      StringBuilder objDirectory = new StringBuilder();

      objDirectory.Append(_strDirectory);

      if ( bAddStubDir == true )
      {
        objDirectory.Append(Path.DirectorySeparatorChar);
        objDirectory.Append(_strStub);
        objDirectory.Append(".Logs");
      }

      return objDirectory.ToString();
    } // end public function MakeDirectoryName


    /// <summary>
    /// Reads the clock once so every part of the name comes from the same instant. Numbers are zero
    /// padded, so with stub app the Day pattern gives app-YYYY-MM-DD.log and month 3 is written as
    /// 03.
    /// </summary>
    public String MakeFileName()
    {
      DateTime dtRotation = DateTime.Now;

      switch ( _rpRotation )
      {
        case RotationPeriod.Hour:
          return String.Format("{0}-{1:0000}-{2:00}-{3:00}-{4:00}.log",
            _strStub,
            dtRotation.Year,
            dtRotation.Month,
            dtRotation.Day,
            dtRotation.Hour);

        case RotationPeriod.Day:
          return String.Format("{0}-{1:0000}-{2:00}-{3:00}.log",
            _strStub,
            dtRotation.Year,
            dtRotation.Month,
            dtRotation.Day);

        case RotationPeriod.Month:
          return String.Format("{0}-{1:0000}-{2:00}.log",
            _strStub,
            dtRotation.Year,
            dtRotation.Month);

        case RotationPeriod.Year:
        default:
          return String.Format("{0}-{1:0000}.log",
            _strStub,
            dtRotation.Year);
      }
    } // end public function MakeFileName


    /// <summary>
    /// Joins the same directory as MakeDirectoryName and the same name pattern as MakeFileName with
    /// a separator; it takes its own clock reading.
    /// </summary>
    public String MakeFilePath(Boolean bAddStubDir)
    {
      StringBuilder objFilePath = new StringBuilder();
      DateTime dtRotation = DateTime.Now;

      objFilePath.Append(_strDirectory);

      if ( bAddStubDir == true )
      {
        objFilePath.Append(Path.DirectorySeparatorChar);
        objFilePath.Append(_strStub);
        objFilePath.Append(".Logs");
      }
      objFilePath.Append(Path.DirectorySeparatorChar);

      switch ( _rpRotation )
      {
        case RotationPeriod.Hour:
          objFilePath.AppendFormat("{0}-{1:0000}-{2:00}-{3:00}-{4:00}.log",
            _strStub,
            dtRotation.Year,
            dtRotation.Month,
            dtRotation.Day,
            dtRotation.Hour);
          break;
        case RotationPeriod.Day:
          objFilePath.AppendFormat("{0}-{1:0000}-{2:00}-{3:00}.log",
            _strStub,
            dtRotation.Year,
            dtRotation.Month,
            dtRotation.Day);
          break;
        case RotationPeriod.Month:
          objFilePath.AppendFormat("{0}-{1:0000}-{2:00}.log",
            _strStub,
            dtRotation.Year,
            dtRotation.Month);
          break;
        case RotationPeriod.Year:
        default:
          objFilePath.AppendFormat("{0}-{1:0000}.log",
            _strStub,
            dtRotation.Year);
          break;
      }

      return objFilePath.ToString();
    } // end public function MakeFilePath

    /// <summary>
    /// Returns the ticks at the start of the current period. Month and day the period does not
    /// use stay 1.
    /// </summary>
    public Int64 GetStamp()
    {
      Int32 intYear = 0;
      Int32 intMonth = 1;
      Int32 intDay = 1;
      Int32 intHour = 0;

      DateTime dtNow = DateTime.Now;

      intYear = dtNow.Year;

      // At 14:37 on the 15th of month 3, Hour gives 14:00 that day and Day gives 00:00 that day.
      // Month gives 00:00 on the 1st of month 3, and Year or any other value gives 00:00 on the
      // 1st of month 1.
      switch ( _rpRotation )
      {
        case RotationPeriod.Hour:
          intMonth = dtNow.Month;
          intDay = dtNow.Day;
          intHour = dtNow.Hour;
          break;

        case RotationPeriod.Day:
          intMonth = dtNow.Month;
          intDay = dtNow.Day;
          break;

        case RotationPeriod.Month:
          intMonth = dtNow.Month;
          break;
      }

      DateTime dtStamp = new DateTime(intYear, intMonth, intDay, intHour, 0, 0);
      return dtStamp.Ticks;
    } // end public function GetStamp


    /// <summary>
    /// Months and years use average lengths of 30.4375 and 365.25 days (30.4375 × 12 = 365.25), so
    /// a count of 2 months is 60.875 days and not a calendar-exact span.
    /// </summary>
    public TimeSpan GetWindow(Int32 intCount)
    {
      TimeSpan tpWindow = new TimeSpan();

      switch ( _rpRotation )
      {
        case RotationPeriod.Hour:
          tpWindow = TimeSpan.FromHours(intCount);
          break;
        case RotationPeriod.Day:
          tpWindow = TimeSpan.FromDays(intCount);
          break;
        case RotationPeriod.Month:
          tpWindow = TimeSpan.FromDays(intCount * 30.4375);
          break;
        case RotationPeriod.Year:
        default:
          tpWindow = TimeSpan.FromDays(intCount * 365.25);
          break;
      }

      return tpWindow;
    } // end public function GetWindow


    public DateTime ParseFileNameDate(String strFileName)
    {
      // The pattern is not anchored and ignores case, so it finds
      // stub-year[-month][-day][-hour].log anywhere in the input, such as inside a full path. The
      // stub is escaped so its dots match literally.
      Regex rxDate = new Regex(
        Regex.Escape(_strStub) + @"-(?<year>\d{2,4})(-(?<month>\d{1,2}))?(-(?<day>\d{1,2}))?(-(?<hour>\d{1,2}))?" + Regex.Escape(".log"),
        RegexOptions.IgnoreCase | RegexOptions.Compiled);

      Int32 intYear = 0;
      Int32 intMonth = 0;
      Int32 intDay = 0;
      Int32 intHour = 0;
      Match mtcName = null;

      mtcName = rxDate.Match(strFileName);
      if ( mtcName.Success == true )
      {
        intYear = GetGroupValue(mtcName, "year");
        // An absent month or day is taken as 1.
        intMonth = mtcName.Groups["month"].Success ? GetGroupValue(mtcName, "month") : 1;
        intDay = mtcName.Groups["day"].Success ? GetGroupValue(mtcName, "day") : 1;
        // A missing hour group yields 0 from GetGroupValue, so app-2010-03.log parses to year
        // 2010, month 3, day 1, hour 0. A two-digit year is used as written, so 24 means year 24.
        intHour = GetGroupValue(mtcName, "hour");

        // Values the regex accepts but DateTime rejects, such as month 13, hour 25 or year 00, are
        // caught here and fall through to DateTime.MinValue.
        try
        {
          return new DateTime(intYear, intMonth, intDay, intHour, 0, 0);
        }
        catch ( Exception ) { }
      }
      return DateTime.MinValue;
    } // end public function ParseFileNameDate

    #endregion

    #region [ Private Methods ]

    /// <summary>
    /// Returns 0 for an absent or empty group and when the digits fail to parse.
    /// </summary>
    private Int32 GetGroupValue(Match mtcName, String strName)
    {
      Group grxYear = mtcName.Groups[strName];
      if ( grxYear.Length > 0 )
      {
        try
        {
          return Int32.Parse(grxYear.Value);
        }
        catch ( Exception ) { }
      }
      return 0;
    } // end private function GetGroupValue

    #endregion

    #region [ Private Data Members ]

    private readonly String _strDirectory;
    private readonly String _strStub;

    /// <summary>
    /// Starts as Day; this value picks the branch in every naming, stamp and window method.
    /// </summary>
    private RotationPeriod _rpRotation = RotationPeriod.Day;

    #endregion

  } // end public class PeriodicFileName
}
