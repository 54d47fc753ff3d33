/*
 * Stores a string array as one setting by joining its elements with a separator, and reads it back
 * by splitting. Elements containing the separator come back as extra elements, and an array of one
 * empty string reads back empty.
 */
using WelmeLio.Core.Settings;
using System.Text;

namespace WelmeLio.Core.SettingsSpecialised
    {
    public static class General
        {
        public static void StringArrayWrite(this Setting ssSettings, string strName, string[] astrValue, char cSeparator)
            {
            StringBuilder strBuilder = new StringBuilder();

            for (int iCnt = 0; iCnt < astrValue.Length; iCnt++)
                {
                if (iCnt > 0)
                    strBuilder.Append(cSeparator);

                strBuilder.Append(astrValue[iCnt]);
                }

            ssSettings[strName] = strBuilder.ToString();
            }

        public static string[] StringArrayRead(this Setting ssSettings, string strName, char cSeparator)
            {
            // Also writes an empty string when the setting is absent or not a string.
            string strValue = ssSettings.GetValue(strName, string.Empty);
            return strValue.Length == 0 ? new string[0] : strValue.Split(cSeparator);
            }
        }
    }
