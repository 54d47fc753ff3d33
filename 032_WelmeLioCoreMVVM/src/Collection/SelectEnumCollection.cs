/*
 * Fills a selectable bound collection with one ListEntry per TEnum value, each wrapped in an
 * ItemEdit by the factory handed to the base. Both constructors end in RefreshContent, which
 * clears the list before adding.
 */
using WelmeLio.Core.MVVM.ViewModel.BoundTypes;
using WelmeLio.Core.MVVM.ViewModelList.Embellisher;
using WelmeLio.Core.Text.Helper;

namespace WelmeLio.Core.MVVM.Collection
{
  public class SelectEnumCollection<TEnum> : 
    BoundItemCollectionSelect<ListEntry<TEnum>, ItemEdit<ListEntry<TEnum>>>
    where TEnum : struct
  {
    public SelectEnumCollection() : 
      base(
        (tag) =>
        {
          return new ItemEdit<ListEntry<TEnum>>(tag);
        }
      )
    {
      RefreshContent(null);
    }

    public SelectEnumCollection(string strNoEntryName) : 
      base(
        (tag) =>
        {
          return new ItemEdit<ListEntry<TEnum>>(tag);
        }
      )
    {
      RefreshContent(strNoEntryName);  
    }

    private void RefreshContent(string strNoEntryName)
    {
      Clear();
      // A null or empty name adds no placeholder entry; otherwise it goes first, ahead of every
      // enum value.
      if (!string.IsNullOrEmpty(strNoEntryName))
      {
        Add(new ListEntry<TEnum>(strNoEntryName));
      }
      foreach (TEnum tEnum in Enum<TEnum>.GetValues())
        Add(new ListEntry<TEnum>(tEnum));
    }
  }
}
