/*
 * Feeds each primary-series bar, with the lookback, smoothing, step and colour settings, into the
 * native SELRABEX_UT routine and plots the result as a coloured bar histogram in its own panel.
 * OnStateChange sets defaults, copies the verbose level in Configure, and builds the symbol key
 * and log in DataLoaded, all of which OnBarUpdate needs before its first native call. Each bar
 * fills fixed even slots of arrValIn, makes the call, then reads the plot value and a packed
 * 0xRRGGBB colour back from arrValIn. The verbose level gates colouring (zero or above) and CSV
 * logging (above zero).
 */
#region Using declarations
using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Xml.Serialization;
using NinjaTrader.Cbi;
using NinjaTrader.Data;

using NinjaTrader.NinjaScript.DrawingTools;
using NinjaTrader.Gui;
using NinjaTrader.Gui.Chart;
#endregion

// This namespace holds Indicators in this folder and is required. Do not change it. 
namespace NinjaTrader.NinjaScript.Indicators
{
    /// <summary>
    /// SELRABEX Trend.
    /// </summary>
	public class SELRABEXTrendInd : Indicator
	{
		/// <summary>
		/// Created in DataLoaded from LogType; OnBarUpdate also reads the bar type and a
		/// header-written flag from it.
		/// </summary>
		private SELRABEXLog log;
		private int LogType;

		private int nVerboseUse;
		private bool bIsBacktest;
		
		/// <summary>
		/// Colours packed as 0xRRGGBB by Color2Int and sent to the native routine in slots 34, 36
		/// and 38.
		/// </summary>
		private uint	nColorUp;
		private uint	nColorNeutral;
		private uint	nColorDown;
		private string strSym;
		
		/// <summary>
		/// The first argument is marshalled as single-byte ANSI text; this class ignores the
		/// returned integer.
		/// </summary>
		[DllImport("SELRABEX_UT64.dll", CharSet = CharSet.Ansi)]
        public static extern Int32 SELRABEX_UT(string text, float[] arrValIn, byte[] arrValOut);

		/// <summary>
		/// Only even indices 0 to 40 are written here; after the call, slots 100 to 124 are read
		/// back from this same array.
		/// </summary>
		private float[] arrValIn = new float[200];						// Array to hold codeIN, Bar Settings, and Strategy settings 
		private byte[] arrValOut = new byte[1000];						// Array to holds codeout (return values)

		public SELRABEXTrendInd()
		{
			VendorLicense("SELRABEX", "SELRABEXTrend", "www.trend-vendor.example/nt/trend", "support@trend-vendor.example", null);
		}

		protected override void OnStateChange()
		{
			
			// Set Defaults
			if (State == State.SetDefaults)
			{
				Name						= "SELRABEX Trend";
				Description				= Name;
				IsOverlay					= false;
				IsSuspendedWhileInactive	= true;

				UTScope			= 100;
				UTSmooth		= 1;
				UTRecent		= -10;
				UTStep			= 80;
				UTCloseFac		= 100;
				
				ColorUp					= Brushes.Lime;
				ColorNeutral			= Brushes.Yellow;
				ColorDown				= Brushes.Red;
				
				// Frozen brushes are immutable in WPF and can be shared across threads, which the
				// chart rendering requires.
				ColorUp.Freeze();
				ColorNeutral.Freeze();
				ColorDown.Freeze();
				
				nColorUp				= Color2Int(ColorUp);
				nColorNeutral			= Color2Int(ColorNeutral);
				nColorDown				= Color2Int(ColorDown);
				
				bColorBar				= true;
				
				LogType				= 10;
				nVerbosePar			= 0;
				// Defaults to the managed ID of the thread running SetDefaults; it is still
				// editable as a parameter.
				UniqueID				= getThreadID();
				
				AddPlot(new Stroke(Brushes.Green, 4), PlotStyle.Bar, Name);
				
			}
			else if (State == State.Configure)
			{
        	   nVerboseUse	= nVerbosePar;
			   bIsBacktest = false;
			}
			else if (State == State.DataLoaded)
			{
				
				// Instrument name plus "_ID" and UniqueID, passed as the text argument of every
				// native call.
				strSym = Instrument.MasterInstrument.Name + "_ID" + UniqueID;
				
				log					= SELRABEXLog(LogType);
				log.strategyName	= GetType().Name + "_" + this.Instrument.MasterInstrument.Name;
			
			}
		}
		
