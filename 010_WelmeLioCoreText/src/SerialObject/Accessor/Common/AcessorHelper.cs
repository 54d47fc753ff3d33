/*
 * Helpers for serial-object accessors. GetValueAccessor looks up a named value accessor.
 * GetContainerType maps a TypeMeta's value code to the container type to use. CreateContainer
 * builds a container for a member being filled. The last two follow the same rule: a createable
 * declared type is used as it is, otherwise a Dictionary<,> or List<> is built from the type's
 * generic arguments. Fixed types cover string and name/value dictionaries, and value codes outside
 * the switch give null.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using WelmeLio.Core.Text.SerialObject.Accessor.Interface;
using ValueCode = WelmeLio.Core.Text.Serialisation.Accessor.ValueCode;

namespace WelmeLio.Core.Text.SerialObject.Accessor.Common
{
    public static class AcessorHelper
    {
        public static IValueAccessor GetValueAccessor(IAccessor accessor, string strName)
        {
            // Gives null when the accessor is not an IObjectAccessor.
            return (accessor as IObjectAccessor)?[strName];
        }

        public static Type GetContainerType(TypeMeta typeMeta)
        {
            if (typeMeta == null)
            {
                return null;
            }

            Type Result = null;
            switch (typeMeta.ValueType)
            {
                case ValueCode.Array:
                    // The declared array type itself is returned here, whereas CreateContainer
                    // collects arrays in an ArrayList.
                    Result = typeMeta.Type;
                    break;
                case ValueCode.Dictionary:
                    if (typeMeta.IsCreateable)
                    {
                        Result = typeMeta.Type;
                    }
                    else
                    {
                        // Generics needs exactly two types, key then value. For example, {string,
                        // int} gives Dictionary<string, int>; any other count makes
                        // MakeGenericType throw.
                        Result = typeof(Dictionary<,>).MakeGenericType(typeMeta.Generics);
                    }
                    break;
                case ValueCode.DictionaryString:
                    Result = typeof(StringDictionary);
                    break;
                case ValueCode.DictionaryNameValue:
                    Result = typeof(NameValueCollection);
                    break;
                case ValueCode.List:
                case ValueCode.Container:
                    if (typeMeta.IsCreateable)
                    {
                        Result = typeMeta.Type;
                    }
                    else
                    {
                        // Here Generics needs exactly one type; for example, {int} gives
                        // List<int>.
                        Result = typeof(List<>).MakeGenericType(typeMeta.Generics);
                    }
                    break;
            }

            return Result;
        }

        public static object CreateContainer(object objOwner, IValueAccessor valueAccessor)
        {
            // A read-only member gets no container, and callers receive null.
            if (valueAccessor.ReadOnly)
            {
                return null;
            }

            object Result = null;
            switch (valueAccessor.ReturnType.ValueType)
            {
                case ValueCode.Array:
                    // This ArrayList, and the two fixed dictionary types below, are not assigned
                    // to the owner here, unlike the generic Dictionary and List branches.
                    Result = new ArrayList();
                    break;
                case ValueCode.Dictionary:
                    if (valueAccessor.ReturnType.IsCreateable)
                    {
                        // For a createable type the container comes from EnterValue on the owner
                        // instead of being built and assigned here.
                        Result = valueAccessor.EnterValue(objOwner);
                    }
                    else
                    {
                        Type tContainer = typeof(Dictionary<,>).MakeGenericType(valueAccessor.ReturnType.Generics);
                        // The built type is instantiated through the accessor cache. It is then
                        // stored on the owner, so later reads of the member return this same
                        // instance.
                        Result = valueAccessor.Cache.GetAccessor(tContainer).CreateInstance();
                        valueAccessor.SetValue(objOwner, Result);
                    }
                    break;
                case ValueCode.DictionaryString:
                    Result = new StringDictionary();
                    break;
                case ValueCode.DictionaryNameValue:
                    Result = new NameValueCollection();
                    break;
                case ValueCode.List:
                case ValueCode.Container:
                    if (valueAccessor.ReturnType.IsCreateable)
                    {
                        Result = valueAccessor.EnterValue(objOwner);
                    }
                    else
                    {
                        Type tContainer = typeof(List<>).MakeGenericType(valueAccessor.ReturnType.Generics);
                        Result = valueAccessor.Cache.GetAccessor(tContainer).CreateInstance();
                        valueAccessor.SetValue(objOwner, Result);
                    }
                    break;
            }

            // Value codes not listed in the switch leave Result as null.
            return Result;
        }
    }
}
