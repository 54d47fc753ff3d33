/*
 * Observable list holding an EnumEntry for each value from Enum<TEnum>.GetValues, optionally
 * headed by one value-less entry carrying the no-entry name.
 */
using WelmeLio.Core.Collections;
using WelmeLio.Core.Text.Helper;






namespace WelmeLio.Core.Text.Common {
   public class EnumEntryCollection<TEnum> : ObservableNotify<EnumEntry<TEnum>> where TEnum : struct {

      readonly string _strNoEntryName= string.Empty;

      public EnumEntryCollection() { }

      public EnumEntryCollection(string strNoEntryName) => _strNoEntryName= strNoEntryName;

      public string NoEntryName { get => _strNoEntryName; }

      /// <summary>
      /// Clearing first stops repeated refreshes from stacking entries; a null or empty no-entry
      /// name leaves out the leading entry.
      /// </summary>
      protected override void RefreshContent() {
         base.Clear();
         if(!string.IsNullOrEmpty(_strNoEntryName)) { base.Add(new EnumEntry<TEnum>(_strNoEntryName)); }
         var atEnum= Enum<TEnum>.GetValues();
         foreach(TEnum tEnum in atEnum) { base.Add(new EnumEntry<TEnum>(tEnum)); }
      }
   }
}
