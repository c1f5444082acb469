#region Import
using System;
using System.Threading;
using NinjaTrader.Data;
using NinjaTrader.Cbi; 
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using NinjaTrader.Gui;
using System.Windows.Media;
using NinjaTrader.NinjaScript.Indicators;
using NinjaTrader.NinjaScript.DrawingTools;
#endregion

// This namespace holds Strategies in this folder and is required. Do not change it. 
namespace NinjaTrader.NinjaScript.Strategies
{
	/// <summary>
	/// Goes long or short when the trend grade crosses GradeLong or GradeShort. It exits on a
	/// basis-point target or stop, or on an age exit once the grade turns against the position.
	/// </summary>
	public class SELRABEXTrendStrat : Strategy
	{
		#region Variables
        		
		private SELRABEXTrendInd Trend;
		private Series <int> TrendGrade;						// Grade from Trend indicator

		private SELRABEXLog log;
		
		private int			nVerboseUse;
		private bool bRealtime;
		private bool bIsBacktest;
		private double TargetPrice;								// Price for Target dot
		private double StopPrice;								// Price for Stop dot
		private Order entry;
		private double stopLossPrice;
		#endregion
		
		protected override void OnStateChange()
		{
			if (State == State.SetDefaults)
			{
				Description									= @"SELRABEX Trend Strategy";
				Name										= Description;
				Calculate									= Calculate.OnBarClose;
				EntriesPerDirection							= 1;
				EntryHandling								= EntryHandling.AllEntries;
				IsExitOnSessionCloseStrategy				= false;
				ExitOnSessionCloseSeconds					= 30;
				IsFillLimitOnTouch							= false;
				MaximumBarsLookBack							= MaximumBarsLookBack.TwoHundredFiftySix;
				OrderFillResolution							= OrderFillResolution.High;
				Slippage									= 0;
				StartBehavior								= StartBehavior.WaitUntilFlat;
				TimeInForce									= TimeInForce.Gtc;
				TraceOrders									= false;
				RealtimeErrorHandling						= RealtimeErrorHandling.StopCancelClose;
				StopTargetHandling							= StopTargetHandling.PerEntryExecution;
				// Also gates entries in OnBarUpdate, which keeps TrendGrade[1] defined there.
				BarsRequiredToTrade							= 12;
				// A fresh instance per optimisation pass keeps fields such as TargetPrice from
				// carrying over between passes.
				IsInstantiatedOnEachOptimizationIteration	= true;

				// Disable this property if your indicator requires custom values that cumulate with each new market data event. 
				// See Help Guide for additional information.
				
				Quantity = 1;
				
				UTScope				= 100;						// Up Scope
				UTSmooth			= 1;						// Linear smoothing
				UTRecent			= -10;						// Bars to skip at the right
				UTStep				= 80;						// Step scaling
				UTCloseFac			= 100;						// Rescale close by increment

				GradeLong			= 6;						// Long trigger
				GradeShort			= -4;						// Short trigger

				// Offsets are in basis points: 50 means 0.5% of the entry price.
				TargetOffset		= 50.00;						// target basis points
				StopOffset			= 100.00;						// stop basis points
				ExitAge				= 20;						// Bars
				bInvert				= false;					// Invert entry directions

				nVerbosePar			= 0;
				CodeVersion			= "1.1 (Jan 20, 2019)";

				TargetPrice				= 0;
				StopPrice				= 0;
				// Stays false through history, so OnOrderUpdate acts only on real-time orders.
				bRealtime				= false;				// Set true to ignore Market entries

				
			}
			else if (State == State.Configure)
			{
				nVerboseUse		= nVerbosePar;

				bIsBacktest	= false;
				// Backtests turn off logging and the target and stop dots.
				if(Category == Category.Backtest)			// Category Test/Backtest
				{
					bIsBacktest	= true;			// If in Test we do not need to draw
					nVerboseUse		= 0;
				}

			}
			else if (State == State.DataLoaded)				// Define derived classes
			{
				int		UniqueID = getThreadID();			// Thread ID from .NET

				
				TrendGrade		= new Series<int>(this);
				// The indicator is created with bColorBar false and verbose -1, so it neither
				// colours bars nor logs. Only its grade is used.
				Print("Trend Thread=" + UniqueID);

				// Trend	[int UTScope, int UTSmooth, int UTRecent, int UTStep, int UTCloseFac, bool bColorBar, int nVerbosePar, int UniqueID]
				Trend			= SELRABEXTrendInd(UTScope, UTSmooth, UTRecent, UTStep, UTCloseFac, false, -1 , UniqueID);
				
				// Level 2 prefixes each data row with the bar number, date, time and OHLCV, all
				// comma separated.
				log				= SELRABEXLog(2);												// Use tab,commma delim
				log.strategyName= GetType().Name + "_" + this.Instrument.MasterInstrument.Name;
			}
			else if (State == State.Realtime)
			{
				bRealtime = true;						// Only use Limit orders for real time.
			}
		}
		
		
		#region Order Management  
		
