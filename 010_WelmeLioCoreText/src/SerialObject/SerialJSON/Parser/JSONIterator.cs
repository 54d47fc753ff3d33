using System.IO;
using WelmeLio.Core.Text.SerialObject.SerialJSON.Common;
using WelmeLio.Core.Text.SerialObject.SerialJSON.Input;

namespace WelmeLio.Core.Text.SerialObject.SerialJSON.Parser
{
    /// <summary>
    /// Parses a JSON input, firing off node when reading
    /// </summary>
    public class JSONIterator
    {
        private readonly Iterator<InputState> jsonIterator;
        private readonly StackNode nodeStack;
        private Node nodeCurrent;
        private Node nodeLast;

        public JSONIterator(string strJSON)
        {
            StringReader input = new StringReader(strJSON);
            jsonIterator = new Iterator<InputState>(input);
            nodeStack = new StackNode();
        }
        public JSONIterator(TextReader textReader)
        {
            jsonIterator = new Iterator<InputState>(textReader);
            nodeStack = new StackNode();
        }

        public Node Node { get { return nodeCurrent; } }

        /// <summary>
        /// The depth of the JSON state objects
        /// </summary>
        public int Depth { get { return jsonIterator.Depth; } }

        /// <summary>
        /// Return the stack of nodes
        /// </summary>
        public StackNode NodeStack { get { return nodeStack; } }

        /// <summary>
        /// Read the next node
        /// </summary>
        /// <remarks>
        /// When the parser is started, <see cref="Read"/> must be called to obtain the first node.
        /// </remarks>
        public bool Read()
        {
            if (jsonIterator.Read())
            {
                // The node is cloned so that the stack keeps its own copy when the inner iterator
                // reuses or changes its current node.
                nodeCurrent = jsonIterator.Node.Clone();

                // Cleanup for the previous node runs first, so a Name is popped only once its
                // value or container has been fully read.
                if (nodeLast != null)
                {
                    switch (nodeLast.Type)
                    {
                        case NodeType.ExitObject:
                            // Special case, we can see double entries in older files
                            nodeStack.PopUnwind(NodeType.EnterObject);
                            // Once the container is gone, the Name that introduced it is now on
                            // top and is dropped with it.
                            nodeStack.PopLast(NodeType.Name);
                            break;
                        case NodeType.ExitArray:
                            // Special case, we can see double entries in older files
                            nodeStack.PopUnwind(NodeType.EnterArray);
                            nodeStack.PopLast(NodeType.Name);
                            break;
                        case NodeType.Value:
                            {
                                // A scalar value ends its member, so the Name pushed for it is
                                // removed; inside an array the top is not a Name and nothing is
                                // popped.
                                nodeStack.PopLast(NodeType.Name);
                                break;
                            }
                    }
                }

                switch (nodeCurrent.Type)
                {
                    case NodeType.ExitObject:
                        // Pop back to the 'Enter' node of the level
                        nodeStack.PopUnwindTo(NodeType.EnterObject);
                        break;
                    case NodeType.ExitArray:
                        // Pop back to the 'Enter' node of the level
                        nodeStack.PopUnwindTo(NodeType.EnterArray);
                        break;
                    case NodeType.Name:
                    case NodeType.EnterObject:
                    case NodeType.EnterArray:
                        nodeStack.Push(nodeCurrent);
                        break;
                }

                nodeLast = nodeCurrent;
                return true;
            }
            // At end of input both fields are reset, so a later Read starts with no pending
            // cleanup.
            nodeCurrent = null;
            nodeLast = null;
            return false;
        }
    }
}
