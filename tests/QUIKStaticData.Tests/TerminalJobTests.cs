/*
 * Tests the provider's on-demand request, data-source update, provider update and bulk update
 * paths by serving quote pipes in-process and seeding the data store. Each path is then driven
 * through TestHost. Each test gets its own host and data folder and uses its own symbols, so
 * stores and pipes from different tests do not collide.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WealthLab;
using Xunit;

namespace QUIKStaticData.Tests
{
    public class TerminalJobTests
    {
        private readonly TestHost host = new TestHost();

        /// <summary>
        /// Three daily bars for 9 to 11 January, which overlap the stored 8th and 9th on the 9th.
        /// </summary>
        private static readonly string[] NewBars =
        {
            "2024-01-09 00:00:00,10,12,9,11,100",
            "2024-01-10 00:00:00,11,13,10,12,200",
            "2024-01-11 00:00:00,12,14,11,13,300",
        };

        private void Store(string symbol, BarScale scale, int interval, params DateTime[] dates)
        {
            Bars bars = new Bars(symbol, scale, interval);
            // Stored bars carry the name "stored" so assertions can tell them from terminal bars.
            bars.SecurityName = "stored";
            foreach (DateTime date in dates)
                bars.Add(date, 1, 1, 1, 1, 1);
            host.Provider.DataStore.SaveBarsObject(bars);
        }

        private Bars Load(string symbol, BarScale scale, int interval)
        {
            Bars bars = new Bars(symbol, scale, interval);
            host.Provider.DataStore.LoadBarsObject(bars);
            return bars;
        }

        [Fact]
        public void RequestDataMergesTerminalBarsSavesAndCuts()
        {
            Terminal.Serve("@QuoteDs#RQDA#M#D#Data", -1, "Request A", NewBars);
            Terminal.Serve("@QuoteDs#RQDB#M#D#Data", -1, "Request B", NewBars);
            DataSource ds = host.CreateDataSource(0, null, "RQDA,RQDB,RQDC");
            foreach (string symbol in ds.Symbols)
                Store(symbol, BarScale.Daily, 1, new DateTime(2024, 1, 8), new DateTime(2024, 1, 9));

            // The merge holds four bars: the 8th from the store and the 9th to the 11th from the
            // terminal. With 3 passed here, the result is cut to the last three, while the store
            // keeps all four.
            Bars bars = host.Provider.RequestData(ds, "RQDA", DateTime.MinValue, DateTime.MaxValue, 3, false);

            Assert.Equal("Request A", bars.SecurityName);
            Assert.Equal(new[] { 9, 10, 11 }, bars.Date.Select(d => d.Day));
            // The 9th has close 11 from the terminal, not the stored 1, so terminal bars win on
            // overlapping dates.
            Assert.Equal(11, bars.Close[0]);
            Assert.Equal(4, Load("RQDA", BarScale.Daily, 1).Count);

            // The terminal gone: the stored bars still come back.
            Assert.Equal(2, host.Provider.RequestData(ds, "RQDC", DateTime.MinValue, DateTime.MaxValue, 0, false).Count);

            // On-demand update off: the terminal is not asked.
            host.OnDemandUpdateEnabled = false;
            Bars stored = host.Provider.RequestData(ds, "RQDB", DateTime.MinValue, DateTime.MaxValue, 0, false);
            // The name and count show the stored series, not touched by the served pipe.
            Assert.Equal("stored", stored.SecurityName);
            Assert.Equal(2, stored.Count);
        }

        [Fact]
        public void UpdateDataSourceGoesOnAfterErrorAndStopsOnCancel()
        {
            Terminal.Serve("@QuoteDs#UDSA#M5#M5#Data", 5, "Update A", "2024-01-09 10:00:00,10,12,9,11,100");
            Terminal.Serve("@QuoteDs#UDSC#M5#M5#Data", 5, "Update C", "2024-01-09 10:00:00,10,12,9,11,100");
            DataSource ds = host.CreateDataSource(1, 5, "UDSA,UDSB,UDSC");

            host.Provider.UpdateDataSource(ds, host);

            // The single 10:00 line is stored as a 10:05 bar, one 5-minute interval later.
            Assert.Equal(new DateTime(2024, 1, 9, 10, 5, 0), Load("UDSA", BarScale.Minute, 5).Date.Single());
            Assert.Equal("Update C", Load("UDSC", BarScale.Minute, 5).SecurityName);
            // UDSB has no pipe, so its failure is reported as a message and the run goes on to
            // UDSC.
            Assert.Contains(host.Messages, m => m.EndsWith(" for symbol UDSB"));
            // Progress per symbol is the count done times 100 over three, truncated: 33, 66, 100.
            Assert.Equal(new[] { 33, 66, 100 }, host.Progress);

            host.Progress.Clear();
            // Cancelling from the first message stops the run after the first symbol's progress.
            host.OnMessage = m => host.Provider.CancelUpdate();
            host.Provider.UpdateDataSource(ds, host);
            Assert.Equal(new[] { 33 }, host.Progress);
        }

        [Fact]
        public void UpdateProviderUpdatesEveryScaleAfterEarlierCancelAndDeletesNonDataSourceSymbols()
        {
            Terminal.Serve("@QuoteDs#UPRD#M#D#Data", -1, "Provider daily", NewBars);
            Terminal.Serve("@QuoteDs#UPRM#M5#M5#Data", 5, "Provider minute", "2024-01-09 10:00:00,10,12,9,11,100");
            DataSource daily = host.CreateDataSource(0, null, "UPRD");
            DataSource minute = host.CreateDataSource(1, 5, "UPRM");
            Store("UPRD", BarScale.Daily, 1, new DateTime(2024, 1, 8));
            Store("UPRX", BarScale.Daily, 1, new DateTime(2024, 1, 8));
            Store("UPRM", BarScale.Minute, 5, new DateTime(2024, 1, 8, 10, 0, 0));
            // A cancel of an earlier run does not stop this one.
            host.Provider.CancelUpdate();

            host.Provider.UpdateProvider(host, new List<DataSource> { daily, minute }, false, true);

            // The stored 8th plus the served 9th to 11th make four daily bars, and the minute
            // store gains the served bar beside its stored one.
            Assert.Equal(4, Load("UPRD", BarScale.Daily, 1).Count);
            Assert.Equal(2, Load("UPRM", BarScale.Minute, 5).Count);
            // UPRX is in neither data source, so the store drops it and a message reports the
            // deletion.
            Assert.False(host.Provider.DataStore.ContainsSymbol("UPRX", BarScale.Daily, 1));
            Assert.Contains("   Deleted UPRX", host.Messages);
        }

        [Fact]
        public void RequestUpdatesReportsEachSymbolThenCompletes()
        {
            Terminal.Serve("@QuoteDs#RQUA#M#D#Data", -1, "Updates A", NewBars);

            host.Provider.RequestUpdates(new List<string> { "RQUA", "RQUB" }, DateTime.MinValue, DateTime.MaxValue, BarScale.Daily, 1, host);

            // RQUA comes back with the three served bars, and RQUB, which has no pipe, goes to
            // UpdateError instead.
            Assert.Equal(3, host.Completed.Single().Count);
            Assert.StartsWith("RQUB: ", host.Errors.Single());
            Assert.Equal(1, host.ProcessingCompletedCalls);
        }
    }
}
