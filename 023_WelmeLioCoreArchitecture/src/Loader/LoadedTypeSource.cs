/*
 * Selects whether types are looked up in the current assembly or across all loaded assemblies.
 */
namespace WelmeLio.Core.Architecture.Loader
{
    public enum LoadedTypeSource
    {
        CurrentAssembly = 0,
        LoadedAssemblies=1
    }
}