		private int getThreadID()
		{
			return Thread.CurrentThread.ManagedThreadId;
		}
		
		/// <summary>
		/// Returns 0 for an index outside 0 to 999, otherwise the output byte widened to float.
		/// </summary>
		public float getOut(int idx)
		{
			// Range check and return 
			if( idx <0)			 {return 0;}
			if( idx >= arrValOut.Length)	 {return 0;}
			return arrValOut[idx];
		}

		protected override void OnBarUpdate()
		{
		   // Only the primary series feeds the native routine; updates from added series are
		   // ignored.
		   if(BarsInProgress != 0) return; 
		   
		   // CurrentBars is zero-based, so the first bar is numbered 1.
		   int nBarNbr = CurrentBars[0] + 1;
		
		   double dblReverseTrack = log.Value[0];		   

			string strMsg;
		
		   // The header row and quantity line are written once, after which the log's ready flag
		   // suppresses them.
		   if((nVerboseUse>0) && (!log.getBarsReady()))			// Header
		   {
				log.addMsg("Raw,Same,SumH,SumL,SumC,All,Percent,Grade,RGB,Grade,DirCnt,Dir,Color,");
				log.setBarsReady(true);
				
				strMsg = String.Format("Quantity={0}",1);
				Print(strMsg);
				log.addMsg(strMsg);
		   }		   
		   
		   // SetDefaults packed the default brushes; repacking on the first bar uses the brushes
		   // in effect once properties have been applied.
		   if(nBarNbr == 1)		// First time through
		   {
				nColorUp					= Color2Int(ColorUp);
				nColorNeutral			= Color2Int(ColorNeutral);
				nColorDown				= Color2Int(ColorDown);		   
		   }
		   
		  // ToDay gives yyyyMMdd; subtracting 19000000 keeps the value below 2^24, so the float
		  // holds it exactly.
		  arrValIn[0] = ToDay(Time[0]) - 19000000;
		  // ToTime gives HHmmss, and integer division by 100 leaves HHmm, for example 143000
		  // becomes 1430.
		  arrValIn[2] = ToTime(Time[0])/100;
		  arrValIn[4] = (float) Open[0];
		  arrValIn[6] = (float) High[0];
		  arrValIn[8] = (float) Low[0];
		  arrValIn[10] = (float) Close[0];
		  arrValIn[12] = (float) Volume[0];
		  arrValIn[14] = nBarNbr;
		  
		  arrValIn[16] = BarsPeriod.Value;				// 1-Tick 2-Minute 3-Day 4-Week 5-Month 6-Year 3000=Tick 3001=Second 3002=Volume
		  arrValIn[18] = log.getBarType();				// 0= not set 1-month 2-Week 3-Day 4-60 min 5-30 min 6-15 minutes 7-5 minutes 8-1 minute 9-Second 10-Tick									
	  
		  arrValIn[20] = 610298;						// Author code
		
		  arrValIn[22] = UTScope;						// Lookback length
		  arrValIn[24] = UTSmooth;						// Smooth length
		  arrValIn[26] = 0;								// 1-for backtesting (fills at next open) 0-for real time 
		  if(bIsBacktest)	{arrValIn[26]=1;}
		  
		  arrValIn[28] = UTRecent;						// N Recent bars to exclude
		  arrValIn[30] = UTStep;						// Colors per step
		  arrValIn[32] = log.RGB2Int(0, 0, 0);			// Backgroud RGB

		  arrValIn[34] = nColorUp;						// Color for Up
		  arrValIn[36] = nColorNeutral;					// Color for Netural
		  arrValIn[38] = nColorDown;					// Color for Down

		  arrValIn[40] = UTCloseFac;					// Scale Close adj for step
		  
		  // Must follow the filling of every input slot for this bar, since the call reads the
		  // whole array.
		  SELRABEX_UT(strSym,  arrValIn, arrValOut);
		  
          // The plotted value is read from slot 104 of the input array, not from arrValOut.
          Value[0] = arrValIn[104];
		  
		  
		  // Verbose levels below zero, such as the -1 the strategy passes, skip all colouring.
		  if(nVerboseUse>=0)
		  {
			int lc = (int) arrValIn[116];
			
			// Unpacks 0xRRGGBB; for example 0xFFFF00 gives R 255, G 255, B 0.
			byte R = (byte)((lc >> 16) & 0xFF);
			byte G = (byte)((lc >> 8) & 0xFF);
			byte B = (byte)(lc & 0xFF);
			System.Windows.Media.Color cColor = System.Windows.Media.Color.FromRgb (R, G, B);
			
			Brush  lnColor = new SolidColorBrush(cColor );
			lnColor.Freeze();
			
			if (bColorBar)
			{
				BarBrushes[0]			= lnColor;
				CandleOutlineBrushes[0]	= lnColor;
			}
			
			PlotBrushes[0][0]			= lnColor;
		  }
				   
		  // Thirteen values from slots 100 to 124 are appended in the column order of the header
		  // written above.
		  if(nVerboseUse>0)
		  {
				strMsg = "";

				strMsg = log.addVal4		(strMsg, arrValIn[100], arrValIn[102], arrValIn[104], arrValIn[106]);
				strMsg = log.addVal4		(strMsg, arrValIn[108], arrValIn[110], arrValIn[112], arrValIn[114]);
				strMsg = log.addVal4		(strMsg, arrValIn[116], arrValIn[118], arrValIn[120], arrValIn[122]);
				strMsg = log.addVal			(strMsg, arrValIn[124]);

				log.addMsg(strMsg);
		   }		   		  
		}
		#region Properties
		/// <summary>
		/// Same unpacking as in OnBarUpdate: bits 16 to 23 are red, 8 to 15 green, 0 to 7 blue.
		/// </summary>
		public System.Windows.Media.Color Int2RGB(int rgb)
		{
			byte R = (byte)((rgb >> 16) & 0xFF);
			byte G = (byte)((rgb >> 8) & 0xFF);
			byte B = (byte)(rgb & 0xFF);
			System.Windows.Media.Color cColor = System.Windows.Media.Color.FromRgb (R, G, B);
			return cColor;
		}
		
