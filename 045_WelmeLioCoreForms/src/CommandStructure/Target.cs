/*
 * Base for objects that accept commands on behalf of a WinForms control, mapping each requested
 * command type to the concrete command type this target runs for it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

using WelmeLio.Core.Forms.CommandStructure.Interfaces;

namespace WelmeLio.Core.Forms.CommandStructure
{
    public abstract class Target : ITarget
    {
        private readonly Control _cntControl;
        private readonly Dictionary<Type, Type> _dictCommands = new Dictionary<Type, Type>();

        protected Target(Control cntControl)
        {
            _cntControl = cntControl;
        }

        public Control Control
        {
            get { return _cntControl; }
        }

        /// <summary>
        /// The broker pushes undoable commands onto its own stack only while this returns false.
        /// </summary>
        public virtual bool HasInternalUndo
        {
            get { return false; }
        }

        protected void Add(Type tpyCommand)
        {
            // Maps a command type to itself; Dictionary.Add throws if the same type is added
            // twice.
            _dictCommands.Add(tpyCommand, tpyCommand);
        }

        protected void Add(Type tpyCommand, Type tpySpecific)
        {
            // The specific type must be the command type itself or derive from it.
            if (tpyCommand.IsAssignableFrom(tpySpecific))
                _dictCommands.Add(tpyCommand, tpySpecific);
            else
                throw new ApplicationException("The type '" + tpySpecific.Name + "' must be derived from '" + tpyCommand.Name + "'.");
        }

        protected void Clear()
        {
            _dictCommands.Clear();
        }

        /// <summary>
        /// Returns null when the command type is not registered on this target.
        /// </summary>
        public Type HandlesCommand(Type tpyCommand)
        {
            Type typTarget;

            if (_dictCommands.TryGetValue(tpyCommand, out typTarget))
            {
                return typTarget;
            }

            return null;
        }
    }
}
