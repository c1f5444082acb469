// Stand-in for NinjaTrader 8 (the host program), written from the NinjaScript files' own calls:
// the script base with its bars, series and states, and the runner that drives a historical run.
using System;
using System.Collections.Generic;
using NinjaTrader.Data;
using NinjaTrader.Cbi;
using NinjaTrader.NinjaScript.DrawingTools;
using NinjaTrader.NinjaScript.Indicators;
using NinjaTrader.NinjaScript.Strategies;

namespace NinjaTrader.NinjaScript
{
	public enum State { SetDefaults, Configure, DataLoaded, Historical, Realtime, Terminated }

	[AttributeUsage(AttributeTargets.Property)]
	public class NinjaScriptPropertyAttribute : Attribute { }

	public abstract class NinjaScriptBase
	{
		private readonly List<Indicator> indicators = new List<Indicator>();

		public string Name { get; set; }
		public string Description { get; set; }
		public State State { get; private set; }
		public Bars Bars { get; private set; }
		public Instrument Instrument { get { return Bars.Instrument; } }
		public BarsPeriod BarsPeriod { get { return Bars.BarsPeriod; } }
		public double TickSize { get { return Instrument.MasterInstrument.TickSize; } }
		public int[] CurrentBars { get; } = new int[1];
		public int CurrentBar { get { return CurrentBars[0]; } }
		public int BarsInProgress { get { return 0; } }
		public Series<DateTime> Time { get; private set; }
		public Series<double> Open { get; private set; }
		public Series<double> High { get; private set; }
		public Series<double> Low { get; private set; }
		public Series<double> Close { get; private set; }
		public Series<double> Volume { get; private set; }
		public Dictionary<string, Dot> DrawObjects { get; } = new Dictionary<string, Dot>();

		protected virtual void OnStateChange() { }
		protected virtual void OnBarUpdate() { }
		internal virtual void FillOrders() { }

		public void Print(string text) { Console.WriteLine(text); }
		public int ToDay(DateTime time) { return time.Year * 10000 + time.Month * 100 + time.Day; }
		public int ToTime(DateTime time) { return time.Hour * 10000 + time.Minute * 100 + time.Second; }

		// NinjaTrader's vendor licence service: there is none here, so every check is refused.
		protected void VendorLicense(string vendor, string product, string url, string email, string options)
		{
			throw new UnauthorizedAccessException("VendorLicense: no licence for vendor " + vendor + ", product " + product);
		}

		internal void SetState(State state)
		{
			State = state;
			OnStateChange();
		}

		internal void SetBars(Bars bars)
		{
			Bars = bars;
			Time = new Series<DateTime>(this, bars.Times);
			Open = new Series<double>(this, bars.Opens);
			High = new Series<double>(this, bars.Highs);
			Low = new Series<double>(this, bars.Lows);
			Close = new Series<double>(this, bars.Closes);
			Volume = new Series<double>(this, bars.Volumes);
		}

		// Attached indicators get each bar before their caller, so that it reads their current values.
		internal void Update(int bar)
		{
			CurrentBars[0] = bar;
			foreach (Indicator indicator in indicators)
				indicator.Update(bar);
			FillOrders();
			OnBarUpdate();
		}

		// What the generated factories call: defaults, the caller's values and bars, then Configure and DataLoaded.
		protected T AddIndicator<T>(T indicator, Action<T> setValues) where T : Indicator
		{
			indicator.SetState(State.SetDefaults);
			setValues(indicator);
			AttachIndicator(indicator);
			indicator.SetState(State.Configure);
			indicator.SetState(State.DataLoaded);
			return indicator;
		}

		// Gives the indicator this script's bars and each bar's update before this script's.
		protected void AttachIndicator(Indicator indicator)
		{
			indicator.SetBars(Bars);
			indicators.Add(indicator);
		}
	}

	// Values by bars ago: [0] is the current bar of the owner.
	public class Series<T>
	{
		private readonly NinjaScriptBase owner;
		private readonly List<T> values;

		public Series(NinjaScriptBase owner) : this(owner, new List<T>()) { }

		internal Series(NinjaScriptBase owner, List<T> values)
		{
			this.owner = owner;
			this.values = values;
		}

		public T this[int barsAgo]
		{
			get
			{
				int index = owner.CurrentBar - barsAgo;
				return index >= 0 && index < values.Count ? values[index] : default(T);
			}
			set
			{
				int index = owner.CurrentBar - barsAgo;
				while (values.Count <= index)
					values.Add(default(T));
				values[index] = value;
			}
		}
	}

	// Drives a script through a historical run on the given bars, as NinjaTrader does.
	public static class NinjaScriptRunner
	{
		// False when the script stopped on an error; the error is printed and the script gets no further calls.
		public static bool Run(NinjaScriptBase script, Bars bars)
		{
			Strategy strategy = script as Strategy;
			if (strategy != null)
				strategy.Category = Category.Backtest;
			if (!Change(script, State.SetDefaults))
				return false;
			script.SetBars(bars);
			if (!Change(script, State.Configure) || !Change(script, State.DataLoaded) || !Change(script, State.Historical))
				return false;
			for (int bar = 0; bar < bars.Count; bar++)
				if (!Try(script, "OnBarUpdate on bar " + bar, () => script.Update(bar)))
					return false;
			return Change(script, State.Realtime) && Change(script, State.Terminated);
		}

		private static bool Change(NinjaScriptBase script, State state)
		{
			return Try(script, "OnStateChange(" + state + ")", () => script.SetState(state));
		}

		private static bool Try(NinjaScriptBase script, string where, Action call)
		{
			try
			{
				call();
				return true;
			}
			catch (Exception e)
			{
				Console.WriteLine("Error in " + script.GetType().Name + " " + where + ": " + e.GetType().Name + ": " + e.Message);
				return false;
			}
		}
	}
}
