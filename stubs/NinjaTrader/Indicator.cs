// Stand-in for NinjaTrader 8 (the host program): the indicator base and the drawing tools that the NinjaScript files use.
// Its brushes are made only when a script asks for them: WPF does not run here.
using System.Collections.Generic;
using System.Windows.Media;
using NinjaTrader.Gui;

namespace NinjaTrader.NinjaScript.Indicators
{
	public partial class Indicator : NinjaScriptBase
	{
		private Series<Brush> barBrushes, candleOutlineBrushes;
		private Series<Brush>[] plotBrushes;

		public bool IsOverlay { get; set; }
		public bool IsSuspendedWhileInactive { get; set; }
		public List<Series<double>> Values { get; } = new List<Series<double>>();

		public Series<double> Value
		{
			get
			{
				if (Values.Count == 0)
					Values.Add(new Series<double>(this));
				return Values[0];
			}
		}

		public Series<Brush> BarBrushes { get { return barBrushes ?? (barBrushes = new Series<Brush>(this)); } }
		public Series<Brush> CandleOutlineBrushes { get { return candleOutlineBrushes ?? (candleOutlineBrushes = new Series<Brush>(this)); } }

		public Series<Brush>[] PlotBrushes
		{
			get
			{
				if (plotBrushes == null)
				{
					plotBrushes = new Series<Brush>[Values.Count];
					for (int plot = 0; plot < plotBrushes.Length; plot++)
						plotBrushes[plot] = new Series<Brush>(this);
				}
				return plotBrushes;
			}
		}

		protected void AddPlot(Stroke stroke, PlotStyle plotStyle, string name) { Values.Add(new Series<double>(this)); }
		protected void AddPlot(Brush brush, string name) { Values.Add(new Series<double>(this)); }
	}
}

namespace NinjaTrader.NinjaScript.DrawingTools
{
	public class PriceLevel { }

	public class Dot
	{
		public string Tag { get; set; }
		public int Bar { get; set; }
		public double Price { get; set; }
		public Brush Brush { get; set; }
	}

	public static class Draw
	{
		// The owner keeps its drawings by tag; a new one with the same tag replaces the old.
		public static Dot Dot(NinjaScriptBase owner, string tag, bool isAutoScale, int barsAgo, double y, Brush brush)
		{
			Dot dot = new Dot { Tag = tag, Bar = owner.CurrentBar - barsAgo, Price = y, Brush = brush };
			owner.DrawObjects[tag] = dot;
			return dot;
		}
	}
}
