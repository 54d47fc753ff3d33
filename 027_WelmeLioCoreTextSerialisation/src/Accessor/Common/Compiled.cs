/*
 * Builds small IL methods at run time with DynamicMethod, so objects can be constructed, fields
 * and properties read or written, and methods invoked through untyped delegates. Each builder
 * takes a Type or member info and returns a delegate, or null when the needed constructor,
 * accessor or method is missing. The Empty delegates ignore their input and return null. Struct
 * members are reached by unboxing into a local copy, so the setters return a reboxed copy that the
 * caller must keep. The method caller instead works on the boxed value in place.
 */
using System;
using System.Reflection;
using System.Reflection.Emit;

namespace WelmeLio.Core.Text.Serialisation.Accessor.Common
{
    public static class Compiled
    {
        /// <summary>
        /// Each of these ignores its arguments and returns null; being public static fields without
        /// readonly, they can be reassigned.
        /// </summary>
        public static CreateObject EmptyContructor = () => { return null; };
        public static GenericSetter EmptySetter = (target, value) => { return null; };
        public static GenericGetter EmptyGetter = (source) => { return null; };
        public static GenericMethodCaller EmptyMethodCaller = (target, args) => { return null; };

        public delegate object CreateObject();
        public delegate object GenericGetter(object source);
        /// <summary>
        /// Returns the target after setting: the same object for classes, or a new box holding the
        /// changed copy for structs, so callers must keep the result.
        /// </summary>
        public delegate object GenericSetter(object target, object value);
        public delegate object GenericMethodCaller(Object target, params Object[] args);

        /// <summary>
        /// A class needs a parameterless instance constructor, public or not, or null is returned.
        /// The dynamic method is owned by the type and skips visibility checks, so a private
        /// constructor can be called.
        /// </summary>
        public static CreateObject CreateConstructor(Type objtype)
        {
            ConstructorInfo constructorInfo;

            if (objtype.IsClass)
            {
                constructorInfo = objtype?.GetConstructor(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null, Type.EmptyTypes, null);

                if (constructorInfo == null)
                {
                    return null;
                }

                DynamicMethod method = new DynamicMethod("ctor" + objtype.Name, objtype, null, objtype, true);
                ILGenerator generator = method.GetILGenerator();

                generator.Emit(OpCodes.Newobj, constructorInfo);
                generator.Emit(OpCodes.Ret);

                return (CreateObject)method.CreateDelegate(typeof(CreateObject));
            }
            else
            {
                // For non-classes no constructor runs: Initobj zeroes a local of the type and the
                // local is boxed, so every field holds its default value. Ldloc_0 refers to that
                // local because it is the only one declared.
                DynamicMethod createMethod = new DynamicMethod("ctor" + objtype.Name, typeof(object), null, objtype, true);
                ILGenerator generator = createMethod.GetILGenerator();
                LocalBuilder memberBuilder = generator.DeclareLocal(objtype, false);

                generator.Emit(OpCodes.Ldloca_S, memberBuilder);
                generator.Emit(OpCodes.Initobj, objtype);
                generator.Emit(OpCodes.Ldloc_0);
                generator.Emit(OpCodes.Box, objtype);
                generator.Emit(OpCodes.Ret);

                return (CreateObject)createMethod.CreateDelegate(typeof(CreateObject));
            }
        }

        /// <summary>
        /// A null value for a value-typed field makes Unbox_Any throw NullReferenceException, and a
        /// value of the wrong type throws InvalidCastException.
        /// </summary>
        public static GenericSetter CreateSetField(Type type, FieldInfo fieldInfo)
        {
            DynamicMethod setterMethod = new DynamicMethod("set" + fieldInfo.Name, typeof(object), new Type[] { typeof(object), typeof(object) }, type);
            ILGenerator generator = setterMethod.GetILGenerator();

            // Example: for a boxed struct with field X of 1, setting X to 5 unboxes a copy into
            // the local and stores 5 through its address. It then returns a new box with X of 5,
            // while the passed box still holds 1.
            if (!type.IsClass) // structs
            {
                var structLocal = generator.DeclareLocal(type);
                generator.Emit(OpCodes.Ldarg_0);
                generator.Emit(OpCodes.Unbox_Any, type);
                generator.Emit(OpCodes.Stloc_0);
                generator.Emit(OpCodes.Ldloca_S, structLocal);
                generator.Emit(OpCodes.Ldarg_1);
                if (fieldInfo.FieldType.IsClass) generator.Emit(OpCodes.Castclass, fieldInfo.FieldType);
                else generator.Emit(OpCodes.Unbox_Any, fieldInfo.FieldType);
                generator.Emit(OpCodes.Stfld, fieldInfo);
                generator.Emit(OpCodes.Ldloc_0);
                generator.Emit(OpCodes.Box, type);
            }
            else
            {
                generator.Emit(OpCodes.Ldarg_0);
                generator.Emit(OpCodes.Ldarg_1);
                // Reference-typed values are cast to the field type and value-typed values unboxed.
                if (fieldInfo.FieldType.IsValueType) generator.Emit(OpCodes.Unbox_Any, fieldInfo.FieldType);
                else generator.Emit(OpCodes.Castclass, fieldInfo.FieldType);
                generator.Emit(OpCodes.Stfld, fieldInfo);
                // A class is changed in place, so the target itself is returned.
                generator.Emit(OpCodes.Ldarg_0);
            }

            generator.Emit(OpCodes.Ret);

            return (GenericSetter)setterMethod.CreateDelegate(typeof(GenericSetter));
        }

