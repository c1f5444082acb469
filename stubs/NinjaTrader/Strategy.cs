// Stand-in for NinjaTrader 8 (the host program): the strategy base with its settings and a plain simulation of
// its orders. Entries and exits fill at the bar's close; a set stop loss or profit target closes the position on a
// later bar whose range reaches it, the stop first.
using System;
using System.Collections.Generic;
using NinjaTrader.Cbi;

namespace NinjaTrader.NinjaScript
{
	public enum Category { None, Backtest }
	public enum Calculate { OnBarClose }
	public enum CalculationMode { Price }
	public enum EntryHandling { AllEntries }
	public enum MaximumBarsLookBack { TwoHundredFiftySix }
	public enum OrderFillResolution { High }
	public enum StartBehavior { WaitUntilFlat }
	public enum RealtimeErrorHandling { StopCancelClose }
	public enum StopTargetHandling { PerEntryExecution }
}

namespace NinjaTrader.NinjaScript.Strategies
{
	public partial class Strategy : NinjaScriptBase
	{
		private double profitTarget, stopLoss;
		private int entryBar = -1;
		private string entrySignal;
		private DateTime entryTime;

		public Category Category { get; internal set; }
		public Calculate Calculate { get; set; }
		public int EntriesPerDirection { get; set; }
		public EntryHandling EntryHandling { get; set; }
		public bool IsExitOnSessionCloseStrategy { get; set; }
		public int ExitOnSessionCloseSeconds { get; set; }
		public bool IsFillLimitOnTouch { get; set; }
		public MaximumBarsLookBack MaximumBarsLookBack { get; set; }
		public OrderFillResolution OrderFillResolution { get; set; }
		/// <summary>
		/// Stored only: fills here never add slippage ticks, whereas NinjaTrader's backtest applies
		/// Slippage to market and stop fills.
		/// </summary>
		public int Slippage { get; set; }
		public StartBehavior StartBehavior { get; set; }
		public TimeInForce TimeInForce { get; set; }
		public bool TraceOrders { get; set; }
		public RealtimeErrorHandling RealtimeErrorHandling { get; set; }
		public StopTargetHandling StopTargetHandling { get; set; }
		public int BarsRequiredToTrade { get; set; }
		public bool IsInstantiatedOnEachOptimizationIteration { get; set; }
		public Position Position { get; } = new Position();
		public List<Trade> Trades { get; } = new List<Trade>();

		protected virtual void OnOrderUpdate(Order order, double limitPrice, double stopPrice, int quantity, int filled, double averageFillPrice, OrderState orderState, DateTime time, ErrorCode error, string comment) { }

		public double GetCurrentBid() { return Close[0]; }
		public double GetCurrentAsk() { return Close[0]; }
		public int BarsSinceEntryExecution() { return entryBar < 0 ? -1 : CurrentBar - entryBar; }

		protected void EnterLong(int quantity, string signalName) { Enter(MarketPosition.Long, OrderAction.Buy, quantity, signalName); }
		protected void EnterShort(int quantity, string signalName) { Enter(MarketPosition.Short, OrderAction.SellShort, quantity, signalName); }

		/// <summary>
		/// The fromEntrySignal argument is ignored, so this closes the whole long position; in
		/// NinjaTrader it exits only the quantity entered under that signal name.
		/// </summary>
		protected void ExitLong(string signalName, string fromEntrySignal)
		{
			if (Position.MarketPosition == MarketPosition.Long)
				Exit(signalName, OrderType.Market, Close[0]);
		}

		protected void ExitShort(string signalName, string fromEntrySignal)
		{
			if (Position.MarketPosition == MarketPosition.Short)
				Exit(signalName, OrderType.Market, Close[0]);
		}

		protected void SetProfitTarget(CalculationMode mode, double price)
		{
			profitTarget = price;
			if (Position.MarketPosition != MarketPosition.Flat)
				Submit(ExitOrder("Profit target", OrderType.Limit), price, 0, Position.Quantity, 0, 0, OrderState.Submitted);
		}

		protected void SetStopLoss(CalculationMode mode, double price) { SetStopLoss("", mode, price, false); }

		/// <summary>
		/// Both fromEntrySignal and isSimulatedStop are ignored here, and the one stop applies to
		/// every entry, unlike NinjaTrader, which ties a named stop to that entry's fills.
		/// </summary>
		protected void SetStopLoss(string fromEntrySignal, CalculationMode mode, double price, bool isSimulatedStop)
		{
			stopLoss = price;
			if (Position.MarketPosition != MarketPosition.Flat)
				Submit(ExitOrder("Stop loss", OrderType.StopMarket), 0, price, Position.Quantity, 0, 0, OrderState.Submitted);
		}

