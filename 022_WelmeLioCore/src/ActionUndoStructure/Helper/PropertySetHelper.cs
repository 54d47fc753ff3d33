using System.Reflection;
using WelmeLio.Core.ActionUndoStructure.UndoAction;


namespace WelmeLio.Core.ActionUndoStructure.Helper;

/// <summary>
/// Manages setting of undo actions for Set properties
/// </summary>
public static class PropertySetHelper
{
    /// <summary>
    /// Set a value with the extension and return an undo action to keep in to be undone later
    /// </summary>
    /// <param name="objSource"></param>
    /// <param name="propertyName"></param>
    /// <param name="newValue"></param>
    /// <returns></returns>
    public static UndoPropertySet? SetAndKeep(this object objSource, string propertyName, object? newValue)
    {
        object? objValue = null;
        // The change is recorded only when the property exists and can be written; otherwise null
        // is returned and nothing is set.
        if (objSource.GetPropertyValue(propertyName, out objValue))
        {
            // An equal value produces no write and no undo entry, so edits that change nothing
            // leave no history.
            if (!Equals(objValue, newValue)
                && objSource.SetPropertyValue(propertyName, newValue))
                return new UndoPropertySet(objSource, propertyName, objValue);
        }
        return null;
    }

    /// <summary>
    /// Gets a property value using reflection
    /// </summary>
    /// <param name="objSource"></param>
    /// <param name="strName"></param>
    /// <param name="objGet"></param>
    /// <returns></returns>
    public static bool GetPropertyValue(this object objSource, string strName, out object? objGet)
    {
        objGet = null;
        if (objSource == null) return false;
        if (string.IsNullOrEmpty(strName)) return false;

        PropertyInfo? info = objSource.GetType().GetProperty(strName);
        // Properties without a setter are reported as not found, so Get and Set agree on which
        // properties can be used.
        if (info != null && info.CanWrite)
        {
            // The getter runs through reflection, so any exception it throws reaches the caller.
            objGet = info.GetValue(objSource, null);
            return true;
        }
        return false;
    }

    /// <summary>
    /// Sets a property value using reflection
    /// </summary>
    /// <param name="objSource"></param>
    /// <param name="strName"></param>
    /// <param name="objSet"></param>
    /// <returns></returns>
    public static bool SetPropertyValue(this object objSource, string strName, object? objSet)
    {
        if (objSource == null) return false;
        if (string.IsNullOrEmpty(strName)) return false;

        PropertyInfo? info = objSource.GetType().GetProperty(strName);
        // GetProperty looks only at public instance and static members; when the name matches more
        // than one, reflection throws instead of returning null.
        if (info is { CanWrite: true })
        {
            info.SetValue(objSource, objSet, null);
            return true;
        }
        return false;
    }
}
