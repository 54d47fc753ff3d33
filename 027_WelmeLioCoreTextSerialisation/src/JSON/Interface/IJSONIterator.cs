/*
 * Read-side JSON contract giving the current Node and Depth; the generic form adds a covariant
 * State.
 */
using System;
using WelmeLio.Core.Text.Serialisation.JSON.Input;

namespace WelmeLio.Core.Text.Serialisation.JSON.Interface
{
    public interface IJSONIterator
    {
        Int32 Depth { get; }
        Node Node { get; }
    }

    public interface IJSONIterator<out TState> : IJSONIterator
    {
        TState State { get; }
    }
}
