// This namespace holds Drawing tools in this folder and is required. Do not change it. 
namespace NinjaTrader.NinjaScript.DrawingTools
{
	/// <summary>
	/// Adds no members, so every behavior and setting comes from PriceLevel.
	/// </summary>
	public class TrendLevel : PriceLevel
	{
	}
}