		/// <summary>
		/// A solid WPF brush prints as "#AARRGGBB"; dropping three characters removes the hash and
		/// alpha, so Lime "#FF00FF00" parses to 0x00FF00.
		/// </summary>
		public uint Color2Int(Brush brush)
        {
       		string hex = brush.ToString().Substring(3);
            uint rgb = uint.Parse(hex, System.Globalization.NumberStyles.HexNumber);
            return rgb;
        }

		[NinjaScriptProperty]
		[Range(1, int.MaxValue)]
		[Display(ResourceType = typeof(Custom.Resource), Name="Lookback", GroupName="NinjaScriptParameters", Order = 101)]
		public int UTScope
		{ get; set; }

		[NinjaScriptProperty]
		[Range(1, int.MaxValue)]
		[Display(ResourceType = typeof(Custom.Resource), Name = "Smooth", GroupName = "NinjaScriptParameters", Order = 102)]
		public int UTSmooth
		{ get; set; }

		/// <summary>
		/// Unlike the other lengths, this one may be negative, down to -100.
		/// </summary>
		[NinjaScriptProperty]
		[Range(-100, int.MaxValue)]
		[Display(ResourceType = typeof(Custom.Resource), Name="Recent", GroupName="NinjaScriptParameters", Order = 103)]
		public int UTRecent
		{ get; set; }		

		[NinjaScriptProperty]
		[Range(1, int.MaxValue)]
		[Display(ResourceType = typeof(Custom.Resource), Name="Step", GroupName="NinjaScriptParameters", Order = 104)]
		public int UTStep
		{ get; set; }
		
		[NinjaScriptProperty]
		[Range(1, int.MaxValue)]
		[Display(ResourceType = typeof(Custom.Resource), Name="CloseFactor", GroupName="NinjaScriptParameters", Order = 105)]
		public int UTCloseFac
		{ get; set; }
		
		
		[NinjaScriptProperty]
		[Display(ResourceType = typeof(Custom.Resource), Name="Color Bar", GroupName="NinjaScriptParameters", Order = 401)]
		public bool bColorBar
		{get; set; }
		
