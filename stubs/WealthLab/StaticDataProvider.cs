// Stand-in for the host application's plug-in API (WealthLab): the provider base class, data
// sources and the callbacks the host hands to a provider.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace WealthLab
{
    /// <summary>
    /// What the host offers a provider: its on-demand update setting and its data folder.
    /// </summary>
    public interface IDataHost
    {
        bool OnDemandUpdateEnabled { get; }
        string DataFolder { get; }
    }

    /// <summary>
    /// Receives the messages and progress of a data source or provider update.
    /// </summary>
    public interface IDataUpdateMessage
    {
        void DisplayUpdateMessage(string message);
        void ReportUpdateProgress(int progress);
    }

    /// <summary>
    /// Receives the results of RequestUpdates, one call a symbol, then ProcessingCompleted.
    /// </summary>
    public interface IUpdateRequestCompleted
    {
        void UpdateCompleted(Bars bars);
        void UpdateError(string symbol, Exception ex);
        void ProcessingCompleted();
    }

    /// <summary>
    /// A page of extra data settings that a provider may offer.
    /// </summary>
    public class DataBehaviorUserControl : UserControl
    {
    }

    /// <summary>
    /// A named set of symbols at one bar scale, kept by its provider in DSString.
    /// </summary>
    public class DataSource
    {
        public DataSource(StaticDataProvider provider)
        {
            m_provider = provider;
        }

        public string Name { get; set; }
        public string DSString { get; set; }
        public BarDataScale BarDataScale { get; set; }
        public BarScale Scale { get { return BarDataScale.Scale; } }
        public int BarInterval { get { return BarDataScale.BarInterval; } }

        /// <summary>
        /// The symbols that the provider reads from the current DSString.
        /// </summary>
        public List<string> Symbols
        {
            get
            {
                List<string> symbols = new List<string>();
                m_provider.PopulateSymbols(this, symbols);
                return symbols;
            }
        }

        private readonly StaticDataProvider m_provider;
    }

    /// <summary>
    /// Base class of a provider of stored (static) bar data.
    /// </summary>
    public abstract class StaticDataProvider
    {
        public virtual void Initialize(IDataHost dataHost)
        {
            DataHost = dataHost;
        }

        public IDataHost DataHost { get; private set; }

        /// <summary>
        /// Set by the host while it asks for bars on behalf of a streaming chart.
        /// </summary>
        public bool IsStreamingRequest { get; set; }

        public abstract void PopulateSymbols(DataSource ds, List<string> symbols);
        public abstract DataSource CreateDataSource();
        public abstract string SuggestedDataSourceName { get; }
        public abstract string ModifySymbols(DataSource ds, List<string> symbols);
        public abstract UserControl WizardFirstPage();
        public abstract UserControl WizardNextPage(UserControl currentPage);
        public abstract UserControl WizardPreviousPage(UserControl currentPage);
        public abstract MarketInfo GetMarketInfo(string symbol);
        public abstract Bars RequestData(DataSource ds, string symbol, DateTime startDate, DateTime endDate, int maxBars, bool includePartialBar);
        public abstract void UpdateDataSource(DataSource ds, IDataUpdateMessage dataUpdateMsg);
        public abstract void UpdateProvider(IDataUpdateMessage dataUpdateMsg, List<DataSource> dataSources, bool updateNonDSSymbols, bool deleteNonDSSymbols);
        public abstract void RequestUpdates(List<string> symbols, DateTime startDate, DateTime endDate, BarScale scale, int barInterval, IUpdateRequestCompleted requestCompleted);
        public abstract void CancelUpdate();
        public abstract string Description { get; }
        public abstract string FriendlyName { get; }
        public abstract Bitmap Glyph { get; }
        public abstract string URL { get; }
        public abstract bool InternalUseOnly { get; }
        public abstract bool SupportsDynamicUpdate(BarScale scale);
        public abstract bool SupportsProviderUpdate { get; }
        public abstract bool SupportsDataSourceUpdate { get; }
        public abstract bool CanRequestUpdates { get; }
        public abstract bool CanModifySymbols { get; }
        public abstract bool CanDeleteSymbolDataFile { get; }
        public abstract bool CanEditSymbolDataFile { get; }
        public abstract bool DataSourceNameReadOnly { get; }
        public abstract IList<DataBehaviorUserControl> ExtendedBehaviors { get; }
        public abstract BarDataStore DataStore { get; }
        public abstract void DeleteSymbolDataFile(DataSource ds, string symbol);
    }
}
