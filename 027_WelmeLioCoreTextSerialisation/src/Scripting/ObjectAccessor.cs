/*
 * Looks up a public instance property, field or method by name on a fixed Type and reads or
 * invokes it on a given object. Resolve asks Type.FindMembers for candidates, using
 * DelegateToSearchCriteria as the filter, and acts on the first member returned. A method
 * qualifies only when its parameter count equals the expression's argument count and every
 * argument converts to the parameter type with Convert.ChangeType.
 */
using System;
using System.Linq;
using System.Reflection;

namespace WelmeLio.Core.Text.Serialisation.Scripting
{
    public class ObjectAccessor
    {
        public ObjectAccessor(Type tSource)
        {
            _tSource = tSource;
        }

        public Type Source { get { return _tSource; } }

        /// <summary>
        /// Returns null when the source is null, when no member matches, or when the matched member
        /// itself gives null; a null expression matches nothing.
        /// </summary>
        public object Resolve(object objSource, ExpressionParser.Expression expressionResolve)
        {
            if (objSource == null)
            {
                return null;
            }

            object objResolved = null;

            // For methods, the search callback also converts the expression's parameters in place
            // to the matched method's types; below they are converted again from their original
            // values for the method that is invoked.
            var original = expressionResolve != null && expressionResolve.Parameters != null
                               ? expressionResolve.Parameters.ToArray()
                               : null;
            var finder = _tSource.FindMembers(MemberTypes.Property | MemberTypes.Field | MemberTypes.Method
                                              , BindingFlags.Public | BindingFlags.Instance
                                              , DelegateToSearchCriteria
                                              , expressionResolve);

            if (finder.Length > 0)
            {
                // Properties are read with an empty index argument array.
                var parameters = new object[] { };

                var prop = finder[0] as PropertyInfo;
                if (prop != null)
                {
                    objResolved = prop.GetValue(objSource, parameters);
                }

                var fld = finder[0] as FieldInfo;
                if (fld != null)
                {
                    objResolved = fld.GetValue(objSource);
                }

                var method = finder[0] as MethodInfo;
                if (method != null)
                {
                    var methodParms = method.GetParameters();
                    for (var intLp = 0; intLp < methodParms.Length; intLp++)
                    {
                        // Each argument is converted from its copy taken before the search; for
                        // example, the string '5' becomes the int 5 for an int parameter.
                        expressionResolve.Parameters[intLp] = Convert.ChangeType(original[intLp], methodParms[intLp].ParameterType);
                    }

                    objResolved = method.Invoke(objSource, expressionResolve.Parameters.ToArray());
                }
            }

            return objResolved;
        }

        /// <summary>
        /// Names are compared exactly and case-sensitively. For a method, a conversion that throws,
        /// such as 'abc' to int, is caught and rejects only that overload; a successful match
        /// writes the converted values back into the expression.
        /// </summary>
        private static bool DelegateToSearchCriteria(MemberInfo objMemberInfo, object objSearch)
        {
            var expression = objSearch as ExpressionParser.Expression;

            if (expression != null && objMemberInfo.Name == expression.MemberName)
            {
                var propertyInfo = objMemberInfo as PropertyInfo;
                if (propertyInfo != null)
                {
                    return true;
                }

                var fieldInfo = objMemberInfo as FieldInfo;
                if (fieldInfo != null)
                {
                    return true;
                }

                var methodInfo = objMemberInfo as MethodInfo;
                if (methodInfo != null)
                {
                    var parmInfos = methodInfo.GetParameters();
                    if (parmInfos.Length == expression.Parameters.Count)
                    {
                        try
                        {
                            // Conversions go into a scratch array first, so a failure partway
                            // through leaves the expression's arguments unchanged.
                            var changed = new object[parmInfos.Length];
                            for (var intLp = 0; intLp < parmInfos.Length; intLp++)
                            {
                                changed[intLp] = Convert.ChangeType(expression.Parameters[intLp], parmInfos[intLp].ParameterType);
                            }

                            for (var intLp = 0; intLp < parmInfos.Length; intLp++)
                            {
                                expression.Parameters[intLp] = changed[intLp];
                            }

                            return true;
                        }
                        catch (Exception)
                        {
                        }
                    }
                }
            }

            return false;
        }

        private readonly Type _tSource;
    }
}