		/// <summary>
		/// Below zero disables colouring and logging, zero colours only, and above zero also writes
		/// CSV rows.
		/// </summary>
		[NinjaScriptProperty]
		[Range(-100, 10)]
		[Display(ResourceType = typeof(Custom.Resource), Name="Verbose Level", GroupName="NinjaScriptParameters", Order = 402)]
		public int nVerbosePar
		{ get; set; }		
		
		[NinjaScriptProperty]
		[Range(0, int.MaxValue)]
		[Display(ResourceType = typeof(Custom.Resource), Name="UniqueID", GroupName="NinjaScriptParameters", Order = 403)]
		public int UniqueID
		{ get; set; }		
		
		[XmlIgnore]
		[Display(ResourceType = typeof(Custom.Resource), Name="Color Up", GroupName="NinjaScriptParameters", Order = 901)]
		public Brush ColorUp
		{ get; set; }

		/// <summary>
		/// Brushes are excluded from XML, so this hidden string property carries each colour
		/// through saved workspaces and templates.
		/// </summary>
		[Browsable(false)]
		public string ColorUpSerialize
		{
			get { return Serialize.BrushToString(ColorUp); }
			set { ColorUp = Serialize.StringToBrush(value); }
		}
		
		[XmlIgnore]
		[Display(ResourceType = typeof(Custom.Resource), Name="Color Neutral", GroupName="NinjaScriptParameters", Order = 902)]
		public Brush ColorNeutral
		{ get; set; }

		[Browsable(false)]
		public string ColorNeutralSerialize
		{
			get { return Serialize.BrushToString(ColorNeutral); }
			set { ColorNeutral = Serialize.StringToBrush(value); }
		}

		[XmlIgnore]
		[Display(ResourceType = typeof(Custom.Resource), Name="Color Down", GroupName="NinjaScriptParameters", Order = 903)]
		public Brush ColorDown
		{ get; set; }

		[Browsable(false)]
		public string ColorDownSerialize
		{
			get { return Serialize.BrushToString(ColorDown); }
			set { ColorDown = Serialize.StringToBrush(value); }
		}		
		#endregion
	}
}

#region NinjaScript generated code. Neither change nor remove.

namespace NinjaTrader.NinjaScript.Indicators
{
	public partial class Indicator
	{
		/// <summary>
		/// Generated factory: AddIndicator applies these parameters to the new instance before it
		/// is cached and returned.
		/// </summary>
		public SELRABEXTrendInd SELRABEXTrendInd(int UTScope, int UTSmooth, int UTRecent, int UTStep, int UTCloseFac, bool bColorBar, int nVerbosePar, int UniqueID)
		{
			return AddIndicator(new SELRABEXTrendInd(), indicator =>
			{
				indicator.UTScope = UTScope;
				indicator.UTSmooth = UTSmooth;
				indicator.UTRecent = UTRecent;
				indicator.UTStep = UTStep;
				indicator.UTCloseFac = UTCloseFac;
				indicator.bColorBar = bColorBar;
				indicator.nVerbosePar = nVerbosePar;
				indicator.UniqueID = UniqueID;
			});
		}
	}
}

namespace NinjaTrader.NinjaScript.Strategies
{
	public partial class Strategy
	{
		public Indicators.SELRABEXTrendInd SELRABEXTrendInd(int UTScope, int UTSmooth, int UTRecent, int UTStep, int UTCloseFac, bool bColorBar, int nVerbosePar, int UniqueID)
		{
			return AddIndicator(new Indicators.SELRABEXTrendInd(), indicator =>
			{
				indicator.UTScope = UTScope;
				indicator.UTSmooth = UTSmooth;
				indicator.UTRecent = UTRecent;
				indicator.UTStep = UTStep;
				indicator.UTCloseFac = UTCloseFac;
				indicator.bColorBar = bColorBar;
				indicator.nVerbosePar = nVerbosePar;
				indicator.UniqueID = UniqueID;
			});
		}
	}
}

#endregion
