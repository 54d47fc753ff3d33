/*
 * Extension methods that store a string array in one Setting value, joined by a separator
 * character, and read it back by splitting on that character.
 */
using System;
using System.Linq;
using System.Text;
using WelmeLio.Core.Architecture.Settings;

namespace WelmeLio.Core.Architecture.SettingsSpecialised
{
   public static class General
   {
      public static void StringArrayWrite(this Setting ssSettings, string strName, string[] astrValue, char cSeparator)
      {
         StringBuilder sbWork = new StringBuilder();

         // Values are joined as they are, so a value containing the separator splits into extra
         // items on read; for example, ["a,b","c"] written with ',' reads back as three items.
         for (int x = 0; x < astrValue.Length; x++)
         {
            if (x > 0)
            {
               sbWork.Append(cSeparator);
            }

            sbWork.Append(astrValue[x]);
         }

         ssSettings[strName] = sbWork.ToString();
      }

      /// <summary>
      /// A missing setting or an empty array written reads back as an empty array.
      /// </summary>
      public static string[] StringArrayRead(this Setting ssSettings, string strName, char cSeparator)
      {
         string strValue = ssSettings.GetValue<string>(strName, string.Empty);
         // An array holding one empty string also writes as an empty value, so it reads back as
         // zero items, not one.
         return strValue.Length == 0 ? new string[0] : strValue.Split(cSeparator);
      }
   }
}
