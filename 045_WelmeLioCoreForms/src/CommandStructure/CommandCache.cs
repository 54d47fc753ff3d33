/*
 * Keeps, for each command type, its reflected parameterless constructor and an optional static
 * GetCommandState method, so commands can be created and their state queried without repeating
 * reflection lookups. Add validates a type the first time it is seen and returns the same stored
 * entry afterwards.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Reflection.Emit;

using WelmeLio.Core.Forms.CommandStructure.Interfaces;

namespace WelmeLio.Core.Forms.CommandStructure
{
    internal class CommandCache
    {
        private readonly CommandBroker _cbParent;
        private readonly Dictionary<Type, CacheEntry> _dictTargets = new Dictionary<Type, CacheEntry>();

        internal CommandCache(CommandBroker cbParent)
        {
            _cbParent = cbParent;
        }

        /// <summary>
        /// Validation happens in the CacheEntry constructor, so an invalid type throws here and is
        /// never stored.
        /// </summary>
        public CacheEntry Add(Type typCommand)
        {
            CacheEntry ceEntry;

            if (!_dictTargets.TryGetValue(typCommand, out ceEntry))
            {
                ceEntry = new CacheEntry(typCommand);
                _dictTargets.Add(typCommand, ceEntry);
            }

            return ceEntry;
        }

        public void Remove(Type typCommand)
        {
            _dictTargets.Remove(typCommand);
        }

        public bool Contains(Type typCommand)
        {
            return _dictTargets.ContainsKey(typCommand);
        }

        public void Clear()
        {
            _dictTargets.Clear();
        }

        internal class CacheEntry
        {
            private readonly ConstructorInfo _ciCommand;
            private readonly MethodInfo _miExecuteState;
            private readonly GetCommandStateDelegate _delExecuteState;

            private delegate CommandState GetCommandStateDelegate(ITarget target);

            internal CacheEntry(Type typCommand)
            {
                BindingFlags flBind = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

                // The interface is matched by name, and the constructor may be public or
                // non-public but must take no arguments.
                if (typCommand.GetInterface("ICommand") != null)
                {
                    _ciCommand = typCommand.GetConstructor(flBind, null, Type.EmptyTypes, null);

                    if (_ciCommand == null)
                        throw new ApplicationException("The data object '" + typCommand.Name + "' requires a parameterless constructor.");
                }
                else
                {
                    throw new ApplicationException("The type '" + typCommand.Name + "' must be of type ICommand.");
                }

                // FlattenHierarchy lets a public or protected static GetCommandState declared on a
                // base class count as well.
                flBind = BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.FlattenHierarchy;
                _miExecuteState = typCommand.GetMethod("GetCommandState", flBind);
                if (_miExecuteState != null)
                {
                    ParameterInfo[] aobjParams = _miExecuteState.GetParameters();
                    bool bValid = false;

                    // Valid only with exactly one ITarget parameter and a CommandState return
                    // type; any other signature throws.
                    if (aobjParams.Length == 1)
                    {
                        bValid = _miExecuteState.ReturnType == typeof(CommandState) && aobjParams[0].ParameterType == typeof(ITarget);
                    }

                    if (!bValid)
                        throw new ApplicationException("The 'GetCommandState' method must take a paramter of 'Target' and return 'bool'.");

                    _delExecuteState = CreateCommandStateDelegate(_miExecuteState);
                }
            }

            /// <summary>
            /// Passing null as the argument array is accepted for a parameterless constructor.
            /// </summary>
            public ICommand CreateCommand()
            {
                return (ICommand)_ciCommand.Invoke(null);
            }

            /// <summary>
            /// When the type has no GetCommandState method, every target reports Executable.
            /// </summary>
            public CommandState GetCommandState(ITarget cntTarget)
            {
                if (_delExecuteState != null)
                {
                    return _delExecuteState.Invoke(cntTarget);
                }
                else
                {
                    return CommandState.Executable;
                }
            }

            /// <summary>
            /// Emits IL that loads the target argument, calls the static method and returns its
            /// result, giving a typed delegate that avoids a MethodInfo.Invoke on every state
            /// query.
            /// </summary>
            private static GetCommandStateDelegate CreateCommandStateDelegate(MethodInfo methodInfo)
            {
                DynamicMethod dymMethod = new DynamicMethod(String.Empty, typeof(CommandState), new Type[] { typeof(ITarget) }, methodInfo.DeclaringType.Module);

                ILGenerator ilgIL = dymMethod.GetILGenerator();

                ilgIL.Emit(OpCodes.Ldarg_0);
                ilgIL.EmitCall(OpCodes.Call, methodInfo, null);
                ilgIL.Emit(OpCodes.Ret);

                return (GetCommandStateDelegate)dymMethod.CreateDelegate(typeof(GetCommandStateDelegate));
            }
        }
    }
}
