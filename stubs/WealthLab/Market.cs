// Stand-in for the host application's plug-in API (WealthLab): markets, market hours and the
// market manager service. Everything runs in one time zone here.
using System;
using System.Collections.Generic;

namespace WealthLab
{
    /// <summary>
    /// A market's name, time zone and daily trading hours (only the time of day counts).
    /// </summary>
    public class MarketInfo
    {
        public string Name { get; set; }
        public string TimeZoneName { get; set; }
        public DateTime OpenTimeNative { get; set; }
        public DateTime CloseTimeNative { get; set; }
    }

    /// <summary>
    /// Trading hours of a market compared with the current time.
    /// </summary>
    public class MarketHours
    {
        public MarketInfo Market { get; set; }

        public bool IsMarketOpenNow
        {
            get
            {
                TimeSpan now = DateTime.Now.TimeOfDay;
                return now >= Market.OpenTimeNative.TimeOfDay && now <= Market.CloseTimeNative.TimeOfDay;
            }
        }

        /// <summary>
        /// Today's close once it has passed, else yesterday's.
        /// </summary>
        public DateTime LastTradingSessionEnded
        {
            get
            {
                DateTime todayClose = DateTime.Today + Market.CloseTimeNative.TimeOfDay;
                return DateTime.Now > todayClose ? todayClose : todayClose.AddDays(-1);
            }
        }
    }
}

namespace WealthLab.DataProviders.MarketManagerService
{
    /// <summary>
    /// The host's market service; this stand-in knows no markets.
    /// </summary>
    public static class MarketManager
    {
        public static MarketInfo GetMarketInfo(string symbol, string timeZoneName, string nativeTimeZoneName)
        {
            throw new KeyNotFoundException("No market is known for " + symbol);
        }

        /// <summary>
        /// A new series with the same header holding the bars dated startDate to endDate, only the
        /// last maxBars of them when maxBars is above zero.
        /// </summary>
        public static Bars ConvertBars(Bars bars, DateTime startDate, DateTime endDate, int maxBars, string timeZoneName)
        {
            Bars result = new Bars(bars);
            List<int> inRange = new List<int>();
            for (int i = 0; i < bars.Count; i++)
            {
                if (bars.Date[i] >= startDate && bars.Date[i] <= endDate)
                    inRange.Add(i);
            }
            int first = maxBars > 0 ? Math.Max(0, inRange.Count - maxBars) : 0;
            for (int k = first; k < inRange.Count; k++)
            {
                int i = inRange[k];
                result.Add(bars.Date[i], bars.Open[i], bars.High[i], bars.Low[i], bars.Close[i], bars.Volume[i]);
            }
            return result;
        }

        /// <summary>
        /// The bars as they are: there is one time zone here.
        /// </summary>
        public static Bars ConvertBars(Bars bars, string timeZoneName)
        {
            return bars;
        }
    }

    /// <summary>
    /// Base class through which a data provider names itself to the market manager.
    /// </summary>
    public abstract class MarketManagerInfo
    {
        public virtual string ProviderName()
        {
            return string.Empty;
        }
    }
}
