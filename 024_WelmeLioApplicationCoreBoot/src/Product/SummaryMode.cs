/*
 * Names a product's summary mode; None is zero, so it is the default value.
 */
namespace WelmeLio.ApplicationCore.Boot.Product
{
    public enum SummaryMode
    {
        None = 0,
        Free = 1,
        Lite = 2,
        Evaluation = 3,
        Full = 4
    }
}
