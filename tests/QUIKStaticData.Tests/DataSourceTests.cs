/*
 * Checks the provider's data-source handling through a TestHost: building a data source from
 * wizard settings, cleaning and sorting symbols, parsing DSString when the name is missing or the
 * string is cut, deleting one symbol's file, the market info for a symbol, and how the provider
 * names itself.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Reflection;
using WealthLab;
using WealthLab.DataProviders.MarketManagerService;
using Xunit;

namespace QUIKStaticData.Tests
{
    public class DataSourceTests
    {
        private readonly TestHost host = new TestHost();

        [Fact]
        public void WizardCreatesDataSourceWithScaleAndCleanedSymbols()
        {
            // The input mixes spaces, lower case, a trailing dot, a comma and a newline; only the
            // bare upper-case symbols may remain, and the scale prints in the intraday "Minute 5"
            // form.
            DataSource ds = host.CreateDataSource(1, 5, " sber.,\ngazp ");

            Assert.Equal("Minute 5", ds.BarDataScale.ToString());
            Assert.Equal(new[] { "SBER", "GAZP" }, ds.Symbols);
        }

        [Fact]
        public void ModifySymbolsStoresUpperCasedSortedList()
        {
            DataSource ds = host.CreateDataSource(0, null, "SBER");

            // The new list replaces SBER rather than adding to it, and comes back upper-cased and
            // sorted.
            ds.DSString = host.Provider.ModifySymbols(ds, new List<string> { "lkoh", "gazp" });

            Assert.Equal(new[] { "GAZP", "LKOH" }, ds.Symbols);
        }

        [Fact]
        public void PopulateSymbolsGivesNothingWithoutNameOrForCorruptString()
        {
            DataSource ds = host.CreateDataSource(0, null, "SBER");
            string dsString = ds.DSString;
            // With no name the symbol list is empty; the name is then restored, so the second
            // check fails only on the halved DSString, which must yield no symbols rather than
            // throw.
            ds.Name = null;
            Assert.Empty(ds.Symbols);

            ds.Name = "corrupt";
            ds.DSString = dsString.Substring(0, dsString.Length / 2);
            Assert.Empty(ds.Symbols);
        }

        [Fact]
        public void DeleteSymbolDataFileRemovesOnlyThatSymbolsFile()
        {
            DataSource ds = host.CreateDataSource(0, null, "SBER,GAZP");
            foreach (string symbol in ds.Symbols)
            {
                Bars bars = new Bars(symbol, ds.Scale, ds.BarInterval);
                // One bar per symbol is enough to create that symbol's file in the store.
                bars.Add(new DateTime(2024, 1, 9), 1, 2, 0.5, 1.5, 100);
                host.Provider.DataStore.SaveBarsObject(bars);
            }

            host.Provider.DeleteSymbolDataFile(ds, "SBER");

            Assert.False(host.Provider.DataStore.ContainsSymbol("SBER", ds.Scale, ds.BarInterval));
            Assert.True(host.Provider.DataStore.ContainsSymbol("GAZP", ds.Scale, ds.BarInterval));
        }

        [Fact]
        public void GetMarketInfoFallsBackToAllDayMarket()
        {
            MarketInfo market = host.Provider.GetMarketInfo("SBER");

            Assert.Equal("QUIK Market", market.Name);
            // The expected market spans the whole day, from midnight to 23:59:59.
            Assert.Equal(TimeSpan.Zero, market.OpenTimeNative.TimeOfDay);
            Assert.Equal(new TimeSpan(23, 59, 59), market.CloseTimeNative.TimeOfDay);
        }

        [Fact]
        public void ProviderDescribesAndNamesItself()
        {
            Bitmap glyph = host.Provider.Glyph;
            Assert.Equal(new Size(16, 16), glyph.Size);
            Assert.Equal("QUIK Static Data Files", host.Provider.FriendlyName);

            // The host's market manager finds the provider's MarketManagerInfo in the plug-in.
            Type infoType = typeof(MileVio.QUIKStaticData.QUIKStaticData).Assembly.GetTypes()
                .Single(t => t.IsSubclassOf(typeof(MarketManagerInfo)));
            // Single requires exactly one such type in the plug-in; passing true lets Activator
            // use a non-public parameterless constructor.
            Assert.Equal("QUIK real time data", ((MarketManagerInfo)Activator.CreateInstance(infoType, true)).ProviderName());
        }
    }
}