		protected override void OnOrderUpdate(Order order, double limitPrice, double stopPrice, int quantity, int filled, double averageFillPrice, OrderState orderState, DateTime time, ErrorCode error, string comment)
		{
			if(!bRealtime)		{return;}		// Not real time.
			
			if(nVerboseUse>0) { Print("OnOrderUpdate: price="  + limitPrice + "/" + stopPrice + " Qty=" + quantity + " Order=" + order);}	
			
			if((order != null) && (order.OrderType == OrderType.StopMarket))
			{
				// A sell stop at or above the bid, or a cover stop at or below the ask, would be
				// on the wrong side of the market. It is moved two ticks past the quote, e.g. bid
				// 100 with tick 0.25 gives 99.5.
				if((order.OrderAction == OrderAction.Sell) && (stopPrice >= GetCurrentBid()) )		// Long
				{
					stopPrice = GetCurrentBid() - 2 * TickSize;
					SetStopLoss(order.FromEntrySignal,  CalculationMode.Price, stopPrice,false);
					if(nVerboseUse>0) { Print("OnOrderUpdate: Adjusting Long Stop Price to " + stopPrice + " for " +order.Name);}	
				}
				
				if((order.OrderAction == OrderAction.BuyToCover) && (stopPrice <= GetCurrentAsk()) )		// Short
				{
					stopPrice = GetCurrentAsk() + 2 * TickSize;
					SetStopLoss(order.FromEntrySignal,  CalculationMode.Price, stopPrice, false);	
					if(nVerboseUse>0) { Print("OnOrderUpdate: Adjusting Short Stop Price to " + stopPrice + " for " +order.Name);}				
				}
			}
		}
				
		#endregion

