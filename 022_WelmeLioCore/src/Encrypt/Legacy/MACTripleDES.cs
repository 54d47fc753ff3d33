namespace WelmeLio.Core.Encrypt.Legacy
{
    /// <summary>
    /// Triple-DES MAC (CBC, zero padding) of the framework, under the name the callers use.
    /// </summary>
    public class MACTripleDES : System.Security.Cryptography.MACTripleDES
    {
        public MACTripleDES(byte[] rgbKey) : base(rgbKey)
        {
        }
    }
}
