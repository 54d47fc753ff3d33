using WelmeLio.Core.Text.SerialObject.Shared.Model;
using System;

namespace WelmeLio.Core.Text.SerialObject.Shared.Interface;

/// <summary>
/// Define an abstract method for resolving types - so that the tree loader can dump warnings...
/// or in the incorrect case if we have a type which we have changed we might want to anonymously fixup the tree on the fly
/// (perhaps a bit custom and that should be part of your user implementation)
/// </summary>
public interface ITypeResolver
{
    /// <summary>
    /// Resolves the type for the arguments given, which allows types that were renamed or moved to
    /// be mapped.
    /// </summary>
    Type Resolve(TypeResolveArgs args);
}
