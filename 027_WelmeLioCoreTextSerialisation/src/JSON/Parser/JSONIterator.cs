namespace WelmeLio.Core.Text.Serialisation.JSON.Parser
{

  using WelmeLio.Core.Text.Serialisation.JSON.Common;
  using WelmeLio.Core.Text.Serialisation.JSON.Input;
  using System.IO;

  /// <summary>
  /// provides easy iteration over the a json structure
  /// using a forward only read mechanism
  /// </summary>
  public class JSONIterator
  {
    /// <summary>
    /// constructs a parser from a string
    /// </summary>
    /// <param name="strJSON">json string to parse</param>
    public JSONIterator(string strJSON)
    {
      StringReader reader = new StringReader(strJSON);
      _jsonIterator = new Iterator<InputState>(reader);
      _nodeStack = new StackNode();
    }

    /// <summary>
    /// constructs a parser from a text reader
    /// </summary>
    /// <param name="textReader">text reader to parse</param>
    public JSONIterator(TextReader textReader)
    {
      _jsonIterator = new Iterator<InputState>(textReader);
      _nodeStack = new StackNode();
    }

    /// <summary>
    /// reads a value from the source
    /// </summary>
    /// <returns>true if there is another value</returns>
    public bool Read()
    {
      if (_jsonIterator.Read())
      {
        // A copy is taken so a node pushed on the stack keeps its values once the underlying
        // iterator reads on.
        _nodeCurrent = _jsonIterator.Node.Clone();
        // on exit read rewind node stack to the first node not an exit node
        if (_nodeLast != null)
        {
          switch (_nodeLast.Type)
          {
            case NodeType.ExitObject:
              _nodeStack.PopUnwind(NodeType.EnterObject);                
              // The member name that owned the closed container is dropped with it.
              _nodeStack.PopLast(NodeType.Name);
              break;
            case NodeType.ExitArray:
              _nodeStack.PopUnwind(NodeType.EnterArray);
              _nodeStack.PopLast(NodeType.Name);
              break;
            case NodeType.Value:
              // A value also closes its member name.
              _nodeStack.PopLast(NodeType.Name);
              break;
          }
        }
        // handling exits complicates things
        switch (_nodeCurrent.Type)
        {
          case NodeType.ExitObject:
            _nodeStack.PopUnwindTo(NodeType.EnterObject);
            break;
          case NodeType.ExitArray:
            _nodeStack.PopUnwindTo(NodeType.EnterArray);
            break;
          case NodeType.EnterObject:
          case NodeType.EnterArray:
          case NodeType.Name:
            // Values are not pushed; only containers and member names make up the path.
            _nodeStack.Push(_nodeCurrent);
            break;
        }

        _nodeLast = _nodeCurrent;
        return true;
      }
      
      // Both are cleared at the end so Node is null once reading has finished.
      _nodeCurrent = null;
      _nodeLast = null;
      return false;
    }

    /// <summary>
    /// value of the current node in the iteration
    /// </summary>
    public Node Node
    {
      get
      {
        return _nodeCurrent;
      }
    }

    /// <summary>
    /// depth of the values in the tree
    /// </summary>
    public int Depth
    {
      get
      {
        return _jsonIterator.Depth;
      }
    }

    /// <summary>
    /// defines node stack for upper elements in the json
    /// node structure at time of current index
    /// </summary>
    public StackNode NodeStack
    {
      get
      {
        return _nodeStack;
      }
    }

    /// <summary>
    /// defines iterator for the json string
    /// </summary>
    private readonly Iterator<InputState> _jsonIterator;
    
    /// <summary>
    /// defines node stack for upper elements in the json
    /// node structure at time of current index
    /// </summary>
    private readonly StackNode _nodeStack;

    /// <summary>
    /// defines current node on the iteration
    /// </summary>
    private Node _nodeCurrent;
    
    /// <summary>
    /// defines node on the last iteration
    /// </summary>
    private Node _nodeLast;

  } // class itentionally not split into a partial here
  
} // namespace
