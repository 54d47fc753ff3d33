/*
 * Square centimetre area unit; a BaseUnitRatio of 10000 turns 1 square metre into 10000.
 */
namespace WelmeLio.Core.UnitOfMeasure.AreaUnit
{
	//-----------------------------------------------------------------
	public class SquareCentimeters : DoubleUnitBase, IAreaUnit
	{
		protected override double BaseUnitRatio
		{
			get
			{
				return (10000);
			}
		}
	}
}
