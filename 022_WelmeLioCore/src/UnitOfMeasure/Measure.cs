namespace WelmeLio.Core.UnitOfMeasure
{
    public static class Measure
    {
        /// <summary>
        /// Two base values closer than this are equal.
        /// </summary>
        public const double Tolerance = 0.0000001;
    }
}
