/*
 * An undoable command that records one property value of an object through reflection and swaps it
 * back on undo or redo. Execute stores the property's current value, so it must run before the new
 * value is applied if Undo is to restore the earlier one. Undo and Redo do the same swap: each
 * writes the stored value and keeps the value it replaced.
 */
using WelmeLio.Core.Forms.CommandStructure.Interfaces;
using System.Reflection;

namespace WelmeLio.Core.Forms.CommandStructure.PropertyCapture
{
    /// <summary>
    ///     This is an undoable command designed to handle changes to properties.
    /// </summary>
    public class CmdPropertyCapture : ICommandUndo
    {
        #region Private Variable [3]

        private readonly object _objSource;
        private readonly string _strPropertyName;

        /// <summary>
        /// Holds the value that the next Undo or Redo will write.
        /// </summary>
        private object _objOldValue;

        #endregion

        private CmdPropertyCapture()
        {
        }

        public CmdPropertyCapture(object vwTarget, string strPropertyName)
        {
            _objSource = vwTarget;
            _strPropertyName = strPropertyName;
        }

        public object Source => _objSource;

        public string PropertyName => _strPropertyName;

        public bool Execute(ITarget target, object[] aobjParams)
        {
            return GetPropertyValue(_objSource, _strPropertyName, out _objOldValue);
        }

        public void Undo()
        {
            GetPropertyValue(_objSource, _strPropertyName, out var objHold);
            SetPropertyValue(_objSource, _strPropertyName, _objOldValue);
            // Example: with "a" stored and the property at "b", Undo writes "a" and stores "b"; a
            // following Redo writes "b" and stores "a".
            _objOldValue = objHold;
        }

        public void Redo()
        {
            GetPropertyValue(_objSource, _strPropertyName, out var objHold);
            SetPropertyValue(_objSource, _strPropertyName, _objOldValue);
            _objOldValue = objHold;
        }

        public static bool GetPropertyValue(object objSource, string strName, out object objGet)
        {
            objGet = null;

            if (objSource == null) return false;
            if (string.IsNullOrEmpty(strName)) return false;

            // GetProperty finds only a public property with this exact name; if none is found, the
            // result is false and objGet stays null.
            PropertyInfo piGet = objSource.GetType().GetProperty(strName);

            if ((piGet != null) && (piGet.CanWrite))
            {
                objGet = piGet.GetValue(objSource, null);

                return true;
            }

            return false;
        }

        public static bool SetPropertyValue(object objSource, string strName, object objSet)
        {
            if (objSource == null) return false;
            if (string.IsNullOrEmpty(strName)) return false;

            PropertyInfo piGet = objSource.GetType().GetProperty(strName);

            if ((piGet != null) && (piGet.CanWrite))
            {
                piGet.SetValue(objSource, objSet, null);

                return true;
            }

            return false;
        }
    }
}
