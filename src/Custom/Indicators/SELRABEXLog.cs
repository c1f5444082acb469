#region Using declarations
using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Windows.Media;
using System.IO;
using NinjaTrader.Core;
using NinjaTrader.Cbi;
using NinjaTrader.Gui;
using NinjaTrader.Gui.Chart;
using NinjaTrader.Gui.SuperDom;
using NinjaTrader.NinjaScript;
using NinjaTrader.Data;
using NinjaTrader.Core.FloatingPoint;
using NinjaTrader.NinjaScript.DrawingTools;
#endregion


//This namespace holds Indicators in this folder and is required. Do not change it. 
namespace NinjaTrader.NinjaScript.Indicators
{
	/* SELRABEXLog Indicator
	    Plots the bar number and writes log lines for a calling strategy
    */
	public class SELRABEXLog : Indicator
	{
		/// <summary>
		/// When true, every log row is also printed to the output window as well as written to the
		/// file.
		/// </summary>
		public bool			bShowMsg = false;						// Send message to control screen (expensive) - to help diagnose one bar
		private bool 		bBarsReady = false;

		protected override void OnStateChange()
		{
			if (State == State.SetDefaults)
			{
				Name = "SELRABEXBarNumber";
				Description = Name;
				IsOverlay = false;
				IsSuspendedWhileInactive = true;
				LogType = 10;								// Export to log file what we need. Start with what we need
				strategyName = "Strategy";					// Put in calling Strategy name, but the TF will be added
			
 				AddPlot(Brushes.Cyan, Name);
			}
		}
		protected override void OnBarUpdate()
		{
			if (BarsInProgress != 0) 			{return;}			// No action if not the primary bars
			{
				// CurrentBars[0] starts at 0, so the plot reads 1 on the first bar. This matches
				// the Bar# numbering used by getBarInfo.
				int nBarNbr = 1 + CurrentBars[0];
				Value[0] = nBarNbr;
			}
		}	// OnBarUpdate()
		public void setBarsReady(bool bOnOff)		
		{
			bBarsReady = bOnOff;
		}
		public bool getBarsReady(	)		
		{
			return bBarsReady;
		}
		/// <summary>
		/// ToDay packs the date as a yyyyMMdd integer.
		/// </summary>
		public int getBarDate()
		{
			return ToDay(Time[0]);
		}
		public int getNowYYYMMDD()
		{
			DateTime dtNow = DateTime.Now;
			return ToDay(dtNow);
		}
		/// <summary>
		/// ToTime packs the time as HHmmss, e.g. 14:05:30 gives 140530.
		/// </summary>
		public int getNowHHMMSS()
		{
			DateTime dtNow = DateTime.Now;
			return ToTime(dtNow);
		}
		public int getBoolInt(bool bOnOff)
		{
			if (bOnOff) {return 1;}
			return 0;
		}
		public double convPrice2Ticks(double fPrc)
		{
			double fH = Bars.Instrument.MasterInstrument.TickSize;
			// Rounds to the nearest whole tick: 10.13 with a 0.25 tick is 40.52, which gives 41.
			// The result is an int value returned as a double.
			int nTicks = (int)Math.Round(fPrc / fH);		// How many ticks in this price
			return nTicks;
		}
		public double convTicks2Price(double fTicks)
		{
			double fH = Bars.Instrument.MasterInstrument.TickSize;
			return  fTicks * fH;
		}
		public int RGB2Int(int red, int green, int blue)		// Convert red green blue to int
		{
			// Packs the colour as 0xRRGGBB: (255,128,0) gives 16711680 + 32768 + 0 = 16744448.
			// Components are not range checked, so a value over 255 carries into the next byte.
			return blue + (green * 256) + (red * 65536); 		// Convert red green blue to int
		}
		public string getTimeFrame()							// Return a time frame
		{
			// The result becomes part of the log file name. A 5-minute series gives "Intra0005"
			// and a 500-tick series gives "Tick000500". Two instances with the same strategyName
			// and time frame write the same file.
			if (BarsPeriod.BarsPeriodType == BarsPeriodType.Minute)
			{	return "Intra" + BarsPeriod.Value.ToString("D4");}
			if (BarsPeriod.BarsPeriodType == BarsPeriodType.Day)
			{	return "Daily";}
			if (BarsPeriod.BarsPeriodType == BarsPeriodType.Week)
			{	return "Weekly";}
			if (BarsPeriod.BarsPeriodType == BarsPeriodType.Month)
			{	return "Monthly";}
			if (BarsPeriod.BarsPeriodType == BarsPeriodType.Tick)
			{	return "Tick" + BarsPeriod.Value.ToString("D6");}
			return "Misc" + BarsPeriod.Value.ToString("D6");
		}	// getTimeFrame()	
		public int getBarType()							// Return unit of bar Is the bar time or tick
		{
			// Codes run 0 to 4, with 99 for any other period type. The trend indicator passes this
			// code to the native call.
			if (BarsPeriod.BarsPeriodType == BarsPeriodType.Tick)
			{	return 0;}
			if (BarsPeriod.BarsPeriodType == BarsPeriodType.Minute)
			{	return 1;}
			if (BarsPeriod.BarsPeriodType == BarsPeriodType.Day)
			{	return 2;}
			if (BarsPeriod.BarsPeriodType == BarsPeriodType.Week)
			{	return 3;}
			if (BarsPeriod.BarsPeriodType == BarsPeriodType.Month)
			{	return 4;}
			return 99;									// What the devil is it
		}	// getBarType()	
		public void addMsg(string strMsg) 	// Print a message on the control screen and log file
		{
			// The path is built once per instance, on the first message, as Documents\NinjaTrader
			// 8\Logs\<yyyy-MM-dd>\<strategyName>_<timeframe>.csv. A run that passes midnight keeps
			// writing into the first day's folder.
			if (logFile.Length < 1)
			{
	     		string strDataDir = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
				string strDate = DateTime.Now.ToString("yyyy-MM-dd");
				strDataDir = strDataDir + "\\NinjaTrader 8\\Logs\\" + strDate + "\\";
			
				if (!System.IO.File.Exists(strDataDir)) 		// not many daily
				{	System.IO.Directory.CreateDirectory(strDataDir);}

				logFile = strDataDir + strategyName + "_" + getTimeFrame() + ".csv";
 	         	Print(string.Format("Starting Log in: {0}",logFile));	
			}
			bool bNewRun = false;
			// Only the header call, made before setBarsReady(true), can delete the old file or
			// mark a new run. Once bars are ready, rows are always appended.
			if ((!bBarsReady) && (System.IO.File.Exists(logFile)))
			{	if (bDeleteLog)								// Delete the last log
				{System.IO.File.Delete(logFile);	}
				else
				{	bNewRun = true;}
			}
			// The file is opened and closed for each line. This is slow, but every line is on disk
			// before the call returns.
			var writer = File.AppendText(logFile);
			if (writer != null)
			{
				if (bNewRun) {  writer.WriteLine("New Run"); }
	

				string strMsg2 = "";
		
				// Data rows get the getBarInfo(LogType) prefix. The header row instead gets the
				// matching leading column names.
				if (bBarsReady) {strMsg2 = getBarInfo(LogType) + strMsg;}
				else
				{
					if (LogType >= 2) 
						{strMsg2 = "BarNbr,      Date,    Time,Open,High,Low,Close,Volume," + strMsg;} 
					else 
						{strMsg2 = "BarNbr,      Date,    Time," + strMsg;}
				}
	          	if (bShowMsg) {Print(strMsg2);}
				writer.WriteLine(strMsg2);
	        	writer.Close();
	    	}
	 	}	// addMsg
		public string addVal(string strLog, double fVal)
		{
		  // Each value ends with a comma, so chained calls build one CSV row, e.g. addVal2("",
		  // 1.5, 2) gives "1.5,2,".
		  strLog += string.Format("{0},",  fVal);
		  return strLog;
		}
		public string addVal2(string strLog, double fVal1, double fVal2)
		{
		  strLog += string.Format("{0},{1},",  fVal1, fVal2);
		  return strLog;
		}
		public string addVal3(string strLog, double fVal1, double fVal2, double fVal3)
		{
		  strLog += string.Format("{0},{1},{2},",  fVal1, fVal2, fVal3);
		  return strLog;
		}
		public string addVal4(string strLog, double fVal1, double fVal2, double fVal3, double fVal4)
		{
		  strLog += string.Format("{0},{1},{2},{3},",  fVal1, fVal2, fVal3, fVal4);
		  return strLog;
		}
		/// <summary>
		/// Type 1 gives "n,date,time,". Type 2 adds O,H,L,C,V and a trailing comma. Type 3 gives
		/// "Bar#n date,time: " and type 4 adds OHLCV before the colon. Any other value gives the
		/// Bar# form with no suffix.
		/// </summary>
		public string getBarInfo(int nType) 	// Added of level of info in the log files Nbr,Date, time, OHLC, Volume
		{
		  // Uses CurrentBar of the series now updating, not CurrentBars[0] as OnBarUpdate does.
		  int		nBarNbr = 1 + CurrentBar;
		  string	strInfo = nBarNbr + "," + Time[0].ToString("yyyy-MM-dd,HH:mm:ss,");
		  
		  if (nType == 1) {return strInfo;}
		
		  string	strInfo2 = string.Format("{0},{1},{2},{3},{4}",Open[0], High[0], Low[0],Close[0],Volume[0]);
		  if (nType == 2) {return strInfo + strInfo2 + ",";}

		  strInfo = "Bar#" + nBarNbr + " " + Time[0].ToString("yyyy-MM-dd,HH:mm:ss");
		  if (nType == 3) {return strInfo + ": ";}

		  if (nType == 4) {return strInfo + " " + strInfo2 + ": ";}

		  return strInfo;
		}	// getBarInfo()
		#region Properties
		[ NinjaScriptProperty]
		[Range(1, int.MaxValue)]
		[Display(ResourceType = typeof(NinjaTrader.Custom.Resource), Name = "LogType", GroupName = "NinjaScriptParameters", Order = 0)]
		public int LogType 
		{ get; set; }
		#endregion
		public string		strategyName = "Strategy";
		/// <summary>
		/// With the default true, each run starts a fresh file instead of appending after a "New
		/// Run" line.
		/// </summary>
		public bool 		bDeleteLog = true;						// Delete the file, becouse each strategy should have one file
		private string logFile = "";
	} // public class SELRABEXLog
} // namespace NinjaTrader.NinjaScript.Indicators
namespace NinjaTrader.NinjaScript.DrawingTools
{
	internal enum RegionHighlightMode
	{
		Time,
		Price,
	}
	[TypeConverter("NinjaTrader.Custom.ResourceEnumConverter")]
	public enum TextPosition
	{
		BottomLeft,
		BottomRight,
		Center,
		TopLeft,
		TopRight,
	}
} // namespace NinjaTrader.NinjaScript.DrawingTools

#region NinjaScript generated code. Neither change nor remove.

namespace NinjaTrader.NinjaScript.Indicators
{
	public partial class Indicator
	{
		public SELRABEXLog SELRABEXLog(int LogType)
		{
			return AddIndicator(new SELRABEXLog(), indicator => indicator.LogType = LogType);
		}
	}
}

namespace NinjaTrader.NinjaScript.Strategies
{
	public partial class Strategy
	{
		public Indicators.SELRABEXLog SELRABEXLog(int LogType)
		{
			return AddIndicator(new Indicators.SELRABEXLog(), indicator => indicator.LogType = LogType);
		}
	}
}

#endregion
