/*
 * Reflects over a container type once, in the constructor, to find its Count property, its indexer
 * getter and a suitable Add method, then compiles each into a delegate only on first use and
 * caches it. The constructor looks up the list's TypeMeta and runs InitialiseAccessors, which
 * calls the virtual ProcessAddParameters to pick the Add overload and the item type, so derived
 * classes decide the Add shape through NumberAddParameters and that override. Creating, counting,
 * fetching and adding all go through lazily filled delegate fields, which fall back to the
 * Compiled empty delegates when a factory returns null.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using static WelmeLio.Core.Text.Serialisation.Accessor.Common.Compiled;
using WelmeLio.Core.Text.Serialisation.Accessor.Interface;

namespace WelmeLio.Core.Text.Serialisation.Accessor.ContainerAccessors
    {
    /// <summary>
    /// An accessora ble to work with any object that supports IEnumerable and has
    /// a supporting 'Add(Item)' method and 'int Count' property.
    /// </summary>
    public abstract class ContainerAccessor : IContainerAccessor
        {
        #region Private Members and Constructor
        private readonly ObjectAccessorCache _objectAccessorCache;
        private readonly TypeMeta _typeMetaList;
        /// <summary>
        /// Set together with _methodInfoAdd by InitialiseAccessors; it falls back to object's meta
        /// when no Add overload is accepted.
        /// </summary>
        private TypeMeta _typeMetaItem;
        private PropertyInfo _propertyInfoCount;
        private MethodInfo _methodInfoItem = null;
        private MethodInfo _methodInfoAdd = null;
        /// <summary>
        /// These delegate fields start null, and each is built on first use by the member that
        /// reads it and then reused.
        /// </summary>
        private CreateObject _createContainer;
        private CreateObject _createObject;
        private GenericGetter _getterCount;
        private GenericMethodCaller _getItem;
        private GenericMethodCaller _addItem;

        /// <summary>
        /// InitialiseAccessors, and so any ProcessAddParameters override, runs here before a
        /// derived constructor body executes, so an override can rely only on base state such as
        /// ListType and the cache.
        /// </summary>
        protected ContainerAccessor(ObjectAccessorCache objectAccessorCache, Type typeList)
            {
            _objectAccessorCache = objectAccessorCache;
            _typeMetaList = _objectAccessorCache.MetaCache[typeList];
            InitialiseAccessors();
            }
        #endregion // Private Members and Constructor

        #region IContainerAccessor Members
        public ObjectAccessorCache Cache
            { get { return _objectAccessorCache; } }

        public TypeMeta ListType
            { get { return _typeMetaList; } }

        public TypeMeta ItemType
            { get { return _typeMetaItem; } }

        /// <summary>
        /// Returns null, not an empty sequence, when the object is not IEnumerable; otherwise it
        /// returns a deferred Cast&lt;object&gt; view over the container.
        /// </summary>
        public virtual IEnumerable<object> FetchItems(object objContainer)
            {
            // if item can't be cast to generic IEnumerable approach, 
            // then try non-generic enumeration approach / Fetch
            IEnumerable items = objContainer as IEnumerable;
            return items == null ? null : items.Cast<object>();
            }

        public object CreateInstance()
            {
            // The list type's constructor delegate is compiled on the first call and cached; a
            // null from CreateConstructor is replaced by EmptyContructor, so the compile is
            // attempted only once.
            return (_createContainer ?? (_createContainer = Common.Compiled.CreateConstructor(_typeMetaList.Type) ?? EmptyContructor))();
            }

        public object CreateItemInstance()
            {
            // Uses the same lazy pattern for the item type chosen by InitialiseAccessors, which is
            // object when no Add overload matched.
            return (_createObject ?? (_createObject = Common.Compiled.CreateConstructor(_typeMetaItem.Type) ?? EmptyContructor))();
            }

        public int Count(object objContainer)
            {
            // _propertyInfoCount stays null if no property named Count was found; a null delegate
            // from CreateGetMethod becomes EmptyGetter and is cached.
            object o = (_getterCount ??
                (_getterCount = Common.Compiled.CreateGetMethod(_typeMetaList.Type, _propertyInfoCount) ?? EmptyGetter))(objContainer);
            // A null result reads as 0, and any other value is unboxed to int, so a Count of
            // another numeric type throws InvalidCastException.
            return o == null ? 0 : (int)o;
            }

        public abstract void Add(object objContainer, object objValue);
        #endregion // IContainerAccessor Members

        #region Virtual Members
        /// <summary>
        /// The indexer delegate comes from get_Item and is compiled on first use;
        /// DictionaryAccessor passes a key through it, ListAccessor an index.
        /// </summary>
        protected GenericMethodCaller ItemCaller
            { get { return _getItem ?? (_getItem = Common.Compiled.CreateMethodCaller(_methodInfoItem) ?? EmptyMethodCaller); } }

        /// <summary>
        /// The delegate for the Add overload picked by InitialiseAccessors; the derived Add methods
        /// pass one or two arguments to it.
        /// </summary>
        protected GenericMethodCaller AddCaller
            { get { return _addItem ?? (_addItem = Common.Compiled.CreateMethodCaller(_methodInfoAdd) ?? EmptyMethodCaller); } }

        /// <summary>
        /// Checks the last Add parameter, the item, against the container's generic argument at the
        /// same position and returns that parameter's TypeMeta, or null to reject the overload. For
        /// List&lt;int&gt;, NumberAddParameters is 1, the offset 0, GetGenericType(0) is int and
        /// Add(int) matches; for a non-generic ArrayList no check applies, so Add(object) yields
        /// object's meta.
        /// </summary>
        protected virtual TypeMeta ProcessAddParameters(ParameterInfo[] aParamInfos)
            {
            // For a two-parameter Add the offset is 1, the value that follows the key.
            int iOffset = this.NumberAddParameters - 1;

            // Verify the generic type information
            
            bool bConfirmedGeneric = true;
            ParameterInfo paraminfo0 = aParamInfos[iOffset];

            // If the type has fewer generic arguments than the offset needs, GetGenericType
            // returns null, the comparison fails and the overload is rejected.
            if (_typeMetaList.IsGeneric)
                {
                // Verify method is generic
                bConfirmedGeneric = (_typeMetaList.GetGenericType(iOffset) == paraminfo0.ParameterType);
                }
            return bConfirmedGeneric ? Cache.MetaCache[paraminfo0.ParameterType] : null;
            }

        /// <summary>
        /// The derived classes shown return 1 (ListAccessor) and 2 (DictionaryAccessor); the value
        /// filters Add overloads by arity and sets the offset used above.
        /// </summary>
        protected abstract int NumberAddParameters
            { get; }
        #endregion // Virtual Members

        #region Private Members
        /// <summary>
        /// Scans the type's public and non-public instance members once to record Count, get_Item
        /// and the candidate Add methods, then settles the item type.
        /// </summary>
        private void InitialiseAccessors()
            {
            PropertyInfo propertyInfo;
            MethodInfo methodInfo;
            List<MethodInfo> listPotentialAdds = null;

            // Locate supporting parameters and methods
            var search = _typeMetaList.Type.FindMembers(MemberTypes.Property | MemberTypes.Method,
                BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, DelegateToSearchCriteria, null);

            // FindMembers pre-filters through DelegateToSearchCriteria, so only Count properties
            // and Add or get_Item methods reach this loop; explicitly implemented interface
            // members carry qualified names and do not match.
            foreach (MemberInfo memberInfo in search)
                {
                propertyInfo = memberInfo as PropertyInfo;
                if (propertyInfo != null)
                    {
                    if (propertyInfo.Name == "Count")
                        {
                        // If more than one Count property is returned, the last one in search
                        // order wins.
                        _propertyInfoCount = propertyInfo;
                        }
                    continue;
                    }

                methodInfo = memberInfo as MethodInfo;
                if (methodInfo != null)
                    {
                    switch (methodInfo.Name)
                        {
                        case "Add":
                            {
                            // Overloads with a different arity are skipped, so for a ListAccessor
                            // only one-parameter Add methods are kept.
                            if (methodInfo.GetParameters().Length != this.NumberAddParameters)
                                {
                                break;  // end of switch
                                }

                            // The list is created only when a candidate exists, so a null list
                            // below means none was found.
                            if (listPotentialAdds == null)
                                {
                                listPotentialAdds = new List<MethodInfo>();
                                }

                            listPotentialAdds.Add(methodInfo);
                            break;  // end of switch
                            }
                        case "get_Item":
                            {
                            // With several indexers, such as one taking a string as well as one
                            // taking an int, the last one seen is kept whatever its parameter
                            // type.
                            _methodInfoItem = methodInfo;
                            break;  // end of switch
                            }
                        default:
                            {
                            break;  // end of switch
                            }
                        }
                    }
                }

            // Select the best candadite for add
            if (listPotentialAdds != null)
                {
                // Candidates are tried in the order reflection returned them, and the first one
                // ProcessAddParameters accepts fixes both the Add method and the item type.
                foreach (MethodInfo methodInfoAdd in listPotentialAdds)
                    {
                    var paramInfos = methodInfoAdd.GetParameters();

                    _typeMetaItem = ProcessAddParameters(paramInfos);
                    if (_typeMetaItem != null)
                        {
                        _methodInfoAdd = methodInfoAdd;
                        break;
                        }
                    }
                }

            // With no accepted Add, the item type defaults to object and _methodInfoAdd stays
            // null.
            if (_typeMetaItem == null)
                {
                _typeMetaItem = _objectAccessorCache.MetaCache[typeof(object)];
                }
            }

        /// <summary>
        /// Matches the property Count and the methods Add and get_Item, get_Item being the
        /// compiler's name for an indexer getter.
        /// </summary>
        private bool DelegateToSearchCriteria(MemberInfo memberInfo, object objSearch)
            {
            if (memberInfo.MemberType == MemberTypes.Property)
                {
                return (memberInfo.Name == "Count");
                }
            if (memberInfo.MemberType == MemberTypes.Method)
                {
                return (memberInfo.Name == "Add" || memberInfo.Name == "get_Item");
                }
            return false;
            }
        #endregion // Private Members
        }
    }
