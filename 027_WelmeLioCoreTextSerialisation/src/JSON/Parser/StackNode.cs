/*
 * Keeps the chain of iterator nodes from the root to the current token, in push order, so that a
 * parser can ask where it is. Lookups scan from the top, the most recent node, down. Path joins
 * the non-empty values with '/' and is cached until Push, Clear or one of the pop methods changes
 * the list.
 */
using WelmeLio.Core.Text.Serialisation.JSON.Helper;
using WelmeLio.Core.Text.Serialisation.JSON.Input;
using System;
using System.Collections.Generic;
using System.Text;

namespace WelmeLio.Core.Text.Serialisation.JSON.Parser
{
  public class StackNode
  {
    /// <summary>
    /// Cached result of Path; null means it must be rebuilt.
    /// </summary>
    private string _strPath;
    /// <summary>
    /// Nodes in push order; the last element is the top.
    /// </summary>
    private readonly List<Node> _lstNodes = new List<Node>();

    #region Constructor

    public StackNode()
    {
    }

    #endregion
    #region Properties

    public Node LastNode
    {
      get
      {
        int intIndex = _lstNodes.Count - 1;
        if (intIndex >= 0)
          return _lstNodes[intIndex];
        // Null on an empty stack.
        return null;
      }
    }

    // ------------------------------------------------------------------------
    public string LastName
    {
      get
      {
        // Nearest Name from the top: for [EnterObject, Name a, EnterObject, Name b, Value] it is
        // b, and it is an empty string when there is none.
        for (int intIndex = _lstNodes.Count - 1; intIndex >= 0; intIndex--)
        {
          if (_lstNodes[intIndex].Type == NodeType.Name)
            return _lstNodes[intIndex].Value;
        }
        return string.Empty;
      }
    }

    // ------------------------------------------------------------------------
    public int Count
    {
      get { return _lstNodes.Count; }
    }

    // ------------------------------------------------------------------------
    public Node this[int intIndex]
    {
      get { return _lstNodes[intIndex]; }
    }

    // ------------------------------------------------------------------------
    public string Path
    {
      get
      {
        if (_strPath == null)
        {
          StringBuilder sb = new StringBuilder();

          // Example: [EnterObject "", Name "a", EnterArray ""] gives "a", because empty values add
          // neither text nor a separator.
          foreach (Node nodeCheck in _lstNodes)
          {
            if (!string.IsNullOrEmpty(nodeCheck.Value))
            {
              if (sb.Length > 0)
                sb.Append("/");
              sb.Append(nodeCheck.Value);
            }
          }

          _strPath = sb.ToString();
        }

        return _strPath;
      }
    }

    #endregion
    #region Core

    public int IndexOf(NodeType nodeType)
    {
      for (int intIndex = _lstNodes.Count - 1; intIndex >= 0; intIndex--)
      {
        if (_lstNodes[intIndex].Type == nodeType)
          return intIndex;
      }
      return -1;
    }

    // ------------------------------------------------------------------------
    public int IndexOf(int intEndOffset, Func<Node, bool> funcMatch)
    {
      // Skips the top intEndOffset nodes: with 5 nodes and offset 1 the scan starts at index 3,
      // and an offset of Count or more returns -1 at once.
      for (int intIndex = _lstNodes.Count - intEndOffset - 1; intIndex >= 0; intIndex--)
      {
        if (funcMatch(_lstNodes[intIndex]))
          return intIndex;
      }

      return -1;
    }

    // ------------------------------------------------------------------------
    public bool Contains(Func<Node, bool> funcMatch)
    {
      return Find(funcMatch) != null;
    }

    // ------------------------------------------------------------------------
    public Node Find(Func<Node, bool> funcMatch)
    {
      // Returns the match nearest the top, so Contains is true as soon as any node matches.
      for (int intIndex = _lstNodes.Count - 1; intIndex >= 0; intIndex--)
      {
        Node nodeCheck = _lstNodes[intIndex];
        if (funcMatch(nodeCheck))
          return nodeCheck;
      }

      return null;
    }

    // ------------------------------------------------------------------------
    public IEnumerable<Node> Iterate()
    {
      // Yields from top to bottom, the reverse of push order.
      for (int intIndex = _lstNodes.Count - 1; intIndex >= 0; intIndex--)
      {
        yield return _lstNodes[intIndex];
      }
    }

    // ------------------------------------------------------------------------
    public IEnumerable<Node> Iterate(Func<Node, bool> funcMatch)
    {
      for (int intIndex = _lstNodes.Count - 1; intIndex >= 0; intIndex--)
      {
        Node nodeCheck = _lstNodes[intIndex];

        if (funcMatch(nodeCheck))
          yield return nodeCheck;
      }
    }

    // ------------------------------------------------------------------------
    public string FullPath()
    {
      StringBuilder sb = new StringBuilder();

      // Unlike Path, every node contributes, using its NodeHelper.AsString text, and nothing is
      // cached.
      foreach (Node nodeCheck in _lstNodes)
      {
        if (sb.Length > 0)
          sb.Append("/");

        sb.Append(NodeHelper.AsString(nodeCheck));
      }

      return sb.ToString();
    }

    // ------------------------------------------------------------------------
    internal void Clear()
    {
      _lstNodes.Clear();
      _strPath = null;
    }

    // ------------------------------------------------------------------------
    internal void Push(Node nodeAdd)
    {
      _lstNodes.Add(nodeAdd);
      _strPath = null;
    }

    // ------------------------------------------------------------------------
    internal void PopUnwind(NodeType tiRemove)
    {
      // Removes the topmost node of that type together with everything above it:
      // PopUnwind(EnterArray) on [EnterObject, Name a, EnterArray, Value] leaves [EnterObject,
      // Name a]. Does nothing if the type is absent.
      int intIndex = IndexOf(tiRemove);
      if (intIndex != -1)
      {
        _lstNodes.RemoveRange(intIndex, _lstNodes.Count - intIndex);
        _strPath = null;
      }
    }

    // ------------------------------------------------------------------------
    internal void PopUnwindTo(NodeType tiRemove)
    {
      // Keeps the topmost node of that type and removes only what lies above it; the cache is
      // cleared only if something was removed.
      int intIndex = IndexOf(tiRemove);
      if (intIndex != -1)
      {
        int intLength = _lstNodes.Count - intIndex - 1;
        if (intLength > 0)
        {
          _lstNodes.RemoveRange(intIndex + 1, intLength);
          _strPath = null;
        }
      }
    }

    // ------------------------------------------------------------------------
    internal void PopLast(NodeType tiRemove)
    {
      int intIndex = _lstNodes.Count - 1;
      // Removes the top node only if it has the given type; otherwise the stack is left unchanged.
      if ((intIndex >= 0) && (_lstNodes[intIndex].Type == tiRemove))
      {
        _lstNodes.RemoveAt(intIndex);
        _strPath = null;
      }
    }

    #endregion
  }
}
