using System;
using System.Collections.Generic;
using System.Reflection;
using WelmeLio.Core.Text.Serialisation.Scripting.Parser;

namespace WelmeLio.Core.Text.Serialisation.Scripting.Resolver
{
    /// <summary>
    /// Resolves one member of a type by reflection, caching the type's members on first use.
    /// Non-public members are reachable too.
    /// </summary>
    public class ObjectAccessor
    {
        // Constants
        private const BindingFlags MemberFlags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
        // Variables
        private readonly Type _tSource;
        private Dictionary<string, PropertyInfo> _properties;
        private Dictionary<string, FieldInfo> _fields;
        private Dictionary<string, List<MethodInfo>> _methods;
        // Constructors
        public ObjectAccessor(Type tSource)
        {
            _tSource = tSource;
        }
        // Properties
        public Type Source
        {
            get
            {
                return _tSource;
            }
        }
        // Methods
        public object Resolve(object objSource, ExpressionParser.Expression expressionResolve)
        {
            if (objSource == null || expressionResolve == null)
            {
                return null;
            }
            // Fetch properties and methods.
            EnsureMembers();
            // Properties win over fields of the same name, and both over a parameterless method of
            // that name.
            if (expressionResolve.Parameters.Count == 0)
            {
                // No parameters can mean this is a field or property. If not matched, we fall through to the method check.
                PropertyInfo pasPropertySpec;
                if (_properties.TryGetValue(expressionResolve.MemberName, out pasPropertySpec))
                {
                    return pasPropertySpec.GetValue(objSource, null);
                }
                FieldInfo fasFieldSpec;
                if (_fields.TryGetValue(expressionResolve.MemberName, out fasFieldSpec))
                {
                    return fasFieldSpec.GetValue(objSource);
                }
            }
            // Look for method, by name, then by match to parameters. Match any parameter that is matchable. This may mean there is
            // more than one method with the same name (overloads). Invoke the first method that is matchable.
            List<MethodInfo> methodPasList;
            if (!_methods.TryGetValue(expressionResolve.MemberName, out methodPasList))
            {
                // No match.
                return null;
            }
            MethodInfo methodPasMatch = null;
            object[] aobjConvertedParams = null;
            foreach (MethodInfo pasMethodItem in methodPasList)
            {
                // The first exactly matching overload wins immediately; otherwise the first
                // overload reachable by string conversion is kept.
                object[] aobjValues = MatchParameters(pasMethodItem, expressionResolve, true);
                if (aobjValues != null)
                {
                    // an exact match
                    methodPasMatch = pasMethodItem;
                    aobjConvertedParams = aobjValues;
                    break;
                }
                // Once a conversion match is found later overloads are only tried for an exact
                // match.
                if (aobjConvertedParams == null)
                {
                    // maybe a match via conversion
                    aobjConvertedParams = MatchParameters(pasMethodItem, expressionResolve, false);
                    if (aobjConvertedParams != null)
                    {
                        methodPasMatch = pasMethodItem;
                    }
                }
            }
            if (methodPasMatch == null)
            {
                return null;
            }
            // Convert data values
            for (int intParam = 0; intParam < aobjConvertedParams.Length; intParam++)
            {
                expressionResolve.Parameters[intParam] = aobjConvertedParams[intParam];
            }
            return methodPasMatch.Invoke(objSource, aobjConvertedParams);
        }
        // Support functions
        private void EnsureMembers()
        {
            if (_properties != null)
            {
                return;
            }
            // Ordinal comparer makes token member names case sensitive.
            _properties = new Dictionary<string, PropertyInfo>(StringComparer.Ordinal);
            _fields = new Dictionary<string, FieldInfo>(StringComparer.Ordinal);
            _methods = new Dictionary<string, List<MethodInfo>>(StringComparer.Ordinal);
            foreach (var propertyPasWalk in _tSource.GetProperties(MemberFlags))
            {
                // The first member found with a name is kept; later hiding or hidden members of
                // that name are ignored.
                if (!_properties.ContainsKey(propertyPasWalk.Name))
                {
                    // skip duplicates that can happen between base classes and derived.
                    _properties.Add(propertyPasWalk.Name, propertyPasWalk);
                }
            }
            foreach (FieldInfo fieldPasWalk in _tSource.GetFields(MemberFlags))
            {
                if (!_fields.ContainsKey(fieldPasWalk.Name))
                {
                    // skip duplicates that can happen between base classes and derived.
                    _fields.Add(fieldPasWalk.Name, fieldPasWalk);
                }
            }
            foreach (MethodInfo methodPasWalk in _tSource.GetMethods(MemberFlags))
            {
                List<MethodInfo> listMethods;
                if (!_methods.TryGetValue(methodPasWalk.Name, out listMethods))
                {
                    listMethods = new List<MethodInfo>();
                    _methods.Add(methodPasWalk.Name, listMethods);
                }
                listMethods.Add(methodPasWalk);
            }
        }
        private static object[] MatchParameters(MethodInfo methodInfo, ExpressionParser.Expression expressionResolve, bool exactOnly)
        {
            // check parameter count
            ParameterInfo[] aParams = methodInfo.GetParameters();
            // Counts must match exactly; optional parameters and params arrays are not filled in.
            if (aParams.Length != expressionResolve.Parameters.Count)
            {
                return null;
            }
            // prepare output array
            object[] aobjOutput = new object[aParams.Length];
            // Convert data values
            try
            {
                for (int intParam = 0; intParam < aParams.Length; intParam++)
                {
                    object objValue = expressionResolve.Parameters[intParam];
                    Type typDestination = aParams[intParam].ParameterType;
                    // Convert if required.
                    if (objValue == null)
                    {
                        // See if we can set a null to the requested type, or whether this is a non-nullable.
                        // ReSharper disable PossibleNullReferenceException
                        if (typDestination.IsValueType && Nullable.GetUnderlyingType(typDestination) == null)
                        {
                            return null;
                        }
                        // ReSharper restore PossibleNullReferenceException
                        aobjOutput[intParam] = null;
                        continue;
                    }
                    Type typSource = objValue.GetType();
                    if (typDestination == typSource || typDestination.IsAssignableFrom(typSource))
                    {
                        // Types match - no conversion required.
                        aobjOutput[intParam] = objValue;
                        continue;
                    }
                    if (exactOnly)
                    {
                        // The caller wants an exact match, so don't try any conversions.
                        return null;
                    }
                    // Only strings are converted, via Convert.ChangeType, which uses the current
                    // culture for numbers and dates.
                    if (!(objValue is string))
                    {
                        // Don't know how to turn this type into the parameter type.
                        return null;
                    }
                    aobjOutput[intParam] = Convert.ChangeType(objValue, typDestination);
                }
            }
            catch (Exception)
            {
                return null;
            }
            return aobjOutput;
        }
    }
}
