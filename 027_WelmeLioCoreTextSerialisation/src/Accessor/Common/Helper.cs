using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using WelmeLio.Core.Text.Serialisation.Accessor.Interface;

namespace WelmeLio.Core.Text.Serialisation.Accessor.Common
{
    /// <summary>
    /// Helper methods used for the accessors
    /// </summary>
    public static class Helper
    {
        /// <summary>
        /// Gets the IValueAccessor based on the name, if you can set and retrieve that value.
        /// If you cannot then returns null
        /// </summary>
        public static IValueAccessor GetValueAccessor(IAccessor accessor, string strName)
        {
            // Only object accessors have named members; any other accessor kind gives null.
            var objectAccessor = accessor as IObjectAccessor;
            if (objectAccessor != null)
            {
                return objectAccessor[strName];
            }

            return null;
        }

        public static Type GetContainerType(TypeMeta typeMeta)
        {
            if (typeMeta == null)
            {
                return null;
            }
            Type typeContainer = null;
            switch (typeMeta.ValueType)
            {
                case ValueCode.Array:
                    typeContainer = typeMeta.Type;
                    break;
                case ValueCode.Dictionary:
                    if (typeMeta.IsCreateable)
                    {
                        typeContainer = typeMeta.Type;
                    }
                    else
                    {
                        // A dictionary type that cannot be created, such as an interface, is
                        // replaced by Dictionary built from its generic arguments, which must be
                        // exactly two types.
                        typeContainer = typeof(Dictionary<,>).MakeGenericType(typeMeta.Generics);
                    }
                    break;
                case ValueCode.DictionaryString:
                    typeContainer = typeof(StringDictionary);
                    break;
                case ValueCode.DictionaryNameValue:
                    typeContainer = typeof(NameValueCollection);
                    break;
                case ValueCode.List:
                case ValueCode.Container:
                    if (typeMeta.IsCreateable)
                    {
                        typeContainer = typeMeta.Type;
                    }
                    else
                    {
                        // A list or container type that cannot be created is replaced by List
                        // built from its generic arguments, which must be exactly one type.
                        typeContainer = typeof(List<>).MakeGenericType(typeMeta.Generics);
                    }
                    break;
            }

            return typeContainer;
        }

        public static object CreateContainer(object objOwner, IValueAccessor valueAccessor)
        {
            // A read-only member returns null so the caller can skip filling it without raising an
            // error.
            if (valueAccessor.ReadOnly)
            {
                // if its readonly and I need to return a value type used for sub propert
                // based stuff then I need to return something, so silently fail (continue without error)
                return null;
            }


            object objRet = null;
            switch (valueAccessor.ReturnType.ValueType)
            {
                // Arrays are gathered into an ArrayList and not set on the owner here, since the
                // final array length is not known until reading ends.
                case ValueCode.Array:
                    objRet = new System.Collections.ArrayList();
                    break;
                case ValueCode.Dictionary:
                    if (valueAccessor.ReturnType.IsCreateable)
                    {
                        // If I can create it I assume I already have it created on my object
                        // if its default null then Ill throw an exception in EnterValue
                        // but then if I dont actually have that happen it doesnt matter
                        objRet = valueAccessor.EnterValue(objOwner);
                    }
                    else
                    {
                        // I cant create the array or list so I just create a randomly format list of this instead!
                        Type listType = typeof(Dictionary<,>).MakeGenericType(valueAccessor.ReturnType.Generics);
                        objRet = valueAccessor.Cache.GetAccessor(listType).CreateInstance();
                        // The new collection is stored on the owner before it is filled, so later
                        // items are added to the instance the owner holds.
                        valueAccessor.SetValue(objOwner, objRet);
                    }
                    break;
                case ValueCode.DictionaryString:
                    // StringDictionary and NameValueCollection are returned without being set on
                    // the owner, so the caller must assign them itself.
                    objRet = new System.Collections.Specialized.StringDictionary();
                    break;
                case ValueCode.DictionaryNameValue:
                    objRet = new System.Collections.Specialized.NameValueCollection();
                    break;
                case ValueCode.List:
                case ValueCode.Container:
                    if (valueAccessor.ReturnType.IsCreateable)
                    {
                        // If I can create it I assume I already have it created on my object
                        // if its default null then Ill throw an exception in EnterValue
                        // but then if I dont actually have that happen it doesnt matter
                        objRet = valueAccessor.EnterValue(objOwner);
                    }
                    else
                    {
                        // I cant create the array or list so I just create a randomly format list of this instead!
                        Type listType = typeof(List<>).MakeGenericType(valueAccessor.ReturnType.Generics);
                        objRet = valueAccessor.Cache.GetAccessor(listType).CreateInstance();
                        valueAccessor.SetValue(objOwner, objRet);

                    }
                    break;
            }

            return objRet;
        }
    }
}
