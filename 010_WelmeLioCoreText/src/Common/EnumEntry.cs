/*
 * Pairs a display name with an enum value, or a bare name with no value; for a value the name is
 * built on first read from its ToString passed through AddSpace, then cached.
 */
using System;

using WelmeLio.Core.Text.Extensions;






namespace WelmeLio.Core.Text.Common {
   public class EnumEntry<T> where T : struct {

      Nullable<T> _tValue;
      String _strName;

      public EnumEntry(T tValue) {
         _tValue= tValue;
      }

      public EnumEntry(String strName) {
         _strName= strName;
      }

      public Nullable<T> Value { get { return _tValue; } }

      public String Name {
         get {
            if(_strName == null && _tValue.HasValue) { _strName= _tValue.ToString().AddSpace(); }
            return _strName;
         }
      }

      public override string ToString() {
         return Name;
      }
   }
}
