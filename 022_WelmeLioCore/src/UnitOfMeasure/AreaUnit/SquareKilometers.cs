/*
 * Square kilometre area unit; a BaseUnitRatio of 0.000001 turns 1 square metre into 0.000001.
 */
namespace WelmeLio.Core.UnitOfMeasure.AreaUnit
{
	//-----------------------------------------------------------------
	public class SquareKilometers : DoubleUnitBase, IAreaUnit
	{
		protected override double BaseUnitRatio
		{
			get
			{
				return (0.000001);
			}
		}
	}
}
