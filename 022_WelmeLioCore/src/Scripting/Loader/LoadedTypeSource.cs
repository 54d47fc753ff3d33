/*
 * Names two places a loaded type may come from: the current assembly or the loaded assemblies.
 */
namespace WelmeLio.Core.Scripting.Loader
{
    public enum LoadedTypeSource
    {
        CurrentAssembly     = 0,
        LoadedAssemblies    = 1,
    }
}