        /// <summary>
        /// Looks for a setter of any visibility. When there is none, it retries with the public
        /// property of the same name on the declaring type, and it returns null when neither has a
        /// setter.
        /// </summary>
        public static GenericSetter CreateSetMethod(Type type, PropertyInfo propertyInfo)
        {
            MethodInfo setMethod;

            setMethod = propertyInfo.GetSetMethod(true);

            if (setMethod == null)
            {
                // From here the declaring type, not the passed type, owns the dynamic method and
                // decides the struct or class path below.
                type = propertyInfo.DeclaringType;
                setMethod = type?.GetProperty(propertyInfo.Name)?.GetSetMethod(true);
            }

            if (setMethod == null)
            {
                return (null);
            }

            DynamicMethod setterMethod = new DynamicMethod("set" + propertyInfo.Name, typeof(object), new Type[] { typeof(object), typeof(object) }, type);
            ILGenerator generator = setterMethod.GetILGenerator();

            if (!type.IsClass) // structs
            {
                var structLocal = generator.DeclareLocal(type);
                generator.Emit(OpCodes.Ldarg_0);
                generator.Emit(OpCodes.Unbox_Any, type);
                generator.Emit(OpCodes.Stloc_0);
                generator.Emit(OpCodes.Ldloca_S, structLocal);
                generator.Emit(OpCodes.Ldarg_1);
                if (propertyInfo.PropertyType.IsClass)
                {
                    generator.Emit(OpCodes.Castclass, propertyInfo.PropertyType);
                }
                else 
                {
                    generator.Emit(OpCodes.Unbox_Any, propertyInfo.PropertyType);
                }
                // Call runs the setter on the local copy's address; the copy is then reboxed and
                // returned, as in CreateSetField.
                generator.EmitCall(OpCodes.Call, setMethod, null);
                generator.Emit(OpCodes.Ldloc_0);
                generator.Emit(OpCodes.Box, type);
            }
            else
            {
                generator.Emit(OpCodes.Ldarg_0);
                // The target is cast to the declaring type before the setter is called; a target
                // of another type throws InvalidCastException.
                generator.Emit(OpCodes.Castclass, propertyInfo.DeclaringType);
                generator.Emit(OpCodes.Ldarg_1);
                if (propertyInfo.PropertyType.IsClass)
                {
                    generator.Emit(OpCodes.Castclass, propertyInfo.PropertyType);
                }
                else
                {
                    generator.Emit(OpCodes.Unbox_Any, propertyInfo.PropertyType);
                }
                generator.EmitCall(OpCodes.Callvirt, setMethod, null);
                generator.Emit(OpCodes.Ldarg_0);
            }

            generator.Emit(OpCodes.Ret);

            return (GenericSetter)setterMethod.CreateDelegate(typeof(GenericSetter));
        }

        /// <summary>
        /// Value-typed fields are boxed before return, and reference-typed fields come back as they
        /// are. For a struct, the field is read from an unboxed local copy.
        /// </summary>
        public static GenericGetter CreateGetField(Type type, FieldInfo fieldInfo)
        {
            DynamicMethod getterMethod = new DynamicMethod("get" + fieldInfo.Name, typeof(object), new Type[] { typeof(object) }, type);
            ILGenerator generator = getterMethod.GetILGenerator();

            if (!type.IsClass) // structs
            {
                var structLocal = generator.DeclareLocal(type);
                generator.Emit(OpCodes.Ldarg_0);
                generator.Emit(OpCodes.Unbox_Any, type);
                generator.Emit(OpCodes.Stloc_0);
                generator.Emit(OpCodes.Ldloca_S, structLocal);
                generator.Emit(OpCodes.Ldfld, fieldInfo);

                if (fieldInfo.FieldType.IsValueType)
                {
                    generator.Emit(OpCodes.Box, fieldInfo.FieldType);
                }
            }
            else
            {
                generator.Emit(OpCodes.Ldarg_0);
                generator.Emit(OpCodes.Ldfld, fieldInfo);

                if (fieldInfo.FieldType.IsValueType)
                {
                    generator.Emit(OpCodes.Box, fieldInfo.FieldType);
                }
            }

            generator.Emit(OpCodes.Ret);

            return (GenericGetter)getterMethod.CreateDelegate(typeof(GenericGetter));
        }

