/*
 * Keeps the chain of nodes leading to the current parse position, innermost last. It offers
 * searches from the innermost end and a cached slash-separated path. JSONIterator pushes Name,
 * EnterObject and EnterArray nodes and uses the three pop methods to unwind as values and levels
 * end. Each change to the list resets the cached path, so Path is rebuilt on its next read.
 */
using System;
using System.Collections.Generic;
using System.Text;
using WelmeLio.Core.Text.SerialObject.SerialJSON.Helper;
using WelmeLio.Core.Text.SerialObject.SerialJSON.Input;

namespace WelmeLio.Core.Text.SerialObject.SerialJSON.Parser
{
    /// <summary>
    /// A stack of nodes that represents the path of a node during a parse
    /// </summary>
    public class StackNode
    {
        /// <summary>
        /// Index 0 is the outermost node, and most lookups scan from the end toward 0.
        /// </summary>
        readonly List<Node> lstNodes = new List<Node>();
        /// <summary>
        /// Null means the cached path is stale: Path fills it and the mutating methods clear it.
        /// </summary>
        private string strPath;

        public Node LastNode
        {
            get
            {
                int intIndex = lstNodes.Count - 1;
                if (intIndex >= 0)
                    return lstNodes[intIndex];
                return null;
            }

        }
        /// <summary>
        /// Returns the innermost Name node's value, or an empty string when no Name is on the
        /// stack.
        /// </summary>
        public string LastName
        {
            get
            {
                for (int intIndex = lstNodes.Count - 1; intIndex >= 0; intIndex--)
                {
                    if (lstNodes[intIndex].Type == NodeType.Name)
                        return lstNodes[intIndex].Value;
                }
                return string.Empty;
            }
        }

        public int Count { get { return lstNodes.Count; } }

        public Node this[int intIndex]
        {
            get { return lstNodes[intIndex]; }
        }

        public string Path
        {
            get
            {
                if (strPath == null)
                {
                    StringBuilder stringBuilder = new StringBuilder();
                    foreach (Node node in lstNodes)
                    {
                        // Nodes with a null or empty value are skipped, so values "a", "" and "b"
                        // give the path "a/b".
                        if (string.IsNullOrEmpty(node.Value))
                            continue;
                        if (stringBuilder.Length > 0)
                            stringBuilder.Append("/");
                        stringBuilder.Append(node.Value);
                    }
                    strPath = stringBuilder.ToString();
                }
                return strPath;
            }
        }

        internal void Clear()
        {
            lstNodes.Clear();
            strPath = null;
        }

        internal void Push(Node nodeAdd)
        {
            lstNodes.Add(nodeAdd);
            strPath = null;
        }

        /// <summary>
        /// Removes the innermost node of the given type and everything above it, and does nothing
        /// if that type is absent. Example: [EnterObject, Name x, EnterObject, Name y] unwound to
        /// EnterObject leaves [EnterObject, Name x].
        /// </summary>
        internal void PopUnwind(NodeType tiRemove)
        {
            int intIndex = IndexOf(tiRemove);
            if (intIndex != -1)
            {
                lstNodes.RemoveRange(intIndex, lstNodes.Count - intIndex);
                strPath = null;
            }
        }

        /// <summary>
        /// Keeps the innermost node of the given type and removes only what lies above it, so the
        /// same four nodes become [EnterObject, Name x, EnterObject]. The path cache is reset only
        /// when something is removed.
        /// </summary>
        internal void PopUnwindTo(NodeType tiRemove)
        {
            int intIndex = IndexOf(tiRemove);
            if (intIndex != -1)
            {
                // Remove anything in between the 'ExitObject' and the 'EnterObject'
                int intEndOffset = lstNodes.Count - intIndex - 1;
                if (intEndOffset > 0)
                {
                    lstNodes.RemoveRange(intIndex + 1, intEndOffset);
                    strPath = null;
                }
            }
        }
        /// <summary>
        /// Removes the top node only when it has the given type. A member value pops its Name,
        /// while an array element with no Name on top leaves the stack unchanged.
        /// </summary>
        internal void PopLast(NodeType tiRemove)
        {
            int intIndex = lstNodes.Count - 1;
            if (intIndex >= 0 && lstNodes[intIndex].Type == tiRemove)
            {
                lstNodes.RemoveAt(intIndex);
                strPath = null;
            }
        }

        public int IndexOf(NodeType nodeType)
        {
            for (int intIndex = lstNodes.Count - 1; intIndex >= 0; intIndex--)
            {
                if (lstNodes[intIndex].Type == nodeType)
                    return intIndex;
            }
            return -1;
        }
        /// <summary>
        /// Skips the top intEndOffset nodes before searching down. With 4 nodes and offset 1 the
        /// search starts at index 2, and an offset of Count or more returns -1.
        /// </summary>
        public int IndexOf(int intEndOffset, Func<Node, bool> funcMatch)
        {
            for (int intIndex = lstNodes.Count - intEndOffset - 1; intIndex >= 0; intIndex--)
            {
                if (funcMatch(lstNodes[intIndex]))
                    return intIndex;
            }
            return -1;
        }
        public bool Contains(Func<Node, bool> funcMatch)
        {
            return Find(funcMatch) != null;
        }
        public Node Find(Func<Node, bool> funcMatch)
        {
            for (int intIndex = lstNodes.Count - 1; intIndex >= 0; intIndex--)
            {
                Node node = lstNodes[intIndex];
                if (funcMatch(node))
                    return node;
            }
            return null;
        }
        /// <summary>
        /// Yields nodes innermost first, which is the reverse of the order used by Path and
        /// FullPath.
        /// </summary>
        public IEnumerable<Node> Iterate()
        {
            for (int intIndex = lstNodes.Count - 1; intIndex >= 0; intIndex--)
            {
                yield return lstNodes[intIndex];
            }
        }
        public IEnumerable<Node> Iterate(Func<Node, bool> funcMatch)
        {
            for (int intIndex = lstNodes.Count - 1; intIndex >= 0; intIndex--)
            {
                Node node = lstNodes[intIndex];
                if (funcMatch(node))
                    yield return node;
            }
        }

        /// <summary>
        /// Build a string of the full list of node separated by /
        /// </summary>
        /// <returns>the full node path</returns>
        public string FullPath()
        {
            // Unlike Path, this keeps every node and is not cached, so each call rebuilds the
            // string through NodeHelper.AsString.
            StringBuilder stringBuilder = new StringBuilder();
            foreach (Node node in lstNodes)
            {
                if (stringBuilder.Length > 0)
                    stringBuilder.Append("/");
                stringBuilder.Append(NodeHelper.AsString(node));
            }
            return stringBuilder.ToString();
        }

    }
}
