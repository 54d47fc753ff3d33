/*
 * Holds one token reported by the JSON iterator: its NodeType, its text value and its TypeHint.
 * The iterator keeps a single instance and overwrites it through Update on every Read, so a caller
 * that needs a token later must take a Clone. IsValid checks that the value matches what the node
 * type requires.
 */
using WelmeLio.Core.Text.Serialisation.JSON.Input;
using System;

// ------------------------------------------------------------------------
namespace WelmeLio.Core.Text.Serialisation.JSON.Input
{
  public class Node
  {
    private NodeType _nodeType  = NodeType.None;
    private string   _strValue  = string.Empty;
    private TypeHint _typeHint;

    #region Constructor

    internal Node()
    {
    }

    // ------------------------------------------------------------------------
    internal Node(Node nodeCopy)
    {
      _nodeType = nodeCopy._nodeType;
      _strValue = nodeCopy._strValue;
      _typeHint = nodeCopy._typeHint;
    }

    #endregion
    #region Properties

    public NodeType Type
    {
      get { return _nodeType; }
    }

    // ------------------------------------------------------------------------
    public string Value
    {
      get { return _strValue; }
    }

    // ------------------------------------------------------------------------
    public TypeHint TypeHint
    {
      get { return _typeHint; }
    }

    #endregion
    #region Methods

    public bool IsValid()
    {
      // Brackets must carry no text, and names and values must carry some, so an empty string
      // value "" is reported invalid. Every other type, such as Directive or None, is invalid.
      bool bNullValue = string.IsNullOrEmpty(_strValue);

      switch (_nodeType)
      {
        case NodeType.EnterObject: 
        case NodeType.ExitObject: 
        case NodeType.EnterArray: 
        case NodeType.ExitArray: 
          return bNullValue;
        case NodeType.Name:
        case NodeType.Value: 
          return !bNullValue;
      }

      return false;
    }

    // ------------------------------------------------------------------------
    public Node Clone()
    {
      return new Node(this);
    }

    #endregion
    #region Internal

    internal void Update(NodeType nodeType, string strValue, TypeHint typeHint)
    {
      _nodeType = nodeType;
      _strValue = strValue;
      _typeHint = typeHint;
    }

    #endregion
  }
}
