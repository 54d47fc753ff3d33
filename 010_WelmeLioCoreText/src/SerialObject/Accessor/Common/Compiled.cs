/*
 * Builds delegates from IL emitted into DynamicMethods, so objects can be created, fields and
 * properties read and written, and methods invoked through object-typed signatures instead of
 * reflection calls. Each Create method inspects the Type, FieldInfo, PropertyInfo or MethodInfo it
 * is given. It emits IL that casts or unboxes the object arguments to their real types, performs
 * the member access and boxes any value-type result. Value-type targets are unboxed into a local
 * copy, so struct setters return a new boxed copy and leave the box that was passed in unchanged.
 * Some factories return null when no accessor can be built; the Empty delegates are null-returning
 * fallbacks for those cases.
 */
using System;
using System.Reflection;
using System.Reflection.Emit;

namespace WelmeLio.Core.Text.SerialObject.Accessor.Common
{
    public static class Compiled
    {
        /// <summary>
        /// Parameterless factory; for value types the new instance comes back boxed.
        /// </summary>
        public delegate object CreateObject();

        public delegate object GenericGetter(object source);

        /// <summary>
        /// Invokes an instance or static method. The args array must hold exactly one element per
        /// parameter, and target is not used for static methods.
        /// </summary>
        public delegate object GenericMethodCaller(object target, params object[] args);

        /// <summary>
        /// Returns the object that was written to: the same reference for classes, or a new boxed
        /// copy for structs, which the caller has to keep.
        /// </summary>
        public delegate object GenericSetter(object target, object value);

        /// <summary>
        /// Fallbacks that do nothing and return null. The accessors store them when a factory
        /// returns null, so their lazy null checks do not try to compile the same member again on
        /// every call.
        /// </summary>
        public static CreateObject EmptyContructor = () => null;
        public static GenericSetter EmptySetter    = (target, value) => null;
        public static GenericGetter EmptyGetter    = source => null;

        public static GenericMethodCaller EmptyMethodCaller = (target, args) => null;

        /// <summary>
        /// Classes get a call to their parameterless constructor. Every other type gets a
        /// zero-initialised instance, boxed.
        /// </summary>
        public static CreateObject CreateConstructor(Type objtype)
        {
            if (objtype.IsClass)
            {
                // Non-public constructors are found as well. A class without a parameterless
                // constructor makes the method return null rather than throw.
                ConstructorInfo constructorInfo = objtype.GetConstructor(
                    BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);

                if (constructorInfo == null)
                {
                    return null;
                }

                // The method is attached to objtype with visibility checks skipped, which lets the
                // IL call a private or internal constructor.
                DynamicMethod dyamicMethod = new DynamicMethod(
                    string.Concat("ctor", objtype.Name), objtype, Type.EmptyTypes, objtype, true);

                ILGenerator ilGenerator = dyamicMethod.GetILGenerator();
                ilGenerator.Emit(OpCodes.Newobj, constructorInfo);
                ilGenerator.Emit(OpCodes.Ret);

                return
                    (CreateObject) dyamicMethod.CreateDelegate(
                        typeof(CreateObject));
            }

            // Reached by any non-class type. No constructor runs: the local is cleared with
            // initobj and boxed, so a struct holding one int field comes back with that field at
            // 0.
            DynamicMethod method = new DynamicMethod(
                string.Concat("ctor", objtype.Name), typeof(object), Type.EmptyTypes, objtype, true);

            ILGenerator ilGeneratorStruct = method.GetILGenerator();
            LocalBuilder local = ilGeneratorStruct.DeclareLocal(objtype);

            ilGeneratorStruct.Emit(OpCodes.Ldloca_S, local);
            ilGeneratorStruct.Emit(OpCodes.Initobj, objtype);
            // Ldloc_0 refers to the local declared above because it is the only local in this
            // method.
            ilGeneratorStruct.Emit(OpCodes.Ldloc_0);
            ilGeneratorStruct.Emit(OpCodes.Box, objtype);
            ilGeneratorStruct.Emit(OpCodes.Ret);

            return
                (CreateObject) method.CreateDelegate(typeof(CreateObject));
        }

