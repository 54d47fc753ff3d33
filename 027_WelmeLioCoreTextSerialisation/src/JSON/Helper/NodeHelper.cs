/*
 * Gives a parsed Node as text: the four structural node types become their brace or bracket, and
 * any other node returns its Value unchanged.
 */
using System;
using WelmeLio.Core.Text.Serialisation.JSON.Input;

namespace WelmeLio.Core.Text.Serialisation.JSON.Helper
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

                default:
                    return node.Value;
            }
        }
    }
}
