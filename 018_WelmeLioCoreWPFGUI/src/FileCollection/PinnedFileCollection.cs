/*
 * Observable list of pinned paths following the same rules as MRUFileCollection: newest at the
 * front, duplicates matched by case-insensitive path, missing paths dropped and the tail trimmed
 * to a limit clamped to 5–30, default 10.
 */
using System.Collections.ObjectModel;

namespace WelmeLio.Core.WPFGUI.FileCollection;

public class PinnedFileCollection : ObservableCollection<MRUEntry>
{
    private int _nSizeLimit;

    public PinnedFileCollection()
        : this(MRUConstants.DEFAULT_RECENT_FILES)
    {
    }

    public PinnedFileCollection(int intSizeLimit)
    {
        _nSizeLimit = MRUConstants.CleanMaxRecentEntries(intSizeLimit);
    }

    public int SizeLimit
    {
        get => _nSizeLimit;
        // Lowering the limit trims entries from the end at once; a value that clamps to the
        // current limit does nothing.
        set
        {
            value = MRUConstants.CleanMaxRecentEntries(value);
            if (value == _nSizeLimit) return;

            _nSizeLimit = value;
            CheckSize();
        }
    }


    public void AddEntry(string? strFileName)
    {
        if (string.IsNullOrEmpty(strFileName))
        {
            return;
        }

        AddEntry(new MRUEntry(strFileName));
    }

    public void AddEntry(MRUEntry mruFile)
    {
        Remove(mruFile);

        if (mruFile.Exists)
        {
            Insert(0, mruFile);
            CheckSize();
        }
    }

    public void Clean()
    {
        int nIndex = 0;
        while (nIndex < Count)
        {
            MRUEntry mruFile = this[nIndex];
            // Clears the cached existence so the check below queries the file system again.
            mruFile.Refresh();

            if (mruFile.Exists)
            {
                nIndex++;
            }
            else
            {
                RemoveAt(nIndex);
            }
        }

        CheckSize();
    }

    private void CheckSize()
    {
        while (Count > _nSizeLimit)
        {
            RemoveAt(Count - 1);
        }
    }
}
