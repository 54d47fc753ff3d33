using WelmeLio.Core.ActionUndoStructure.Helper;
using WelmeLio.Core.ActionUndoStructure.Interfaces;

namespace WelmeLio.Core.ActionUndoStructure.UndoAction;

/// <summary>
/// Undo / Redo for a general object set
/// </summary>
public class UndoPropertySet : IActionUndo, IActionConsolidate
{
    /// <summary>
    /// The property is written back through reflection on this object, so the object must stay
    /// reachable for as long as the action is kept.
    /// </summary>
    private readonly object _objSource;
    private readonly string _propertyName;
    /// <summary>
    /// Holds the value the property will receive on the next Undo or Redo, and is refreshed after
    /// each swap.
    /// </summary>
    private object? _oldValue;
	
    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="objSource">Source Object Holding the set Property</param>
    /// <param name="propertyName">Name of the Property SET to be Undone or Redone</param>
    /// <param name="oldValue">Property to be SET to</param>
    public UndoPropertySet(object objSource, string propertyName, object? oldValue)
    {
	    _objSource = objSource;
		_propertyName = propertyName;
		_oldValue = oldValue;
    }

    /// <summary>
    /// Get Object Source
    /// </summary>
    public object Source {get{return _objSource;} }


    /// <summary>
    /// Get Objects Property Name
    /// </summary>
	public string PropertyName { get { return _propertyName; } }



	/// <summary>
	/// Undo the Changes Made by the PropertySet
	/// <para>To perform undo, PropertySet will swap the values around</para>
	/// </summary>
	public void Undo()
	{
	    // Undo and Redo are the same swap: read the current value, write the stored one and keep
	    // the one that was read. If X was 1 and is now 5, Undo sets 5 back to 1 and stores 5 for
	    // Redo.
	    object? objPreviousValue;

        _objSource.GetPropertyValue(_propertyName, out objPreviousValue);
        _objSource.SetPropertyValue(_propertyName, _oldValue);
        // The value just replaced becomes the target for the next call, so repeated Undo and Redo
        // alternate between the two values.
        _oldValue = objPreviousValue;
    }

    /// <summary>
    /// Redo the Changes Removed by the PropertySet
    /// <para>To perform redo, PropertySet will swap the values around</para>
    /// </summary>
    public void Redo()
    {
	    object? objPreviousValue;

        _objSource.GetPropertyValue(_propertyName, out objPreviousValue);
        _objSource.SetPropertyValue(_propertyName, _oldValue);
        _oldValue = objPreviousValue;
    }

    /// <summary>
    /// Action set by current PropertySet object can be combined with the parameter PropertySet Action.
    /// <para>Actions will be combined only if the object value and the object property being set are the same</para>
    /// </summary>
	public bool Consolidate(IActionUndo action)
	{
        // Merging discards the incoming action and keeps this one's older value, so a single undo
        // returns the property to its value before the whole run of edits. Sources are compared by
        // reference.
        if(action is UndoPropertySet undoAction && _objSource == undoAction._objSource && string.Equals(_propertyName, undoAction._propertyName))
            return true;

        return false;
	}
}
