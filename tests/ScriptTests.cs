/*
 * Runs the scripts through NinjaScriptRunner on generated daily bars and checks what they print,
 * what trades they leave and what the log writes to disk.
 */
using System;
using System.IO;
using NinjaTrader.Cbi;
using NinjaTrader.Data;
using NinjaTrader.NinjaScript;
using NinjaTrader.NinjaScript.Indicators;
using NinjaTrader.NinjaScript.Strategies;
using Xunit;

public class ScriptTests
{
	/// <summary>
	/// Bar n opens at 10+n, reaches a high of 12+n and a low of 9+n, and closes at 11+n, with
	/// volume 1000 and bars one day apart; for example, bar 1 gives 11,13,10,12.
	/// </summary>
	private static Bars DailyBars(string instrument, int count)
	{
		Bars bars = new Bars(instrument, 0.25, new BarsPeriod { BarsPeriodType = BarsPeriodType.Day, Value = 1 });
		for (int bar = 0; bar < count; bar++)
			bars.Add(new DateTime(2026, 1, 5).AddDays(bar), 10 + bar, 12 + bar, 9 + bar, 11 + bar, 1000);
		return bars;
	}

	[Fact]
	public void StrategyStopsAtTheSelrabexLicenceWithoutTrading()
	{
		SELRABEXTrendStrat strategy = new SELRABEXTrendStrat();
		StringWriter output = new StringWriter();
		TextWriter console = Console.Out;
		// The console is redirected so that the printed errors can be asserted, and the finally
		// block restores it even if Run throws.
		Console.SetOut(output);
		bool finished;
		try
		{
			finished = NinjaScriptRunner.Run(strategy, DailyBars("ES", 5));
		}
		finally
		{
			Console.SetOut(console);
		}

		// Run returns false once the licence check throws, and the runner prints that error to the
		// captured output.
		Assert.False(finished);
		Assert.Contains("Trend Thread=", output.ToString());
		Assert.Contains("no licence for vendor SELRABEX, product SELRABEXTrend", output.ToString());
		Assert.Empty(strategy.Trades);
		Assert.Equal(MarketPosition.Flat, strategy.Position.MarketPosition);
	}

	// Uses its log as SELRABEXTrendStrat does. The log is attached without SetDefaults, whose AddPlot(Brushes.Cyan) needs WPF.
	private class LogCaller : Indicator
	{
		public readonly SELRABEXLog Log = new SELRABEXLog { LogType = 2, strategyName = "ScriptTests_ES" };

		protected override void OnStateChange()
		{
			if (State == State.DataLoaded)
				AttachIndicator(Log);
		}

		protected override void OnBarUpdate()
		{
			if (!Log.getBarsReady())
			{
				Log.addMsg("Pos,Grade,");
				Log.setBarsReady(true);
			}
			else
				Log.addMsg("Flat," + Log.Value[0] + ",");
		}
	}

	[Fact]
	public void LogWritesHeaderThenBarLinesAndANewRunReplacesIt()
	{
		// This is the file the log writes under the Personal folder and today's date; the finally
		// block deletes it so that no later run starts with it.
		string logFile = Environment.GetFolderPath(Environment.SpecialFolder.Personal) + "\\NinjaTrader 8\\Logs\\"
			+ DateTime.Now.ToString("yyyy-MM-dd") + "\\ScriptTests_ES_Daily.csv";
		try
		{
			Assert.True(NinjaScriptRunner.Run(new LogCaller(), DailyBars("ES", 2)));
			// The lines from the two-bar run do not appear in the expected file, so this three-bar
			// run must replace the earlier file rather than append to it.
			Assert.True(NinjaScriptRunner.Run(new LogCaller(), DailyBars("ES", 3)));

			Assert.Equal(new[]
			{
				"BarNbr,      Date,    Time,Open,High,Low,Close,Volume,Pos,Grade,",
				"2,2026-01-06,00:00:00,11,13,10,12,1000,Flat,2,",
				"3,2026-01-07,00:00:00,12,14,11,13,1000,Flat,3,",
			}, File.ReadAllLines(logFile));
		}
		finally
		{
			File.Delete(logFile);
		}
	}
}