        /// <summary>
        /// The IL is owned by type so it can reach non-public fields of that type. The value is
        /// cast or unboxed to the field type before it is stored.
        /// </summary>
        public static GenericSetter CreateSetField(Type type, FieldInfo fieldInfo)
        {
            DynamicMethod dynamicSet = new DynamicMethod(
                string.Concat("set", fieldInfo.Name), typeof(object), new[] {typeof(object), typeof(object)}, type);

            ILGenerator setGenerator = dynamicSet.GetILGenerator();

            // A boxed struct is unboxed into a local, the field is stored through the local's
            // address, and the modified copy is boxed again as the result.
            if (!type.IsClass) // structs
            {
                LocalBuilder lb = setGenerator.DeclareLocal(type);
                setGenerator.Emit(OpCodes.Ldarg_0);
                setGenerator.Emit(OpCodes.Unbox_Any, type);
                setGenerator.Emit(OpCodes.Stloc_0);
                setGenerator.Emit(OpCodes.Ldloca_S, lb);
                setGenerator.Emit(OpCodes.Ldarg_1);
                if (fieldInfo.FieldType.IsClass)
                {
                    setGenerator.Emit(OpCodes.Castclass, fieldInfo.FieldType);
                }
                else
                {
                    // Unbox_Any throws NullReferenceException for a null value and
                    // InvalidCastException for a different boxed type, for example a boxed long
                    // written to an int field.
                    setGenerator.Emit(OpCodes.Unbox_Any, fieldInfo.FieldType);
                }

                setGenerator.Emit(OpCodes.Stfld, fieldInfo);
                setGenerator.Emit(OpCodes.Ldloc_0);
                setGenerator.Emit(OpCodes.Box, type);
            }
            else
            {
                setGenerator.Emit(OpCodes.Ldarg_0);
                setGenerator.Emit(OpCodes.Ldarg_1);
                // Reference-type values are cast to the field type; value types are unboxed.
                if (fieldInfo.FieldType.IsValueType)
                {
                    setGenerator.Emit(OpCodes.Unbox_Any, fieldInfo.FieldType);
                }
                else
                {
                    setGenerator.Emit(OpCodes.Castclass, fieldInfo.FieldType);
                }

                setGenerator.Emit(OpCodes.Stfld, fieldInfo);
                // For classes the field is written in place, and the same target reference is
                // returned.
                setGenerator.Emit(OpCodes.Ldarg_0);
            }

            setGenerator.Emit(OpCodes.Ret);

            return
                (GenericSetter) dynamicSet.CreateDelegate(
                    typeof(GenericSetter));
        }

        /// <summary>
        /// Returns null when no setter can be found. Otherwise it follows the same unbox-copy-rebox
        /// pattern as CreateSetField for structs.
        /// </summary>
        public static GenericSetter CreateSetMethod(Type type, PropertyInfo propertyInfo)
        {
            // Passing true includes non-public setters.
            MethodInfo methodInfo = propertyInfo.GetSetMethod(true);
            if (methodInfo == null)
            {
                // Falls back to the declaring type's property of the same name. Type is replaced
                // as well, so the DynamicMethod owner and the struct or class branch below follow
                // the declaring type.
                type = propertyInfo.DeclaringType;
                methodInfo = type?.GetProperty(propertyInfo.Name)?.GetSetMethod(true);
            }

            if (methodInfo == null)
            {
                return null;
            }

            DynamicMethod dynamicSet = new DynamicMethod(
                string.Concat("set", propertyInfo.Name), typeof(object), new[] {typeof(object), typeof(object)}, type);

            ILGenerator setGenerator = dynamicSet.GetILGenerator();
            if (!type.IsClass) // structs
            {
                LocalBuilder lb = setGenerator.DeclareLocal(type);
                setGenerator.Emit(OpCodes.Ldarg_0);
                setGenerator.Emit(OpCodes.Unbox_Any, type);
                setGenerator.Emit(OpCodes.Stloc_0);
                setGenerator.Emit(OpCodes.Ldloca_S, lb);
                setGenerator.Emit(OpCodes.Ldarg_1);
                if (propertyInfo.PropertyType.IsClass)
                {
                    setGenerator.Emit(OpCodes.Castclass, propertyInfo.PropertyType);
                }
                else
                {
                    setGenerator.Emit(OpCodes.Unbox_Any, propertyInfo.PropertyType);
                }

                setGenerator.EmitCall(OpCodes.Call, methodInfo, null);
                setGenerator.Emit(OpCodes.Ldloc_0);
                setGenerator.Emit(OpCodes.Box, type);
            }
            else
            {
                setGenerator.Emit(OpCodes.Ldarg_0);
                // The target is cast to the declaring type before callvirt, so a target of the
                // wrong class fails with InvalidCastException.
                setGenerator.Emit(OpCodes.Castclass, propertyInfo.DeclaringType);
                setGenerator.Emit(OpCodes.Ldarg_1);
                if (propertyInfo.PropertyType.IsClass)
                {
                    setGenerator.Emit(OpCodes.Castclass, propertyInfo.PropertyType);
                }
                else
                {
                    setGenerator.Emit(OpCodes.Unbox_Any, propertyInfo.PropertyType);
                }

                setGenerator.EmitCall(OpCodes.Callvirt, methodInfo, null);
                setGenerator.Emit(OpCodes.Ldarg_0);
            }

            setGenerator.Emit(OpCodes.Ret);

            return (GenericSetter) dynamicSet.CreateDelegate(typeof(GenericSetter));
        }

