using System;
using System.Windows.Input;

namespace WelmeLio.Core.MVVM.ActionFrame
{
    /// <summary>
    ///     For providing an action to an ICommand interface.
    /// </summary>
    public interface ICommandAction
    {
        /// <summary>
        ///     Performs the command action.
        /// </summary>
        /// <param name="modelView">Obtained view model for box where the command is relevant.</param>
        /// <returns>True if command handled, false otherwise.</returns>
        bool Execute(Object modelView);
    }

    /// <summary>
    ///     For providing an undoable command set for an ICommand interface.
    /// </summary>
    public interface ICommandActionUndo : ICommandAction
    {
        /// <summary>
        ///     Performs the undo command action.
        /// </summary>
        /// <param name="modelView">Retrieved view model.</param>
        /// <returns>True if command handled, false otherwise.</returns>
        bool Undo(Object modelView);

        /// <summary>
        ///     Performs the redo command action.
        /// </summary>
        /// <param name="modelView">Retrieved view model.</param>
        /// <returns>True if command handled, false otherwise.</returns>
        bool Redo(Object modelView);
    }
}