		#region OnBarUpdate	
		protected override void OnBarUpdate()
		{
			if(BarsInProgress != 0) return; // Must use main bar series		
	
			double dblReverseTrack = log.Value[0];					// Look for change of direction
		
			string strMsg;
		
			// Rounding turns the indicator's double into the integer grade that the thresholds
			// compare against.
			int TrendGradeVal = (int) Math.Round(Trend.Value[0]);	// Indicator value is a double 
			TrendGrade[0] = TrendGradeVal;

			if(nVerboseUse>0 && (!log.getBarsReady()))			// Output header row
			{
				log.addMsg("Pos,EntryPrc,Size,PosAge,FradeRaw,Grade,,TargetPrice,TargetOffset,StopPrice,StopOffset,");
				log.setBarsReady(true);
			}

			bool bTradeOn = true; 				// No trades when indicators are warming up

			bool bEntry = false;							// tag for entry this bar

			if( bTradeOn && (CurrentBars[0] >= BarsRequiredToTrade))
			{
				// Entries fire only on the bar the grade crosses. With GradeLong 6, a move from 5
				// to 6 enters, but a move from 6 to 7 does not.
				bool bOpenLong  = (TrendGradeVal >= GradeLong) && (TrendGrade[1] < GradeLong);
				bool bOpenShort = (TrendGradeVal <= GradeShort) && (TrendGrade[1] > GradeShort);
				
				if(bInvert)			// Invert the directions is requested
				{
					if(bOpenLong) 	{ bOpenLong	= false;	bOpenShort = true; }
					else if(bOpenShort)	{ bOpenShort = false;	bOpenLong = true; }
				}
				
				if((Position.MarketPosition != MarketPosition.Long) )
				{
					if(bOpenLong)			// if direction has changed and NOT already in market
					{			
						if(nVerboseUse>0)
						{	
							strMsg = String.Format("New Long: Grade={0} from {1}",TrendGrade[0], TrendGrade[1]);
							Print(log.getBarInfo(3) + strMsg);
							log.addMsg(strMsg);
						}
						
						// Prices are cleared before setTS recomputes them for the new direction.
						TargetPrice = StopPrice = 0;
						int qty = getShares();
						EnterLong(qty, "LE");
						setTS(1,+1);					// Long target/stop
						bEntry = true;
					}
				}
				
				if((Position.MarketPosition != MarketPosition.Short))
				{

			       if(bOpenShort)			// if direction has changed and NOT already in market
					{
						if(nVerboseUse>0)
						{
							strMsg = String.Format("New Short: Grade={0} from {1}",TrendGrade[0], TrendGrade[1]);
							Print(log.getBarInfo(3) + strMsg);
							log.addMsg(strMsg);
						}
						
						TargetPrice = StopPrice = 0;
						int qty = getShares();
						EnterShort(qty, "SE");
						setTS(1,-1);					// Target/stop
						bEntry = true;
					}
			   }

			   
			}
			
			// Without a new entry, target and stop are recomputed from the average price every
			// bar, and the age exit is checked. Being flat only zeroes them.
			if(!bEntry)						// If not entering this bar
			{
				if(Position.MarketPosition == MarketPosition.Flat)  {setTS(2,0);}		// Flat resets the target/stop prices

				if(Position.MarketPosition == MarketPosition.Long)  {setTS(2,+1);}
			
				if(Position.MarketPosition == MarketPosition.Short) {setTS(2,-1);}
			}

			// Level 2 and above write one row per bar with position, grade, and target and stop
			// values.
			if(nVerboseUse>1)								// Ouput TS open here so all are on the same line in the log
			{
				strMsg = String.Format("{0},{1},{2},{3},",
					Position.MarketPosition.ToString(),Position.AveragePrice,Position.Quantity,BarsSinceEntryExecution());
				strMsg = log.addVal3		(strMsg, Trend.Value[0], TrendGradeVal,0);
				
				strMsg = log.addVal4		(strMsg, TargetPrice, TargetOffset, StopPrice, StopOffset);
				log.addMsg(strMsg);
			}
		}
		#endregion
		
