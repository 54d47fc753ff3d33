/*
 * Extension helpers that read optional values from a command's parameter array, treating a null
 * array, an array that is too short and a null element alike as missing.
 */
using System;

namespace WelmeLio.Core.Forms.CommandStructure.Extension
{
    public static class Parameters
    {
        #region Static Methods [3]

        public static bool HaveParameterAt(this Array arrParams, int intIndex)
        {
            if (arrParams == null) return false;
            if (arrParams.Length <= intIndex) return false;

            return arrParams.GetValue(intIndex) != null;
        }

        public static bool HaveParameterAt(this Array arrParams, int intIndex, Type typRequired)
        {
            if (arrParams == null) return false;
            if (arrParams.Length <= intIndex) return false;

            if (arrParams.GetValue(intIndex) == null) return false;

            // This is an exact type match, so a string element fails a check against
            // typeof(object), while GetParameterAt<object> would return it.
            return arrParams.GetValue(intIndex).GetType() == typRequired;
        }

        public static T GetParameterAt<T>(this Array arrParams, int intIndex, T tDefault)
        {
            if (arrParams == null) return tDefault;
            if (arrParams.Length <= intIndex) return tDefault;

            object objGet = arrParams.GetValue(intIndex);

            if (objGet == null) return tDefault;
            // A value of the wrong type also yields tDefault, so GetParameterAt<int> on a string
            // element returns the default.
            if (!(objGet is T)) return tDefault;

            return (T)objGet;
        }

        #endregion
    }
}
