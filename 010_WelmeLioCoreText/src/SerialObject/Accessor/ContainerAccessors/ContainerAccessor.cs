/*
 * Base for accessors that read and fill collection objects through compiled delegates. On
 * construction it looks up the container's TypeMeta and scans the type for an instance Count
 * property, Add methods and the get_Item indexer getter. It then picks the Add overload whose
 * parameter types fit; that parameter's type becomes ItemType, or object when none fits. Delegates
 * for construction, Count, the indexer and Add are compiled on first use and cached in fields.
 * Subclasses decide how many parameters Add takes and how items are added.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

using WelmeLio.Core.Text.SerialObject.Accessor.Common;
using WelmeLio.Core.Text.SerialObject.Accessor.Interface;

namespace WelmeLio.Core.Text.SerialObject.Accessor.ContainerAccessors
{
    public abstract class ContainerAccessor : IContainerAccessor
    {
        private readonly ObjectAccessorCache _objectAccessorCache;
        private readonly TypeMeta _typeMetaList;
        /// <summary>
        /// Set during construction; it falls back to the object TypeMeta, so it is never null
        /// afterwards.
        /// </summary>
        private TypeMeta _typeMetaItem;
        private PropertyInfo _propertyInfoCount;
        private MethodInfo _methodInfoItem;
        private MethodInfo _methodInfoAdd;

        private Compiled.CreateObject _createContainer;
        private Compiled.CreateObject _createObject;

        private Compiled.GenericGetter _getterCount;

        private Compiled.GenericMethodCaller _getItem;
        private Compiled.GenericMethodCaller _addItem;

        public ObjectAccessorCache Cache => this._objectAccessorCache;

        public TypeMeta ListType => this._typeMetaList;
        public TypeMeta ItemType => this._typeMetaItem;

        /// <summary>
        /// InitialiseAccessors runs inside this constructor and calls the overrides of
        /// NumberAddParameters and ProcessAddParameters, so those overrides must not depend on
        /// anything set in a derived constructor body.
        /// </summary>
        protected ContainerAccessor(ObjectAccessorCache objectAccessorCache, Type typeList)
        {
            this._objectAccessorCache = objectAccessorCache;
            this._typeMetaList = this._objectAccessorCache.MetaCache[typeList];

            this.InitialiseAccessors();
        }

        public object CreateInstance()
        {
            if (this._createContainer == null)
            {
                this._createContainer =
                    Compiled.CreateConstructor(this._typeMetaList.Type) ?? Compiled.EmptyContructor;
            }

            return this._createContainer();
        }

        public object CreateItemInstance()
        {
            if (this._createObject == null)
            {
                this._createObject =
                    Compiled.CreateConstructor(this._typeMetaItem.Type) ?? Compiled.EmptyContructor;
            }

            return this._createObject();
        }

        public int Count(object objContainer)
        {
            if (this._getterCount == null)
            {
                this._getterCount = Compiled.CreateGetMethod(this._typeMetaList.Type, this._propertyInfoCount)
                                    ?? Compiled.EmptyGetter;
            }

            // When the type has no public Count getter this is EmptyGetter, whose null result
            // becomes 0 below.
            object count = this._getterCount(objContainer);

            return count == null ? 0 : (int) count;
        }

        public virtual IEnumerable<object> FetchItems(object objContainer)
        {
            // Returns null, not an empty sequence, for containers that are not IEnumerable.
            return objContainer is IEnumerable enumerable ? enumerable.Cast<object>() : null;
        }


        protected abstract int NumberAddParameters { get; }

        protected Compiled.GenericMethodCaller ItemCaller
        {
            get
            {
                if (this._getItem == null)
                {
                    this._getItem =
                        Compiled.CreateMethodCaller(this._methodInfoItem) ?? Compiled.EmptyMethodCaller;
                }

                return this._getItem;
            }
        }

        protected Compiled.GenericMethodCaller AddCaller
        {
            get
            {
                if (this._addItem == null)
                {
                    this._addItem = Compiled.CreateMethodCaller(this._methodInfoAdd) ?? Compiled.EmptyMethodCaller;
                }

                return this._addItem;
            }
        }

        public abstract void Add(object objContainer, object objValue);

        /// <summary>
        /// Checks the Add parameter at position NumberAddParameters - 1. For a generic List of int
        /// with Add(int), position 0 is compared with the TypeMeta's generic type at 0; a match
        /// makes int the item type, and a mismatch returns null to reject the overload.
        /// </summary>
        protected virtual TypeMeta ProcessAddParameters(ParameterInfo[] aParamInfos)
        {
            int ixPos = this.NumberAddParameters - 1;

            ParameterInfo info = aParamInfos[ixPos];
            bool bFound = true;

            if (this._typeMetaList.IsGeneric)
            {
                bFound = this._typeMetaList.GetGenericType(ixPos) == info.ParameterType;
            }

            return bFound ? this.Cache.MetaCache[info.ParameterType] : null;
        }

        private void InitialiseAccessors()
        {
            // Both public and non-public instance members are searched; DelegateToSearchCriteria
            // keeps only Count, Add and get_Item.
            MemberInfo[] aMembersLocated =
                this._typeMetaList.Type.FindMembers(
                    MemberTypes.Method | MemberTypes.Property
                  , BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, this.DelegateToSearchCriteria
                  , null);
            List<MethodInfo> lstOverLoads = null;
            foreach (MemberInfo memberInfo in aMembersLocated)
            {
                PropertyInfo propertyInfo = memberInfo as PropertyInfo;
                if (propertyInfo != null)
                {
                    // If several Count properties or get_Item methods are found, the last one seen
                    // is kept.
                    if (propertyInfo.Name == "Count")
                    {
                        this._propertyInfoCount = propertyInfo;
                    }
                }
                else
                {
                    MethodInfo methodInfo = memberInfo as MethodInfo;
                    if (methodInfo != null)
                    {
                        switch (methodInfo.Name)
                        {
                            case "Add":
                                // Add overloads with the wrong number of parameters are skipped
                                // before any type checks.
                                if (methodInfo.GetParameters().Length != this.NumberAddParameters)
                                {
                                    continue;
                                }

                                if (lstOverLoads == null)
                                {
                                    lstOverLoads = new List<MethodInfo>();
                                }

                                lstOverLoads.Add(methodInfo);

                                break;
                            case "get_Item":
                                this._methodInfoItem = methodInfo;
                                break;
                            default:
                                continue;
                        }
                    }
                }
            }

            if (lstOverLoads != null)
            {
                foreach (MethodInfo overload in lstOverLoads)
                {
                    ParameterInfo[] aParamInfos = overload.GetParameters();
                    // The first overload accepted by ProcessAddParameters wins. A rejected
                    // overload leaves null here, which the fallback below then replaces.
                    this._typeMetaItem = this.ProcessAddParameters(aParamInfos);
                    if (this._typeMetaItem != null)
                    {
                        this._methodInfoAdd = overload;
                        break;
                    }
                }
            }

            if (this._typeMetaItem == null)
            {
                this._typeMetaItem = this._objectAccessorCache.MetaCache[typeof(object)];
            }
        }

        private bool DelegateToSearchCriteria(MemberInfo memberInfo, object objSearch)
        {
            if (memberInfo.MemberType == MemberTypes.Property)
            {
                return memberInfo.Name == "Count";
            }

            return memberInfo.MemberType == MemberTypes.Method
                   && (memberInfo.Name == "Add" || memberInfo.Name == "get_Item");
        }
    }
}
