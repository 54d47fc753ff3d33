/*
 * Square metre area unit, ratio 1, the unit the other area ratios are scaled from.
 */
namespace WelmeLio.Core.UnitOfMeasure.AreaUnit
{
	//-----------------------------------------------------------------
	public class SquareMeters : DoubleUnitBase, IAreaUnit
	{
		protected override double BaseUnitRatio
		{
			get
			{
				return (1);
			}
		}
	}
}