        /// <summary>
        /// Reads a field into an object result. Value-type field values are boxed; for struct
        /// targets the read comes from an unboxed local copy.
        /// </summary>
        public static GenericGetter CreateGetField(Type type, FieldInfo fieldInfo)
        {
            // DynamicMethod get.
            DynamicMethod dynamicGet = new DynamicMethod(
                string.Concat("get", fieldInfo.Name), typeof(object), new[] {typeof(object)}, type);

            ILGenerator getGenerator = dynamicGet.GetILGenerator();

            if (!type.IsClass)
            {
                LocalBuilder lb = getGenerator.DeclareLocal(type);
                getGenerator.Emit(OpCodes.Ldarg_0);
                getGenerator.Emit(OpCodes.Unbox_Any, type);
                getGenerator.Emit(OpCodes.Stloc_0);
                getGenerator.Emit(OpCodes.Ldloca_S, lb);
                getGenerator.Emit(OpCodes.Ldfld, fieldInfo);
                if (fieldInfo.FieldType.IsValueType)
                {
                    getGenerator.Emit(OpCodes.Box, fieldInfo.FieldType);
                }
            }
            else
            {
                getGenerator.Emit(OpCodes.Ldarg_0);
                getGenerator.Emit(OpCodes.Ldfld, fieldInfo);
                if (fieldInfo.FieldType.IsValueType)
                {
                    getGenerator.Emit(OpCodes.Box, fieldInfo.FieldType);
                }
            }

            getGenerator.Emit(OpCodes.Ret);

            return (GenericGetter) dynamicGet.CreateDelegate(typeof(GenericGetter));
        }

        public static GenericGetter CreateGetMethod(Type type, PropertyInfo propertyInfo)
        {
            // GetGetMethod without arguments finds only a public getter, so a property with a
            // non-public getter yields null.
            MethodInfo methodInfo = propertyInfo.GetGetMethod();

            if (methodInfo == null)
            {
                return null;
            }

            DynamicMethod dynamicGet = new DynamicMethod(
                string.Concat("get", propertyInfo.Name), typeof(object), new[] {typeof(object)}, type);

            ILGenerator getGenerator = dynamicGet.GetILGenerator();

            if (!type.IsClass) // structs
            {
                LocalBuilder localBuilder = getGenerator.DeclareLocal(type);
                getGenerator.Emit(OpCodes.Ldarg_0);
                getGenerator.Emit(OpCodes.Unbox_Any, type);
                getGenerator.Emit(OpCodes.Stloc_0);
                getGenerator.Emit(OpCodes.Ldloca_S, localBuilder);
                // A struct's getter is called with Call on the address of the local copy, because
                // value types cannot be dispatched virtually.
                getGenerator.EmitCall(OpCodes.Call, methodInfo, null);
                if (propertyInfo.PropertyType.IsValueType)
                {
                    getGenerator.Emit(OpCodes.Box, propertyInfo.PropertyType);
                }
            }
            else
            {
                getGenerator.Emit(OpCodes.Ldarg_0);
                getGenerator.Emit(OpCodes.Castclass, propertyInfo.DeclaringType);
                getGenerator.EmitCall(OpCodes.Callvirt, methodInfo, null);
                if (propertyInfo.PropertyType.IsValueType)
                {
                    getGenerator.Emit(OpCodes.Box, propertyInfo.PropertyType);
                }
            }

            getGenerator.Emit(OpCodes.Ret);

            return (GenericGetter) dynamicGet.CreateDelegate(typeof(GenericGetter));
        }

