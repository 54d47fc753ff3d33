using System;
using System.Collections.Generic;

namespace WelmeLio.Core.Forms.CommandStructure {
    /// <summary>
    /// Maps command types to an optional parameter. Each Execute overload calls the given action
    /// only when the type is registered, and returns whether it did.
    /// </summary>
    public class CommandJumpblock<TPrm> {
        private readonly Dictionary<Type, TPrm> _dictTargets = new Dictionary<Type, TPrm>();

        public CommandJumpblock() {
        }

        /// <summary>
        /// Add a jump target.
        /// </summary>
        /// <param name="typCommand">The Command Type</param>
        public void Add(Type typCommand) {
            // Stores default(TPrm), so the parameterised Execute overloads pass null or zero for
            // this target.
            _dictTargets[typCommand] = default(TPrm);
        }

        /// <summary>
        /// Add a jump target.
        /// </summary>
        /// <param name="typCommand">The Command Type</param>
        /// <param name="tParam">The Command Parameter</param>
        public void Add(Type typCommand, TPrm tParam) {
            // Adding a type that is already registered replaces its parameter; no duplicate is
            // kept.
            _dictTargets[typCommand] = tParam;
        }

        /// <summary>
        /// Remove a jump target.
        /// </summary>
        /// <param name="typCommand">The Command Type</param>
        public void Remove(Type typCommand) {
            // Removing a type that is not registered does nothing.
            _dictTargets.Remove(typCommand);
        }

        /// <summary>
        /// Determines if the target is in the jump block.
        /// </summary>
        /// <param name="typCommand">The Command Type</param>
        /// <returns></returns>
        public bool Contains(Type typCommand) {
            return _dictTargets.ContainsKey(typCommand);
        }

        /// <summary>
        /// Clears the target jump block.
        /// </summary>
        public void Clear() {
            _dictTargets.Clear();
        }

        /// <summary>
        /// Executes the command if it exists in the Jump Block.
        /// </summary>
        /// <param name="typCommand">The Command Type</param>
        /// <param name="actAdd">The Action to call if there is a target.</param>
        /// <returns></returns>
        public bool Execute(Type typCommand, Action actAdd) {
            // Exceptions thrown by the action propagate to the caller after the lookup has
            // succeeded.
            if (_dictTargets.ContainsKey(typCommand)) {
                actAdd();
                return true;
            }

            return false;
        }

        /// <summary>
        /// Executes the command if it exists in the Jump Block.
        /// </summary>
        /// <param name="typCommand">The Command Type</param>
        /// <param name="actAdd">The Action to call if there is a target.</param>
        /// <returns></returns>
        public bool Execute(Type typCommand, Action<TPrm> actAdd) {
            TPrm tValue;
            // A registered type with a default parameter still counts as a target, so the action
            // runs with that default.
            if (_dictTargets.TryGetValue(typCommand, out tValue)) {
                actAdd(tValue);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Executes the command if it exists in the Jump Block.
        /// </summary>
        /// <typeparam name="T2">Target Type</typeparam>
        /// <param name="typCommand">The Command Type</param>
        /// <param name="actAdd">The Action to call if there is a target.</param>
        /// <param name="tParam2">Parameter #2</param>
        /// <returns></returns>
        public bool Execute<T2>(Type typCommand, Action<TPrm, T2> actAdd, T2 tParam2) {
            TPrm tValue;
            if (_dictTargets.TryGetValue(typCommand, out tValue)) {
                actAdd(tValue, tParam2);
                return true;
            }

            return false;
        }
    }
}
