using System;
using System.Linq.Expressions;

namespace WelmeLio.Core.Common;

/// <summary>
/// Builds compiled delegates for reflection calls that are made repeatedly.
/// </summary>
public static class DynamicCalls
{
    /// <summary>
    /// Returns a delegate that creates an instance of the type through its parameterless
    /// constructor; the type must have one.
    /// </summary>
    public static FastCreateInstanceHandler GetInstanceCreator(Type type)
    {
        var funcCreate = Expression.Lambda<Func<object>>(Expression.Convert(Expression.New(type), typeof(object))).Compile();

        return () => funcCreate();
    }
}
