// Stand-in for NinjaTrader 8 (the host program): bars, the Gui types and the namespaces that the NinjaScript files import.
using System;
using System.Collections.Generic;
using System.Windows.Media;
using NinjaTrader.Cbi;

namespace NinjaTrader.Data
{
	public enum BarsPeriodType { Tick, Minute, Day, Week, Month }

	public class BarsPeriod
	{
		public BarsPeriodType BarsPeriodType { get; set; }
		public int Value { get; set; }
	}

	// One instrument's bars, oldest first.
	public class Bars
	{
		internal readonly List<DateTime> Times = new List<DateTime>();
		internal readonly List<double> Opens = new List<double>(), Highs = new List<double>(), Lows = new List<double>(),
			Closes = new List<double>(), Volumes = new List<double>();

		public Bars(string instrumentName, double tickSize, BarsPeriod barsPeriod)
		{
			Instrument.MasterInstrument.Name = instrumentName;
			Instrument.MasterInstrument.TickSize = tickSize;
			BarsPeriod = barsPeriod;
		}

		public Instrument Instrument { get; } = new Instrument();
		public BarsPeriod BarsPeriod { get; }
		public int Count { get { return Times.Count; } }

		public void Add(DateTime time, double open, double high, double low, double close, double volume)
		{
			Times.Add(time);
			Opens.Add(open);
			Highs.Add(high);
			Lows.Add(low);
			Closes.Add(close);
			Volumes.Add(volume);
		}
	}
}

namespace NinjaTrader.Gui
{
	public enum PlotStyle { Bar }

	public class Stroke
	{
		public Stroke(Brush brush, float width)
		{
			Brush = brush;
			Width = width;
		}

		public Brush Brush { get; }
		public float Width { get; }
	}

	public static class Serialize
	{
		public static string BrushToString(Brush brush) { return brush.ToString(); }
		public static Brush StringToBrush(string value) { return (Brush)new BrushConverter().ConvertFromString(value); }
	}
}

namespace NinjaTrader.Custom
{
	// The resources that the [Display] attributes name; NinjaTrader's property grid reads them, nothing here does.
	public class Resource { }
}

// Namespaces that the NinjaScript files import and use nothing from.
namespace NinjaTrader.Core { internal static class NamespaceMarker { } }
namespace NinjaTrader.Core.FloatingPoint { internal static class NamespaceMarker { } }
namespace NinjaTrader.Gui.Chart { internal static class NamespaceMarker { } }
namespace NinjaTrader.Gui.SuperDom { internal static class NamespaceMarker { } }