        /// <summary>
        /// Builds an object[]-based invoker for any method and returns null only when method is
        /// null.
        /// </summary>
        public static GenericMethodCaller CreateMethodCaller(MethodInfo method)
        {
            Type[] fastInvokeParamTypes = {typeof(object), typeof(object[])};

            if (method == null)
            {
                return null;
            }

            ParameterInfo[] parameters = method.GetParameters();
            int paramCount = parameters.Length;

            // Owned by the delegate type with visibility checks skipped, so non-public methods of
            // any type can be called.
            DynamicMethod dynamicCaller = new DynamicMethod(
                string.Concat("call", method.Name), typeof(object), fastInvokeParamTypes,
                typeof(GenericMethodCaller), true);

            ILGenerator il = dynamicCaller.GetILGenerator();

            Label checkArgumentsCount = il.DefineLabel();
            // Compares args.Length with the parameter count. For Add(string, int), a two-element
            // array passes and any other length throws TargetParameterCountException.
            il.Emit(OpCodes.Ldarg_1);
            il.Emit(OpCodes.Ldlen);
            il.Emit(OpCodes.Ldc_I4, paramCount);
            il.Emit(OpCodes.Beq, checkArgumentsCount);

            il.Emit(OpCodes.Newobj, typeof(TargetParameterCountException).GetConstructor(Type.EmptyTypes));
            il.Emit(OpCodes.Throw);


            il.MarkLabel(checkArgumentsCount);

            if (!method.IsStatic)
            {
                // The target is passed uncast, so it must already be of the declaring type; a
                // struct target is unboxed to a pointer into its box.
                il.Emit(OpCodes.Ldarg_0); // [target]
                if (method.DeclaringType.IsValueType)
                {
                    il.Emit(OpCodes.Unbox, method.DeclaringType);
                }
            }

            // Each element is pushed in parameter order. For Add(string, int), args[0] goes
            // through castclass string and args[1] is unboxed to int. By-ref parameters are pushed
            // uncast.
            for (int i = 0; i < paramCount; i++)
            {
                il.Emit(OpCodes.Ldarg_1); // [target] [arguments]
                il.Emit(OpCodes.Ldc_I4, i); // [target] [arguments] [i]
                il.Emit(OpCodes.Ldelem_Ref); // [target] [value]
                Type parameterType = parameters[i].ParameterType;

                if (parameterType.IsValueType)
                {
                    il.Emit(OpCodes.Unbox_Any, parameterType);
                }
                else if (!parameterType.IsByRef)
                {
                    il.Emit(OpCodes.Castclass, parameterType);
                }
            }

            // Sealed, non-virtual and struct methods use Call; others use Callvirt so overrides in
            // the target's runtime type are dispatched.
            if (method.IsFinal || !method.IsVirtual || method.DeclaringType.IsValueType)
            {
                il.Emit(OpCodes.Call, method);
            }
            else
            {
                il.Emit(OpCodes.Callvirt, method);
            }

            if (method.ReturnType != typeof(void))
            {
                if (method.ReturnType.IsValueType)
                {
                    il.Emit(OpCodes.Box, method.ReturnType);
                }
            }
            else
            {
                // Void methods return null, so the delegate always has an object result.
                il.Emit(OpCodes.Ldnull);
            }

            il.Emit(OpCodes.Ret);

            return (GenericMethodCaller) dynamicCaller.CreateDelegate(typeof(GenericMethodCaller));
        }
    }
}
