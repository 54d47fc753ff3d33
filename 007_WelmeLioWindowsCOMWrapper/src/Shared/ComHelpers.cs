using System;

namespace WelmeLio.Windows.COMWrapper.Shared;

public static class ComHelpers {
    /// <summary>
    /// Type.GetTypeFromProgID, but null also where the runtime has no COM at all (Mono on Linux
    /// throws instead of returning null), so the availability checks answer "not available".
    /// </summary>
    public static Type GetTypeFromProgID(string progId) {
        try {
            return Type.GetTypeFromProgID(progId);
        }
        catch (NotImplementedException) {
            return null;
        }
        catch (PlatformNotSupportedException) {
            return null;
        }
    }
}
