namespace WelmeLio.Core.Extensions
{
    public static class NumberExtensions
    {
        /// <summary>
        /// True when the value lies between min and max, both included.
        /// </summary>
        public static bool IsWithin(this double value, double min, double max)
        {
            return value >= min && value <= max;
        }
    }
}
