// The start: does NinjaTrader's part and no more. It reads bars in NinjaTrader's text import format
// (yyyyMMdd HHmmss;open;high;low;close;volume, daily bars, the instrument named by the file name),
// runs the named script on them and prints what it prints, then its plot values or its trades.
using System;
using System.Globalization;
using System.IO;
using NinjaTrader.Data;
using NinjaTrader.NinjaScript;
using NinjaTrader.NinjaScript.Indicators;
using NinjaTrader.NinjaScript.Strategies;

if (args.Length != 2)
{
	Console.WriteLine("usage: Start SELRABEXTrendStrat|SELRABEXTrendInd|SELRABEXLog BARFILE");
	return 2;
}

Bars bars = new Bars(Path.GetFileName(args[1]).Split('.')[0], 0.01, new BarsPeriod { BarsPeriodType = BarsPeriodType.Day, Value = 1 });
foreach (string line in File.ReadLines(args[1]))
{
	string[] fields = line.Split(';');
	if (fields.Length < 6)
		continue;
	double Field(int index) => double.Parse(fields[index], CultureInfo.InvariantCulture);
	bars.Add(DateTime.ParseExact(fields[0], "yyyyMMdd HHmmss", CultureInfo.InvariantCulture), Field(1), Field(2), Field(3), Field(4), Field(5));
}

NinjaScriptBase script;
try
{
	script = args[0] switch
	{
		"SELRABEXTrendStrat" => new SELRABEXTrendStrat(),
		"SELRABEXTrendInd" => new SELRABEXTrendInd(),
		"SELRABEXLog" => new SELRABEXLog(),
		_ => throw new ArgumentException("no such script: " + args[0]),
	};
}
catch (Exception e)
{
	Console.WriteLine("Error creating " + args[0] + ": " + e.GetType().Name + ": " + e.Message);
	return 1;
}

if (!NinjaScriptRunner.Run(script, bars))
	return 1;

if (script is Strategy strategy)
{
	foreach (var trade in strategy.Trades)
		Console.WriteLine($"{trade.MarketPosition} {trade.Quantity} {trade.EntryTime:yyyy-MM-dd} @ {trade.EntryPrice} -> {trade.ExitTime:yyyy-MM-dd} @ {trade.ExitPrice} ({trade.ExitName})");
	Console.WriteLine($"Position: {strategy.Position.MarketPosition} {strategy.Position.Quantity} @ {strategy.Position.AveragePrice}");
}
else
{
	Indicator indicator = (Indicator)script;
	for (int barsAgo = bars.Count - 1; barsAgo >= 0; barsAgo--)
		Console.WriteLine($"{indicator.Time[barsAgo]:yyyy-MM-dd} {indicator.Value[barsAgo]}");
}
return 0;
