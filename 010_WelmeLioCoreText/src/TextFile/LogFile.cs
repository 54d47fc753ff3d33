/*
 * Writes log lines to a file whose name comes from a date-time format string, rolling over to a
 * new file when the formatted name changes. FileFormat holds the directory, name format and
 * overwrite flag, works out whether the name contains any date fields, and can be serialized,
 * cloned and compared. LogFile keeps its own clone of a FileFormat and opens the file lazily in
 * _CheckFile, which runs on every write and every FilePath read and closes the old file when a
 * rollover is due. Writes go through an auto-flushing StreamWriter, and the file stays open to
 * other readers.
 */
using System;
using System.IO;
using System.Collections.Specialized;
using System.Runtime.Serialization;

using WelmeLio.Core.Text.Serialisation;

namespace WelmeLio.Core.Text.TextFile
{
  public class LogFile : LogWriter
  {
    [Serializable]
    public class FileFormat : ISerializable, ICloneable, IComparable
    {
      #region Member Variables
      /// <summary>
      /// The backslashes escape g, which would otherwise be the era specifier, so names read Log_
      /// followed by the year, month and day, with a .log extension.
      /// </summary>
      private static string strDefNameFormat = @"Lo\g_yyyy_MM_dd.lo\g";
      private bool          bSingleFile;
      private string        strLocation      = string.Empty;
      private string        strNameFormat    = string.Empty;
      private bool          bOverwrite       = true;
      #endregion