        /// <summary>
        /// Only a public getter is used, whereas CreateSetMethod accepts non-public setters; a
        /// property without a public getter gives null.
        /// </summary>
        public static GenericGetter CreateGetMethod(Type type, PropertyInfo propertyInfo)
        {
            MethodInfo getMethod;

            getMethod = propertyInfo.GetGetMethod();
            if (getMethod == null)
            {
                return (null);
            }

            DynamicMethod getterMethod = new DynamicMethod("get" + propertyInfo.Name, typeof(object), new Type[] { typeof(object) }, type);
            ILGenerator generator = getterMethod.GetILGenerator();

            if (!type.IsClass) // structs
            {
                var structLocal = generator.DeclareLocal(type);
                generator.Emit(OpCodes.Ldarg_0);
                generator.Emit(OpCodes.Unbox_Any, type);
                generator.Emit(OpCodes.Stloc_0);
                generator.Emit(OpCodes.Ldloca_S, structLocal);
                // Call rather than Callvirt is used on the struct copy's address, since struct
                // methods can't be overridden.
                generator.EmitCall(OpCodes.Call, getMethod, null);

                if (propertyInfo.PropertyType.IsValueType)
                {
                    generator.Emit(OpCodes.Box, propertyInfo.PropertyType);
                }
            }
            else
            {
                generator.Emit(OpCodes.Ldarg_0);
                generator.Emit(OpCodes.Castclass, propertyInfo.DeclaringType);
                generator.EmitCall(OpCodes.Callvirt, getMethod, null);

                if (propertyInfo.PropertyType.IsValueType)
                {
                    generator.Emit(OpCodes.Box, propertyInfo.PropertyType);
                }
            }

            generator.Emit(OpCodes.Ret);

            return (GenericGetter)getterMethod.CreateDelegate(typeof(GenericGetter));
        }

        /// <summary>
        /// Returns null for a null method. The delegate checks that args has exactly as many
        /// elements as the method has parameters: for two parameters and three args it throws
        /// TargetParameterCountException, and a null args array fails at Ldlen with
        /// NullReferenceException.
        /// </summary>
        public static GenericMethodCaller CreateMethodCaller(MethodInfo method)
        {
            ParameterInfo[] parameters;
            int intCount;

            Type[] exec_signature = new Type[2]
            {
                typeof(object),
                typeof(object[]),
            };

            if (method == null)
            {
                return (null);
            }

            parameters = method.GetParameters();
            intCount = parameters.Length;

            // The dynamic method is owned by the delegate type and skips visibility checks, so
            // non-public methods can be called.
            DynamicMethod callerMethod = new DynamicMethod("call" + method.Name, typeof(object), exec_signature, typeof(GenericMethodCaller), true);
            ILGenerator gen = callerMethod.GetILGenerator();

            Label labelOK = gen.DefineLabel();

            gen.Emit(OpCodes.Ldarg_1);
            gen.Emit(OpCodes.Ldlen);
            gen.Emit(OpCodes.Ldc_I4, intCount);
            gen.Emit(OpCodes.Beq, labelOK);

            gen.Emit(OpCodes.Newobj, typeof(TargetParameterCountException).GetConstructor(Type.EmptyTypes));
            gen.Emit(OpCodes.Throw);
        
            gen.MarkLabel(labelOK);

            // Static methods get no target loaded, so the target argument is ignored for them.
            if (!method.IsStatic)
            {
                gen.Emit(OpCodes.Ldarg_0);
                // A struct target is unboxed to a pointer into its box.
                if (method.DeclaringType.IsValueType)
                {
                    // Because Unbox points into the box, a mutating struct method changes the
                    // boxed value itself, unlike the setters above, which work on a copy.
                    gen.Emit(OpCodes.Unbox, method.DeclaringType);
                }
            }

            for (int index = 0; index < intCount; index++)
            {
                // Each argument is loaded from the array by index, then unboxed for a value-typed
                // parameter or cast for a reference parameter. A null passed for a value-typed
                // parameter therefore throws NullReferenceException.
                gen.Emit(OpCodes.Ldarg_1);
                gen.Emit(OpCodes.Ldc_I4, index);
                gen.Emit(OpCodes.Ldelem_Ref);

                Type type = parameters[index].ParameterType;

                if (type.IsValueType)
                {
                    gen.Emit(OpCodes.Unbox_Any, type);
                }
                else if (!type.IsByRef)
                {
                    gen.Emit(OpCodes.Castclass, type);
                }
            }

            // Final or non-virtual methods, and methods of structs, are called directly; others go
            // through Callvirt so that overrides run.
            if (method.IsFinal || !method.IsVirtual || method.DeclaringType.IsValueType)
            {
                gen.Emit(OpCodes.Call, method);
            }
            else
            {
                gen.Emit(OpCodes.Callvirt, method);
            }

            // Void methods return null, and value-typed results are boxed to fit the object return
            // type.
            if (method.ReturnType != typeof(void))
            {
                if (method.ReturnType.IsValueType)
                {
                    gen.Emit(OpCodes.Box, method.ReturnType);
                }
            }
            else
            {
                gen.Emit(OpCodes.Ldnull);
            }

            gen.Emit(OpCodes.Ret);
            
            return (GenericMethodCaller)callerMethod.CreateDelegate(typeof(GenericMethodCaller));
    }
    }
}
