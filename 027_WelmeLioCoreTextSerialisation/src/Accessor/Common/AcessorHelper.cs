/*
 * Maps a member's ValueCode to a concrete collection type and creates that collection so items can
 * be read into it. GetContainerType only names the type. CreateContainer also builds the instance,
 * and for Dictionary, List and Container members that aren't creatable it stores the new
 * collection on the owner through the value accessor. Both methods use the same ValueCode-to-type
 * mapping, so a change to one belongs in the other. Any ValueCode outside the container kinds
 * gives null from both.
 */
using WelmeLio.Core.Text.Serialisation.Accessor.Interface;
using System;
using System.Collections;
using System.Collections.Generic;

namespace WelmeLio.Core.Text.Serialisation.Accessor.Common
{
    public static class AcessorHelper
    {
        /// <summary>
        /// Gives null for any accessor that isn't an IObjectAccessor, such as a container accessor;
        /// otherwise the lookup is left to that accessor's indexer.
        /// </summary>
        public static IValueAccessor GetValueAccessor(IAccessor accessor, string strName)
        {
            IObjectAccessor objAccessor = accessor as IObjectAccessor;

            if (objAccessor != null)
            {
                return objAccessor[strName];
            }
            return null;
        }

        /// <summary>
        /// Returns the declared type itself for arrays and for creatable dictionaries or lists, and
        /// a concrete generic type otherwise. Example: a non-creatable Dictionary member with
        /// Generics [string, int] gives Dictionary&lt;string, int&gt;. MakeGenericType throws if
        /// Generics doesn't hold exactly two types for Dictionary or one for List.
        /// </summary>
        public static Type GetContainerType(TypeMeta typeMeta)
        {
            if (typeMeta is null) return null;

            Type containerType = null;

            switch (typeMeta.ValueType)
            {
                case ValueCode.Array:
                    containerType = typeMeta.Type;
                    break;

                case ValueCode.Dictionary:
                    if (typeMeta.IsCreateable)
                    {
                        containerType = typeMeta.Type;
                    }
                    else
                    {
                        containerType = typeof(Dictionary<,>).MakeGenericType(typeMeta.Generics);
                    }
                    break;

                case ValueCode.DictionaryString:
                    containerType = typeof(System.Collections.Specialized.StringDictionary);
                    break;

                case ValueCode.DictionaryNameValue:
                    containerType = typeof(System.Collections.Specialized.NameValueCollection);
                    break;

                case ValueCode.List:
                case ValueCode.Container:
                    if (typeMeta.IsCreateable)
                    {
                        containerType = typeMeta.Type;
                    }
                    else
                    {
                        containerType = typeof(List<>).MakeGenericType(typeMeta.Generics);
                    }
                    break;
            }

            return containerType;
        }

        /// <summary>
        /// A read-only member gets null. Array members get a fresh ArrayList and the two
        /// specialised dictionaries get a fresh instance, and none of these is stored on the owner
        /// here. Creatable dictionaries and lists come from EnterValue on the owner.
        /// </summary>
        public static Object CreateContainer(Object objOwner, IValueAccessor valueAccessor)
        {
            Object objContainer = null;

            if (valueAccessor.ReadOnly)
            {
                return null;
            }

            switch (valueAccessor.ReturnType.ValueType)
            {
                case ValueCode.Array:
                    objContainer = new ArrayList();
                    break;

                case ValueCode.Dictionary:
                    if (valueAccessor.ReturnType.IsCreateable)
                    {
                        objContainer = valueAccessor.EnterValue(objOwner);
                    }
                    else
                    {
                        // A non-creatable member type is replaced by the concrete generic type,
                        // built through the cache's accessor for it. It is then written back with
                        // SetValue so the owner holds the same instance that gets filled.
                        Type type = typeof(Dictionary<,>).MakeGenericType(valueAccessor.ReturnType.Generics);
                        objContainer = valueAccessor.Cache.GetAccessor(type).CreateInstance();
                        valueAccessor.SetValue(objOwner, objContainer);
                    }
                    break;

                case ValueCode.DictionaryString:
                    objContainer = new System.Collections.Specialized.StringDictionary();
                        break;

                case ValueCode.DictionaryNameValue:
                    objContainer = new System.Collections.Specialized.NameValueCollection();
                    break;

                case ValueCode.List:
                case ValueCode.Container:
                    if (valueAccessor.ReturnType.IsCreateable)
                    {
                        objContainer = valueAccessor.EnterValue(objOwner);
                    }
                    else
                    {
                        Type type = typeof(List<>).MakeGenericType(valueAccessor.ReturnType.Generics);
                        objContainer = valueAccessor.Cache.GetAccessor(type).CreateInstance();
                        valueAccessor.SetValue(objOwner, objContainer);
                    }
                    break;
            }

            return objContainer;
        }
    }
}