      #region Constructors
      public FileFormat()
      {
      }
      public FileFormat(string strLocation, string strNameFormat)
      {
        SetLocation(strLocation, true);
        this.NameFormat = strNameFormat;
      }
      /// <summary>
      /// Restores the four stored values; the NameFormat setter is not run, so SingleFile keeps its
      /// saved value.
      /// </summary>
      public FileFormat(SerializationInfo info, StreamingContext context)
      {
        strLocation   = info.GetString("Location");
        strNameFormat = info.GetString("NameFormat");
        bOverwrite    = info.GetBoolean("Overwrite");
        bSingleFile   = info.GetBoolean("SingleFile");
      }
      #endregion
        #region Properties
      public string Location
      {
        get
        {
          return strLocation;
        }
        set
        {
          // Never creates directories and ignores the result, so a missing directory leaves the
          // previous location in place.
          SetLocation(value, false);
        }
      }
      public string NameFormat
      {
        get
        {
          return strNameFormat;
        }
        set
        {
          string strName;
          try
          {
            // The new format is kept unless formatting the current time with it throws, in which
            // case the default format replaces it.
            strNameFormat = value;

            DateTime dtNow = DateTime.Now;

            strName = dtNow.ToString(strNameFormat);
          }
          catch(Exception)
          {
            strNameFormat = strDefNameFormat;

            strName = DateTime.Now.ToString(strNameFormat);
          }

          // If the formatted name equals the input with escapes removed, the format has no date
          // fields and the name never changes: app.lo\g formats to app.log. After a fallback, the
          // default's output is compared instead.
          if(strName == value.Replace(@"\", ""))
          {
            bSingleFile = true;
          }
          else
          {
            bSingleFile = false;
          }
        }
      }
      public bool Overwrite
      {
        get
        {
          // A single file is never overwritten, whatever the stored flag says.
          return (bOverwrite && !bSingleFile);
        }
        set
        {
          bOverwrite = value;
        }
      }
      public string CurrentName
      {
        get
        {
          return GetLogName(DateTime.Now);
        }
      }
      public string CurrentFullPath
      {
        get
        {
          return GetLogFullPath(DateTime.Now);
        }
      }
      public bool SingleFile
      {
        get
        {
          return bSingleFile;
        }
      }

      #endregion
      #region Methods
      /// <summary>
      /// Rolls over when the name for the current time differs from the name last opened;
      /// single-file formats never roll over.
      /// </summary>
      public bool NeedRollover(string strOldFileName)
      {
        if(bSingleFile)
        {
          return false;
        }

        if(CurrentName != strOldFileName)
        {
          return true;
        }

        return false;
      }
      public bool IsSamePeriod(DateTime dtTest)
      {
        return (CurrentName == GetLogName(dtTest));
      }
      public string GetLogName(DateTime dtPeriod)
      {
        return dtPeriod.ToString(strNameFormat);
      }
      public string GetLogFullPath(DateTime dtPeriod)
      {
        return strLocation + @"\" + dtPeriod.ToString(strNameFormat);
      }
      public bool SetLocation(string strNewDir, bool bCreate)
      {
        bool bSuccess = false;
        // Trailing separators are dropped first. A missing directory is created when bCreate is
        // set; if it is still missing, the path is retried relative to the current directory.
        // Location changes only when a directory exists at the end, and the return value reports
        // that.
        string strDir = strNewDir.TrimEnd(Path.DirectorySeparatorChar);

        if (!Directory.Exists(strDir))
        {
          try
          {
            if (bCreate && Path.GetPathRoot(strDir) != null)
            {
              Directory.CreateDirectory(strDir);
            }
          }
          catch(Exception){}
        }

        if (!Directory.Exists(strDir))
        {
          strDir = Directory.GetCurrentDirectory().TrimEnd(Path.DirectorySeparatorChar) +
                            @"\" +
                            strNewDir.Trim(Path.DirectorySeparatorChar);

          if (bCreate && !Directory.Exists(strDir))
          {
            try
            {
              Directory.CreateDirectory(strDir);
            }
            catch(Exception){}
          }
        }

        if (Directory.Exists(strDir))
        {
          strLocation = strDir;
          bSuccess = true;
        }

        return bSuccess;
      }

      public void Copy(FileFormat ffCopyFrom)
      { 
        strLocation   = (string)ffCopyFrom.strLocation.Clone();
        strNameFormat = (string)ffCopyFrom.strNameFormat.Clone();
        bOverwrite    = ffCopyFrom.bOverwrite;
        bSingleFile   = ffCopyFrom.bSingleFile;
      }

      #region Inplementation of ISerializable
      public void GetObjectData(SerializationInfo info, StreamingContext context)
      {
        info.AddValue("Location", strLocation);
        info.AddValue("NameFormat", strNameFormat);
        info.AddValue("Overwrite", bOverwrite);
        info.AddValue("SingleFile", bSingleFile);
      }
      #endregion
      #region Implementation of ICloneable
      public object Clone()
      {
        return new LogFile.FileFormat(this);
      }
      #endregion
      #region Inplementation of IComparable
      public int CompareTo(object obj)
      {
        int nReturn = 0;
        LogFile.FileFormat fformat = (LogFile.FileFormat)obj;

        // Orders by location, then name format, then the overwrite flag; SingleFile takes no part.
        if ((nReturn = strLocation.CompareTo(fformat.strLocation)) == 0)
        {
          if ((nReturn = strNameFormat.CompareTo(fformat.strNameFormat)) == 0)
          {
            nReturn = bOverwrite.CompareTo(fformat.bOverwrite);
          }
        }

        return nReturn;
      }
      #endregion
      #endregion

      internal FileFormat(FileFormat ffCopy) {Copy(ffCopy);}
    }

    #region Member Variables
    private FileStream fsLogFile;
    private StreamWriter srOutput = null;

    private string strLastName = string.Empty;

    private FileFormat ffCurrent;
    #endregion

    #region Constructors
    public LogFile(FileFormat ffOpen)
    {
      // Later changes to the caller's FileFormat do not affect this log.
      ffCurrent = (FileFormat)ffOpen.Clone();
    }
    public LogFile(string strLocation, string strNameFormat)
    {
      ffCurrent = new FileFormat(strLocation, strNameFormat);
    }
    #endregion

    #region Properties
    public string FilePath
    {
      get
      {
        // Reading can open or roll over the file; the value is the name from the last successful
        // open, or empty after a failure.
        _CheckFile();
        return strLastName;
      }
    }
    #endregion

    #region Methods
    protected override void Dispose(bool bDisposing)
    {
      if(!Disposed)
      {
        if(bDisposing)
        {
          if(srOutput != null)
          {
            srOutput.Close();
          }

          fsLogFile = null;
          srOutput = null;
        }
      }

      base.Dispose(bDisposing);
    }
    protected override void OnAddLines(StringCollection scNewLines)
    {
      // Lines are dropped without error when the file cannot be opened.
      if(_CheckFile())
      {
        foreach(string strLine in scNewLines)
        {
          srOutput.WriteLine(strLine);
        }
      }
    }
    private bool _CheckFile()
    {
      if(fsLogFile != null)
      {
        if(ffCurrent.NeedRollover(strLastName))
        {
          srOutput.Close();

          fsLogFile = null;
          srOutput = null;
        }
        else
        {
          return true;
        }
      }

      try
      {
        string strTestPath = ffCurrent.CurrentFullPath;

        // An existing file whose creation time falls in another period is a leftover from an
        // earlier cycle with the same name, so it is deleted rather than appended to when
        // Overwrite is set.
        if(File.Exists(strTestPath))
        {
          DateTime dtCreated = File.GetCreationTime(strTestPath);

          if(ffCurrent.IsSamePeriod(dtCreated) || !ffCurrent.Overwrite)
          {
            // Appends when the file belongs to the current period or overwriting is off; otherwise
            // it is deleted and recreated below.
            fsLogFile = new FileStream(strTestPath, FileMode.Append, FileAccess.Write, FileShare.Read);
          }
          else
          {
            File.Delete(strTestPath);
          }
        }

        // Still null when no file existed, after a delete, or after a rollover closed the old
        // file.
        if(fsLogFile == null)
        {
          fsLogFile = new FileStream(strTestPath, FileMode.Create, FileAccess.Write, FileShare.Read);
        }

        if(srOutput == null && fsLogFile != null)
        {
          srOutput = new StreamWriter(fsLogFile);
          srOutput.AutoFlush = true;
        }

        strLastName = ffCurrent.CurrentName;

        return true;
      }
      catch(Exception)
      {
        // A failure leaves no file open and clears the last name, so the next write starts over.
        fsLogFile = null;
        srOutput = null;

        strLastName = string.Empty;

        return false;
      }
    }
    #endregion
  }
}
