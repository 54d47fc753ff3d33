/*
 * Wraps a path for recent-file lists, with identity by case-insensitive path and cached existence
 * and display-name lookups. Exists and DisplayName query the file system on first access and keep
 * the result until Refresh clears it, while IsFile and IsDirectory check on every call.
 */
using System;
using System.IO;

namespace WelmeLio.Core.WPFGUI.FileCollection;

public class MRUEntry : IComparable<MRUEntry>
{
    private readonly string? _strFileName;

    private string? _strDisplayName;

    private bool? _bExists;

    public MRUEntry(string strFileName)
    {
        _strFileName = strFileName;
    }

    public string? FileName
    {
        get { return _strFileName; }
    }

    /// <summary>
    /// Empty rather than null when the path did not exist at first access; cached together with
    /// Exists.
    /// </summary>
    public string? DisplayName
    {
        get
        {
            _strDisplayName ??= (Exists ? Path.GetFileName(_strFileName) : string.Empty);
            return _strDisplayName;
        }
    }

    public bool Exists
    {
        get
        {
            _bExists ??= File.Exists(_strFileName) || Directory.Exists(_strFileName);
            return _bExists.Value;
        }
    }

    public bool IsFile
    {
        get { return File.Exists(_strFileName); }
    }

    public bool IsDirectory
    {
        get { return Directory.Exists(_strFileName); }
    }

    public void Refresh()
    {
        _strDisplayName = null;
        _bExists = null;
    }

    /// <summary>
    /// Ordinal case-insensitive, matching GetHashCode, so a collection Remove treats "C:\A.txt" and
    /// "c:\a.txt" as the same entry.
    /// </summary>
    public int CompareTo(MRUEntry? other)
    {
        return string.Compare(_strFileName, other._strFileName, StringComparison.OrdinalIgnoreCase);
    }

    protected bool Equals(MRUEntry? other)
    {
        return CompareTo(other) == 0;
    }

    public override int GetHashCode()
    {
        return (_strFileName != null) ? StringComparer.OrdinalIgnoreCase.GetHashCode(_strFileName) : 0;
    }

    public override bool Equals(object? obj)
    {
        switch (obj)
        {
            case null: return false;
            case MRUEntry other when ReferenceEquals(this, other): return true;
            default:
                // Entries of different runtime types never compare equal, even with the same path.
                return obj.GetType() == GetType() && Equals((MRUEntry)obj);
        }
    }
}
