namespace WelmeLio.Core.Extensions
{
    /// <summary>
    /// Combines hash codes in the usual multiply-and-add way: hash * 31 + value hash, with null
    /// counting as 0.
    /// </summary>
    public static class HashCode
    {
        public static int HashObject(this int intHash, object objValue)
        {
            unchecked
            {
                return intHash * 31 + (objValue?.GetHashCode() ?? 0);
            }
        }
    }
}
