/*
 * Extension that renders an iterator Node as text: structural nodes map to their brace or bracket,
 * and every other node type, names and directives included, returns its stored Value unchanged.
 */
using System;

using WelmeLio.Core.Text.SerialObject.SerialJSON.Input;

namespace WelmeLio.Core.Text.SerialObject.SerialJSON.Helper
{
    public static class NodeHelper
    {
        public static string AsString(this Node node)
        {
            switch (node.Type)
            {
                case NodeType.EnterObject:
                    return "{";
                case NodeType.ExitObject:
                    return "}";
                case NodeType.EnterArray:
                    return "[";
                case NodeType.ExitArray:
                    return "]";
            }

            return node.Value;
        }
    }
}
