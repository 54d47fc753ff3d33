using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System;

using WelmeLio.Core.Text.Serialisation.Scripting.Interfaces;
using WelmeLio.Core.Text.Serialisation.Scripting.Parser;
using WelmeLio.Core.Text.Serialisation.Scripting.Resolver;

namespace WelmeLio.Core.Text.Serialisation.Scripting.Specialised
{
    /// <summary>
    /// Resolves dotted tokens against one wrapped object, starting each chain from that object.
    /// </summary>
    public class ObjectTokenResolver : ITokenResolver
    {
        public ObjectTokenResolver()
        {
        }

        public ObjectTokenResolver(object objectSource)
        {
            _objectSource = objectSource;
        }

        public object Source
        {
            get { return _objectSource; }
            set { _objectSource = value; }
        }

        internal ObjectAccessorCollection ObjectAccessors
        {
            get
            {
                if (_objectAccessors == null)
                {
                    _objectAccessors = new ObjectAccessorCollection();
                }
                return _objectAccessors;
            }
        }

        public object ResolveTokenValue(string strName)
        {
            // If we dont have a source, we cant resolve!
            if (_objectSource == null)
            {
                return null;
            }

            var objValue = _objectSource;

            // Arguments resolve against the same source, so a bare argument like "Count" reads the
            // source's property.
            var expressionParser = new ExpressionParser(this);

            // Note: Each member may either be, the name of a resolvable source, or the name of a property or method on the 
            //  QualifiedMember of the previous expression...
            foreach (var expression in expressionParser.ProcessExpression(strName))
            {
                objValue = _ResolveObjectToken(objValue, expression);
                if (objValue == null)
                {
                    // Bale if we don't resolve anything here... no case to continue, as we dont have a context for the next expression...
                    break;
                }
            }

            return objValue;
        }

        public IEnumerable<string> ListTokenNames(System.Predicate<string> predicateFilter)
        {
            // Ensure we have a context source to harvest property names for.
            if (_objectSource != null)
            {
                var stkTree = new Stack<Type>();

                foreach (var pickProp in ScanProperties(string.Empty, _objectSource.GetType(), predicateFilter, stkTree))
                {
                    yield return pickProp;
                }
            }
        }

        /// <summary>
        /// Lists the dotted paths of public, readable-by-type properties, depth first. stkTree
        /// holds the types on the current path and stops cycles such as a Parent property pointing
        /// back to its own type.
        /// </summary>
        internal static IEnumerable<string> ScanProperties(string strPath, Type typeSource, Predicate<string> predicateFilter, Stack<Type> stkTree)
        {
            stkTree.Push(typeSource);

            var properties = typeSource.GetProperties();

            foreach (var loopProp in properties)
            {
                var typePropType = loopProp.PropertyType;
                var strPropPath = strPath;
                if (strPropPath.Length > 0)
                {
                    strPropPath += ".";
                }
                strPropPath += loopProp.Name;

                if (typePropType.IsPublic || typePropType.IsNestedPublic)
                {
                    // "Item" is the default name of an indexer, which needs arguments and cannot
                    // be read as a plain token.
                    if (loopProp.Name != "Item")
                    {
                        // Consider, if we have a filter, we need the entire property tree, but are only interested in each leaf node...
                        //  As such, object properties are always expanded, and a leaf only passes if there is no filter, or the filter requests this specific item...
                        if (predicateFilter == null || Type.GetTypeCode(typePropType) == TypeCode.Object || predicateFilter(strPropPath))
                        {
                            switch (Type.GetTypeCode(typePropType))
                            {
                                // Non-primitive types such as classes and structs are expanded
                                // into their own properties rather than listed; strings, numbers
                                // and dates are leaves.
                                case TypeCode.Object:
                                    {
                                        // If we've already seen this type, go to the next one...
                                        if (_IsRecursive(stkTree, typePropType))
                                        {
                                            // The type is not pushed when skipped, so the same
                                            // type may still appear on other branches, but never
                                            // within itself.
                                            continue;
                                        }

                                        foreach (var strName in ScanProperties(strPropPath, typePropType, predicateFilter, stkTree))
                                        {
                                            yield return strName;
                                        }
                                    }
                                    break;

                                case TypeCode.Empty:
                                case TypeCode.DBNull:
                                    break;

                                default:
                                    yield return strPropPath;
                                    break;
                            }
                        }
                    }
                }
            }

            // Pops only after the enumeration runs to the end; a caller that stops early leaves
            // the stack unbalanced, so each listing starts with a new stack.
            stkTree.Pop();
        }

        private object _ResolveObjectToken(object objAnchor, ExpressionParser.Expression expressionResolve)
        {
            object objResolved = null;

            if (objAnchor == null)
            {
                // Start a "new" expression, so lets lookup against the source...
                objResolved = ObjectAccessors[_objectSource.GetType()].Resolve(_objectSource, expressionResolve);
            }
            else
            {
                // Look in object for resolving token...
                objResolved = ObjectAccessors[objAnchor.GetType()].Resolve(objAnchor, expressionResolve);
            }

            return objResolved;
        }

        private static bool _IsRecursive(IEnumerable<Type> stkTree, Type typeCheck)
        {
            return stkTree.Any(typeTree => typeTree == typeCheck);
        }

        private ObjectAccessorCollection _objectAccessors;
        private object _objectSource;
    }

    /// <summary>
    /// Resolves tokens against any T passed per call. Its parser has no resolver, so bare arguments
    /// stay text and are only converted to the parameter types.
    /// </summary>
    public class TypedObjectTokenResolver<T>
    {
        public TypedObjectTokenResolver()
        {
        }

        public Type TypeSource
        {
            get { return typeof (T); }
        }

        internal ObjectAccessorCollection ObjectAccessors
        {
            get
            {
                if (_objectAccessors == null)
                {
                    _objectAccessors = new ObjectAccessorCollection();
                }
                return _objectAccessors;
            }
        }

        public object ResolveTokenValue(T tSource, string strName)
        {
            // If we dont have a source, we cant resolve!
            if (tSource == null)
            {
                return null;
            }

            object objValue = tSource;

            var expressionParser = new ExpressionParser(null);

            // Note: Each member may either be, the name of a resolvable source, or the name of a property or method on the 
            //  QualifiedMember of the previous expression...
            foreach (var expression in expressionParser.ProcessExpression(strName))
            {
                objValue = _ResolveObjectToken(objValue, expression);
                if (objValue == null)
                {
                    // Bale if we don't resolve anything here... no case to continue, as we dont have a context for the next expression...
                    break;
                }
            }

            return objValue;
        }

        public IEnumerable<string> ListTokenNames(Predicate<string> predicateFilter)
        {
            var stkTree = new Stack<Type>();

            foreach (var pickProp in ObjectTokenResolver.ScanProperties(string.Empty, typeof(T), predicateFilter, stkTree))
            {
                yield return pickProp;
            }
        }

        private object _ResolveObjectToken(object objAnchor, ExpressionParser.Expression expressionResolve)
        {
            return ObjectAccessors[objAnchor.GetType()].Resolve(objAnchor, expressionResolve);
        }

        private ObjectAccessorCollection _objectAccessors;
    }
}
