/*
 * Holds an immutable rotation basis, rotation value and retry count for proxies.
 */
using WelmeLio.Core.WEB.ProxyManager.Constant;
namespace WelmeLio.Core.WEB.ProxyManager.Model
{
  public class ProxyPolicy
  {
    /// <summary>
    /// Simple basis with zeros, which IsNullOrEmpty reports as empty.
    /// </summary>
    public static ProxyPolicy Empty = new ProxyPolicy();
    private readonly int _retryCount;
    private readonly RotationType _rotationType;
    private readonly int _rotationValue;

    private ProxyPolicy()
    {
      _rotationType = RotationType.Simple;
      _rotationValue = 0;
      _retryCount = 0;
    }

    public ProxyPolicy(RotationType proxyLocation, int rotationValue)
      : this(proxyLocation, rotationValue, 0)
    {
    }

    public ProxyPolicy(RotationType proxyLocation, int rotationValue, int retryCount)
    {
      _rotationType = proxyLocation;
      _rotationValue = rotationValue;
      _retryCount = retryCount;
    }

    public RotationType RotationBasis
    {
      get { return _rotationType; }
    }

    public int RotationValue
    {
      get { return _rotationValue; }
    }

    public int RetryCount
    {
      get { return _retryCount; }
    }

    /// <summary>
    /// Returns true for null, a Simple basis, or a value below 1. For example, a non-Simple basis
    /// with value 0 still counts as empty.
    /// </summary>
    public static bool IsNullOrEmpty(ProxyPolicy proxyConfig)
    {
      if (proxyConfig == null)
        return true;
      if (RotationType.Simple == proxyConfig._rotationType)
        return true;
      if (proxyConfig._rotationValue < 1)
        return true;

      return false;
    }
  }
}
