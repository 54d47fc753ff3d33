using System;

namespace WelmeLio.Core.MVVM.Extensions {

    public static class ParameterExtensions {

        /// <summary>
        /// Covert your parameter to your desired type
        /// give it a default value if null 
        /// in line grab for direct initialization
        /// </summary>
        public static T GetParameter<T>(this Object objValue, T tDefault = default) {
            // An exact type match is returned as is and null gives the default. Anything else goes
            // through Convert.ChangeType, so "12" becomes 12 for int, while "abc" also falls back
            // to the default.
            if (objValue is T) { return (T)objValue; }
            if (objValue == null) { return tDefault; }
            try {
                return (T)System.Convert.ChangeType(objValue, typeof(T));
            } catch (Exception) {
            }
            return tDefault;
        }

        /// <summary>
        /// what ever your delegate represents 
        /// must have the ability to get the current 
        /// value.
        /// </summary>
        public static T GetParameterActive<T>(this Object objValue, Func<T> tDefault) {
            if (objValue is T) { return (T)objValue; }
            // The delegate runs only when a fallback is needed, so it reads the current value at
            // that moment.
            if (objValue == null) { return tDefault.Invoke(); }
            try {
                return (T)System.Convert.ChangeType(objValue, typeof(T));
            } catch (Exception) {
            }

            return tDefault.Invoke();
        }
    }
}