		internal override void FillOrders()
		{
			bool isLong = Position.MarketPosition == MarketPosition.Long;
			if (Position.MarketPosition == MarketPosition.Flat)
				return;
			if (stopLoss > 0 && (isLong ? Low[0] <= stopLoss : High[0] >= stopLoss))
				Exit("Stop loss", OrderType.StopMarket, stopLoss);
			else if (profitTarget > 0 && (isLong ? High[0] >= profitTarget : Low[0] <= profitTarget))
				Exit("Profit target", OrderType.Limit, profitTarget);
		}

		private void Enter(MarketPosition direction, OrderAction action, int quantity, string signalName)
		{
			if (Position.MarketPosition == direction)
				return;
			if (Position.MarketPosition != MarketPosition.Flat)
				Exit("Close position", OrderType.Market, Close[0]);
			// The entry fills at this bar's close, whereas NinjaTrader's historical run fills a
			// market order placed on bar close at the next bar's open.
			Fill(new Order(signalName, OrderType.Market, action), quantity, Close[0]);
			Position.MarketPosition = direction;
			Position.Quantity = quantity;
			Position.AveragePrice = Close[0];
			entryBar = CurrentBar;
			entrySignal = signalName;
			entryTime = Time[0];
		}

		private void Exit(string name, OrderType orderType, double price)
		{
			Fill(ExitOrder(name, orderType), Position.Quantity, price);
			Trades.Add(new Trade { EntryTime = entryTime, ExitTime = Time[0], MarketPosition = Position.MarketPosition, Quantity = Position.Quantity,
				EntryPrice = Position.AveragePrice, ExitPrice = price, ExitName = name });
			Position.MarketPosition = MarketPosition.Flat;
			Position.Quantity = 0;
			Position.AveragePrice = 0;
		}

		private Order ExitOrder(string name, OrderType orderType)
		{
			OrderAction action = Position.MarketPosition == MarketPosition.Long ? OrderAction.Sell : OrderAction.BuyToCover;
			return new Order(name, orderType, action) { FromEntrySignal = entrySignal };
		}

		/// <summary>
		/// Only Submitted and Filled reach OnOrderUpdate, whereas NinjaTrader also reports states
		/// such as Accepted and Working in between.
		/// </summary>
		private void Fill(Order order, int quantity, double price)
		{
			double limitPrice = order.OrderType == OrderType.Limit ? price : 0;
			double stopPrice = order.OrderType == OrderType.StopMarket ? price : 0;
			Submit(order, limitPrice, stopPrice, quantity, 0, 0, OrderState.Submitted);
			Submit(order, limitPrice, stopPrice, quantity, quantity, price, OrderState.Filled);
		}

		private void Submit(Order order, double limitPrice, double stopPrice, int quantity, int filled, double averageFillPrice, OrderState orderState)
		{
			OnOrderUpdate(order, limitPrice, stopPrice, quantity, filled, averageFillPrice, orderState, Time[0], ErrorCode.NoError, "");
		}
	}
}

namespace NinjaTrader.Cbi
{
	public enum MarketPosition { Flat, Long, Short }
	public enum OrderType { Market, Limit, StopMarket }
	public enum OrderAction { Buy, Sell, SellShort, BuyToCover }
	public enum OrderState { Submitted, Filled }
	public enum ErrorCode { NoError }
	public enum TimeInForce { Gtc }

	public class Order
	{
		public Order(string name, OrderType orderType, OrderAction orderAction)
		{
			Name = name;
			OrderType = orderType;
			OrderAction = orderAction;
		}

		public string Name { get; }
		public OrderType OrderType { get; }
		public OrderAction OrderAction { get; }
		public string FromEntrySignal { get; internal set; }

		public override string ToString() { return Name + " " + OrderAction + " " + OrderType; }
	}

	public class Position
	{
		public MarketPosition MarketPosition { get; internal set; }
		public int Quantity { get; internal set; }
		public double AveragePrice { get; internal set; }
	}

	public class Trade
	{
		public DateTime EntryTime { get; internal set; }
		public DateTime ExitTime { get; internal set; }
		public MarketPosition MarketPosition { get; internal set; }
		public int Quantity { get; internal set; }
		public double EntryPrice { get; internal set; }
		public double ExitPrice { get; internal set; }
		public string ExitName { get; internal set; }
	}

	public class MasterInstrument
	{
		public string Name { get; internal set; }
		public double TickSize { get; internal set; }
	}

	public class Instrument
	{
		public MasterInstrument MasterInstrument { get; } = new MasterInstrument();
	}
}