		#region Helpers
		private int getShares()
		{
			// A positive Quantity is a share count. Zero or a negative value is a dollar amount,
			// e.g. -10000 at a close of 250 gives 40 shares. Zero gives 0 shares.
			int qty = Quantity;			// Default is Neg=$ or Pos=Shares
			if(Quantity < 1)					// -$ or Negtive Shares = up to that amount of $
			{
				qty = (int) Math.Floor((-Quantity)/Close[0]);
			}
			return qty;
		}		
		/// <summary>
		/// nDir is +1 for long, -1 for short, and 0 to clear the prices. Level 1 only sets target
		/// and stop. A higher level also checks the age exit.
		/// </summary>
		private void setTS(int nLevel, int nDir)					// Target/Stop handling
		{
			if(nDir == 0) 						// reset prices when flat
			{
				TargetPrice = StopPrice = 0;
				return;
			}
			
			int nCnt = BarsSinceEntryExecution();		// Age of current position
			double nAvgPrice = Position.AveragePrice;

			// Before the entry fills, AveragePrice is 0, so the bar close stands in as the entry
			// price.
			if(nAvgPrice <= 0)		// In market but previous metrics
			{
				nAvgPrice = Close[0];
			}
			
			if(TargetOffset>0)
			{
				// A long at 200 with 50 bp gives a target of 201. A short gives 199.
				TargetPrice = nAvgPrice * (1 + nDir * (TargetOffset/10000));	
				SetProfitTarget(CalculationMode.Price, TargetPrice);
			}
			
			if(StopOffset>0)
			{
				// A long at 200 with 100 bp gives a stop of 198. A short gives 202.
				StopPrice = nAvgPrice * (1 - nDir * (StopOffset/10000));	
				SetStopLoss(CalculationMode.Price, StopPrice);	
			}
			
			if(!bIsBacktest)
			{
				// Tags include the bar number, so each bar adds new dots and earlier ones stay on
				// the chart.
				Draw.Dot	(this, "Target_" + CurrentBar, true, 0, TargetPrice, Brushes.Green);
				Draw.Dot	(this, "Stop_"   + CurrentBar, true, 0, StopPrice,   Brushes.Red);
			}
			
			if(nLevel>1)				// Trend/trix lv 2
			{
				string strMsg;

				// The grade must have turned against the long, and the position must be older than
				// ExitAge bars. With ExitAge 20, the earliest exit is 21 bars after entry.
				if((nDir > 0) && (TrendGrade[0] <= -1) && (nCnt > ExitAge))
				{
					if(nVerboseUse>0)
					{
						strMsg = String.Format("Long Age Exit Grade={0} Age={1}",TrendGrade[0], nCnt);
						Print(log.getBarInfo(3) + strMsg);
						log.addMsg(strMsg);
					}	

					TargetPrice = StopPrice = 0;
					ExitLong("L(Age)", "LE");
				}
				
				if((nDir < 0) && (TrendGrade[0] >= 1)	  && (nCnt > ExitAge))
				{

					if(nVerboseUse>0)
					{
						strMsg = String.Format("Short Age Exit Grade={0} Age={1}",TrendGrade[0], nCnt);
						Print(log.getBarInfo(3) + strMsg);
						log.addMsg(strMsg);
					}						
					TargetPrice = StopPrice = 0;
					ExitShort("S(Age)", "SE");
				}
			}

		}

		private int getThreadID()
		{
			return Thread.CurrentThread.ManagedThreadId;
		}

		#endregion
		
		#region Properties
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
		[Range(-10, 10)]
		[Display(ResourceType = typeof(Custom.Resource), Name="GradeLong", GroupName="NinjaScriptParameters", Order = 201)]
		public int GradeLong
		{ get; set; }
		
		[NinjaScriptProperty]
		[Range(-10, 10)]
		[Display(ResourceType = typeof(Custom.Resource), Name="GradeShort", GroupName="NinjaScriptParameters", Order = 202)]
		public int GradeShort
		{ get; set; }
		
		/// <summary>
		/// The full int range is allowed because the sign selects shares or dollars. See getShares.
		/// </summary>
		[NinjaScriptProperty]
		[Range(int.MinValue, int.MaxValue)]
		[Display(ResourceType = typeof(Custom.Resource), Name="Quantity", GroupName="NinjaScriptParameters", Order = 301)]
		public int Quantity
		{ get; set; }
				
		[NinjaScriptProperty]
		[Range(0, double.MaxValue)]
		[Display(ResourceType = typeof(Custom.Resource), Name="TargetOffset", GroupName="NinjaScriptParameters", Order = 302)]
		public double TargetOffset
		{ get; set; }
		
		[NinjaScriptProperty]
		[Range(0, double.MaxValue)]
		[Display(ResourceType = typeof(Custom.Resource), Name="StopOffset", GroupName="NinjaScriptParameters", Order = 303)]
		public double StopOffset
		{ get; set; }
		
		[NinjaScriptProperty]
		[Range(0, int.MaxValue)]
		[Display(ResourceType = typeof(Custom.Resource), Name="Exit Age", GroupName="NinjaScriptParameters", Order = 304)]
		public int ExitAge
		{ get; set; }
		
		[NinjaScriptProperty]
		[Display(ResourceType = typeof(Custom.Resource), Name="Invert Entry", GroupName="NinjaScriptParameters", Order = 305)]
		public bool bInvert
		{get; set; }
				
		[Range(-100, int.MaxValue)]
		[NinjaScriptProperty]
		[Display(Name="VerboseLevel", Description="Verbose Level", Order=901, GroupName="Parameters")]
		public int nVerbosePar
		{ get; set; }
		
		[Display(Name="Version", Description="Code Version", Order=990, GroupName="Parameters")]
		public string CodeVersion
		{ get; set; }
		
		#endregion
	}
}
