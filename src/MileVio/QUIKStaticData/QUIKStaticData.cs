/*
 * Implements a WealthLab static data provider that keeps bar histories in a local BarDataStore and
 * fills them from QUIK through NamedPipeDataProvider. Each data source stores its symbols as one
 * comma-separated string inside QUIKDataSetSettings. Serialize turns those settings into SOAP text
 * with angle brackets swapped for curly braces to form the DSString, and Deserialize reads it
 * back. The wizard page hands a DSSymbols to WizardNextPage, and CreateDataSource needs that
 * value, so it must come afterwards. RequestData, UpdateDataSource, UpdateProvider and
 * RequestUpdates each load stored bars, ask IsNewDataAvailable whether to fetch, request bars with
 * an interval string from AdjustedBarInterval, then merge or save.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Soap;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using System.Xml.Serialization;

using WealthLab;
using WealthLab.DataProviders.MarketManagerService;

using log4net;

namespace MileVio.QUIKStaticData
{
    #region DSSymbols
    /// <summary>
    /// Carries the bar scale and symbol list chosen on the wizard page to CreateDataSource; it
    /// keeps the list reference it is given.
    /// </summary>
    public sealed class DSSymbols
    {
        public DSSymbols(BarDataScale dataScale, List<string> symbols)
        {
            m_dataScale = dataScale;
            m_symbols = symbols;
        }
        public List<string> Symbols
        {
            get { return m_symbols; }
            set { m_symbols = value; }
        }

        public BarDataScale DataScale
        {
            get { return m_dataScale; }
            set { m_dataScale = value; }
        }

        private List<string> m_symbols;
        private BarDataScale m_dataScale;
    }
    #endregion

    #region QUIKDataSetSettings
    /// <summary>
    /// SoapFormatter.Serialize requires the Serializable attribute. The only state is the symbols
    /// string, which starts empty and holds comma-separated symbols that callers write with a
    /// trailing comma.
    /// </summary>
    [Serializable]
    internal sealed class QUIKDataSetSettings
    {
        public string GetSymbols()
        { return symbols; }
        public void SetSymbols(string symbols)
        { this.symbols = symbols; }

        /// <summary>
        /// Serializes this instance.
        /// </summary>
        /// <returns>DataSourceString used in newly created DataSources.</returns>
        public string Serialize()
        {
            // Writes this object to a memory stream as SOAP XML, reads the stream back as text,
            // then swaps the brackets so the result can be stored as a DSString.
            SoapFormatter formatter = new SoapFormatter();
            string soapString = string.Empty;

            using (MemoryStream memStream = new MemoryStream())
            {
                formatter.Serialize(memStream, this);
                using (StreamReader reader = new StreamReader(memStream))
                {
                    // The formatter leaves the stream position at the end, so without rewinding
                    // ReadToEnd would return an empty string.
                    memStream.Seek(0, SeekOrigin.Begin);
                    soapString = reader.ReadToEnd();
                }
            }

            // Every '<' becomes '{' and every '>' becomes '}'; Deserialize applies the reverse
            // swap before it parses the text.
            soapString = soapString.Replace('<', '{');
            soapString = soapString.Replace('>', '}');
            return soapString;

        }

        /// <summary>
        /// De-serializes a soap-encoded string (usually a DataSourceString).
        /// </summary>
        /// <param name="dsString">The ds string.</param>
        public static object Deserialize(string dsString)
        {
            dsString = dsString.Replace('{', '<');
            dsString = dsString.Replace('}', '>');

            // The document and the reader settings both set no resolver, and the reader settings
            // prohibit DTDs, so parsing fetches no external entity or schema.
            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;
            XmlReaderSettings readerSettings = new XmlReaderSettings();
            readerSettings.DtdProcessing = DtdProcessing.Prohibit;
            readerSettings.XmlResolver = null;
            using (StringReader stringReader = new StringReader(dsString))
            using (XmlReader xmlReader = XmlReader.Create(stringReader, readerSettings))
            {
                doc.Load(xmlReader);
            }

            // The expected shape is Envelope, then Body, then a QUIKDataSetSettings element.
            // Elements are matched by local name only, so namespace prefixes do not matter.
            // FindChild returns null for a null parent, so a missing Body also ends in the
            // exception below.
            XmlElement body = FindChild(doc.DocumentElement, "Body");
            XmlElement settingsElement = FindChild(body, typeof(QUIKDataSetSettings).Name);
            if (settingsElement == null)
                throw new SerializationException("DataSourceString does not contain " + typeof(QUIKDataSetSettings).Name + ".");

            QUIKDataSetSettings obj = new QUIKDataSetSettings();
            // A missing symbols element keeps the default empty string. SOAP can write the string
            // as a separate Body element referenced by href, for example href "#ref-3" pointing to
            // id "ref-3". If no such element exists, or the element has xsi:null set to "1",
            // symbols becomes null.
            XmlElement symbolsElement = FindChild(settingsElement, "symbols");
            if (symbolsElement != null)
            {
                string href = symbolsElement.GetAttribute("href");
                if (href.Length > 0)
                {
                    string id = href.TrimStart('#');
                    symbolsElement = null;
                    foreach (XmlNode node in body.ChildNodes)
                    {
                        XmlElement element = node as XmlElement;
                        if (element != null && element.GetAttribute("id") == id)
                        {
                            symbolsElement = element;
                            break;
                        }
                    }
                }

                if (symbolsElement == null || symbolsElement.GetAttribute("null", "http://www.w3.org/2001/XMLSchema-instance") == "1")
                    obj.symbols = null;
                else
                    obj.symbols = symbolsElement.InnerText;
            }

            return obj;
        }

        /// <summary>
        /// Returns the first direct element child with the given local name, or null. It searches
        /// one level only, not deeper descendants.
        /// </summary>
        private static XmlElement FindChild(XmlNode parent, string localName)
        {
            if (parent == null)
                return null;
            foreach (XmlNode node in parent.ChildNodes)
            {
                XmlElement element = node as XmlElement;
                if (element != null && element.LocalName == localName)
                    return element;
            }
            return null;
        }
    
        /// <summary>
        /// Deserialize uses this constructor and fills the fields by hand; it never calls
        /// SoapFormatter.Deserialize.
        /// </summary>
        public QUIKDataSetSettings()
        { }

        private string symbols = string.Empty;
    }
    #endregion

    public class QUIKStaticData : StaticDataProvider
    {
        /// <summary>
        /// Created in Initialize; every data method uses it, so Initialize has to run before any of
        /// them.
        /// </summary>
        BarDataStore dataStore;
        /// <summary>
        /// Set only by WizardNextPage and read by CreateDataSource.
        /// </summary>
        private DSSymbols DSSymbols;
        /// <summary>
        /// CancelUpdate sets this flag; UpdateDataSource and UpdateProvider clear it when they
        /// start.
        /// </summary>
        private bool cancelUpdate;
        private IDataHost host;
        private static readonly ILog LOG = LogManager.GetLogger(typeof(QUIKStaticData));

        #region Initialize
		public override void Initialize(IDataHost dataHost)
		{
			// Set base
			base.Initialize(dataHost);

			// Initialize DataStore
			dataStore = new BarDataStore(dataHost, this);
            host = dataHost;
		}

        #endregion

        #region PopulateSymbols
        /// <summary>
        /// Adds symbols to the caller's list and skips data sources with a null or empty name. A
        /// parse failure is only logged at debug level and leaves the list unchanged.
        /// </summary>
        public override void PopulateSymbols(DataSource ds, List<string> symbols)
        {
            if (String.IsNullOrEmpty(ds.Name))
                return;

            try
            {
                var dsSettings = (QUIKDataSetSettings)QUIKDataSetSettings.Deserialize(ds.DSString);

                var symbolList = new DelimitedList(dsSettings.GetSymbols());
                symbols.AddRange(symbolList.Items);
            }
			catch (Exception e)
			{
				LOG.Debug("Populate Symbols Error: " + e.Message);
			}
        }
        #endregion

        #region CreateDataSource
        /// <summary>
        /// Builds the data source from the wizard choice. Each symbol is upper-cased and followed
        /// by a comma, for example ["sber","gazp"] gives "SBER,GAZP,". WizardNextPage must have set
        /// DSSymbols first.
        /// </summary>
        public override DataSource CreateDataSource()
        {
            DataSource ds = new DataSource(this);

            QUIKDataSetSettings dsSettings = new QUIKDataSetSettings();

            ds.BarDataScale = DSSymbols.DataScale;
            StringBuilder sb = new StringBuilder();
            foreach (string s in DSSymbols.Symbols)
            {
                sb.Append(s.ToUpper()).Append(",");
            }

            dsSettings.SetSymbols(sb.ToString());

            ds.DSString = dsSettings.Serialize();

            return ds;
        }

        public override string SuggestedDataSourceName
        {
            get { return "QUIK Static data source"; }
        }
        #endregion

        #region ModifySymbols
        /// <summary>
        /// Keeps any other settings from the current DSString, replaces the symbols with the
        /// upper-cased text form of the DelimitedList, and returns the new DSString for the caller
        /// to store.
        /// </summary>
        public override string ModifySymbols(DataSource ds, List<string> symbols)
        {
            var symbolList = new DelimitedList(symbols);
            var dsSettings = (QUIKDataSetSettings)QUIKDataSetSettings.Deserialize(ds.DSString);
            dsSettings.SetSymbols(symbolList.ToString().ToUpper());

            return dsSettings.Serialize();
        }
        #endregion

        #region Wizard Pages
        public override UserControl WizardFirstPage()
        {
            return new WizardPage();
        }

        /// <summary>
        /// Captures the wizard choice when the user leaves the page; returning null means there is
        /// no further page. If the control is not a WizardPage, DSSymbols stays as it was.
        /// </summary>
        public override UserControl WizardNextPage(UserControl currentPage)
        {
            WizardPage w = currentPage as WizardPage;
            if (w != null)
                DSSymbols = w.GetDSSymbols();
            return null;
        }

        public override UserControl WizardPreviousPage(UserControl currentPage)
        {
            return null;
        }
        #endregion

        /// <summary>
        /// Asks MarketManager for the symbol's market in Eastern time. If that throws, it falls
        /// back to a "QUIK Market" whose hours run from 00:00:00 to 23:59:59. Both paths set the
        /// time zone name.
        /// </summary>
        public override MarketInfo GetMarketInfo(string symbol)
        {
            string timeZoneName = "Eastern Standard Time";

            MarketInfo marketInfo;

            try
            {
                marketInfo = MarketManager.GetMarketInfo(symbol, timeZoneName, "Eastern Standard Time");
                marketInfo.TimeZoneName = timeZoneName;
            }
            catch
            {
                marketInfo = new MarketInfo();
                marketInfo.Name = "QUIK Market";
                marketInfo.TimeZoneName = timeZoneName;
                marketInfo.OpenTimeNative = new DateTime(1970, 1, 1, 0, 0, 0);
                marketInfo.CloseTimeNative = new DateTime(1970, 1, 1, 23, 59, 59);
            }

            return marketInfo;
        }
    
        /// <summary>
        /// Returns true when the symbol is not stored for this scale, and for every non-intraday
        /// scale. For intraday data it returns true only if the last update came before the end of
        /// the last session, or if the market is open and one bar interval has passed. Example:
        /// 5-minute bars last updated at 10:00, with the session end before that and the market
        /// open, give true at 10:06 because 10:05 &lt; 10:06, and false at 10:04.
        /// </summary>
        private bool IsNewDataAvailable(BarDataScale scale, string symbol)
		{
			// If DataStore doesn't contain Symbol then update will be needed
			if (!dataStore.ContainsSymbol(symbol, scale.Scale, scale.BarInterval))
				return true;

            DateTime lastUpdate = dataStore.SymbolLastUpdated(symbol, scale.Scale, scale.BarInterval);

            // MarketHours gets its market from GetMarketInfo, so the all-day fallback market
            // applies whenever the lookup fails.
            MarketHours marketHours = new MarketHours();
            marketHours.Market = GetMarketInfo(symbol);

            // If we are requesting intraday data make sure the symbol update is ok.
            if (scale.IsIntraday) 
            {
                DateTime startOfNextBar = lastUpdate.AddMinutes(scale.BarInterval);

				// See if the file includes the most recent session data.
                if (lastUpdate < marketHours.LastTradingSessionEnded)
                    return true;

                // If market is currently open and current time has began on a new bar, then we should update symbol.
                if (marketHours.IsMarketOpenNow && startOfNextBar < DateTime.Now)
                    return true;
            }
            else
                return true;

			return false;
		}

		/// <summary>
		/// Starts from the stored history and fetches only when the host allows on-demand updates
		/// and either new data exists or a partial bar is wanted. If the pipe request throws, the
		/// stored bars are used unchanged. ConvertBars then trims the result to the date range and
		/// maxBars.
		/// </summary>
		public override Bars RequestData(DataSource ds, string symbol, DateTime startDate, DateTime endDate, int maxBars, bool includePartialBar)
		{
			Bars bars = new Bars(symbol, ds.Scale, ds.BarInterval);

			// Load existing symbol history
			bool exists = dataStore.ContainsSymbol(symbol, ds.Scale, ds.BarInterval);
			if (exists)
			{
				dataStore.LoadBarsObject(bars);
			}
			// Check the on-demand update setting of the host.
			if (WithinUpdateWindow())
			{
				if (IsNewDataAvailable(ds.BarDataScale, symbol) || includePartialBar)
				{
					
					Bars actualBars;  // Bars to hold new updates
					try
					{
                        // Request bars from Quik
                        string requestInterval = AdjustedBarInterval(ds.BarDataScale);

                        actualBars = NamedPipeDataProvider.GetInstance().LoadBars(ds.BarDataScale, symbol, requestInterval, includePartialBar);
					}
					catch {	actualBars = null; }  // no new updates
					
					// Update/Save History
					if (actualBars != null)
					{
						int numAppended = 0;
						// Merges the fetched bars into the history loaded from the store.
						bars.AppendWithCorrections(actualBars, ref numAppended);

                        // Copy over the security name.
                        bars.SecurityName = actualBars.SecurityName;

                        // If we are doing streaming request NEVER save the bars.Otherwise you risk corrupting data.
                        if (!this.IsStreamingRequest)
						{
                            dataStore.SaveBarsObject(bars);
						}
					}
				}
			}

            // Filter the bars down to the date range and max bars in update.
			bars = MarketManager.ConvertBars(bars, startDate, endDate, maxBars, "Eastern Standard Time");

			return bars;
		}
      
		/// <summary>
		/// Walks the symbols and checks cancelUpdate before each one. A failure for one symbol is
		/// shown as a message and the loop moves on. Progress uses integer division: with 3 symbols
		/// it reports 33, 66, then 100. An empty list never enters the loop, so there is no
		/// division by zero.
		/// </summary>
		public override void UpdateDataSource(DataSource ds, IDataUpdateMessage dataUpdateMsg)
		{
			int symIndex = 0;
			cancelUpdate = false;

			while (symIndex < ds.Symbols.Count && !cancelUpdate)
            {
                dataUpdateMsg.DisplayUpdateMessage("Attemptiong to update " + ds.Symbols[symIndex] + " at " + System.DateTime.Now);
				Bars bars = new Bars(ds.Symbols[symIndex], ds.Scale, ds.BarInterval);

				bool exists = dataStore.ContainsSymbol(ds.Symbols[symIndex], ds.Scale, ds.BarInterval);
				if (exists)
					dataStore.LoadBarsObject(bars);

				// Dynamic update new bars if available
				if (IsNewDataAvailable(ds.BarDataScale, ds.Symbols[symIndex]))
				{
					try
					{
                        // This lookup passes only the symbol, while the other store calls also
                        // pass scale and interval; the request runs from that time up to now.
                        DateTime startRequestDate = dataStore.SymbolLastUpdated(ds.Symbols[symIndex]);
                        string requestInterval = AdjustedBarInterval(ds.BarDataScale);
                        Bars actualBars = NamedPipeDataProvider.GetInstance().LoadBarsInRange(ds.BarDataScale, ds.Symbols[symIndex], requestInterval, startRequestDate, DateTime.Now, false);
						// Update/Save History
						if (actualBars != null)
						{
							int numAppended = 0;
							bars.AppendWithCorrections(actualBars, ref numAppended);
                            bars.SecurityName = actualBars.SecurityName;

                            dataStore.SaveBarsObject(bars);
                            dataUpdateMsg.DisplayUpdateMessage("Updating " + ds.Symbols[symIndex] + " at " + DateTime.Now);
						}
					}
					catch (Exception ex)
					{
						dataUpdateMsg.DisplayUpdateMessage(ex.Message + " for symbol " + ds.Symbols[symIndex]);
					}
				}
                else
                {
                    dataUpdateMsg.DisplayUpdateMessage("No new data for " + ds.Symbols[symIndex] + " at " + DateTime.Now);
                }
                
				symIndex++;
				//Display update progress
				dataUpdateMsg.ReportUpdateProgress(symIndex * 100 / ds.Symbols.Count);
			}
		}

		/// <summary>
		/// For each scale held in the store, it gathers the symbols without duplicates and runs
		/// them through UpdateDataSource in a temporary data source. A cancel raised inside
		/// UpdateDataSource stays set, so the check at the next scale returns.
		/// </summary>
		public override void UpdateProvider(IDataUpdateMessage dataUpdateMsg, List<DataSource> dataSources, bool updateNonDSSymbols, bool deleteNonDSSymbols)
		{
			// Reset here so a cancel from a previous run does not stop this one.
			cancelUpdate = false;
			// Update the symbols of each existing scale/interval
			foreach (BarDataScale scale in dataStore.GetExistingBarScales())
			{
				dataUpdateMsg.DisplayUpdateMessage("Updating provider...");
				string scaleMessage = string.Format("Updating scale {0}", scale.ToString());
				dataUpdateMsg.DisplayUpdateMessage(scaleMessage);
				// Cancellation is checked once per scale, after the progress messages have been
				// shown.
				if (cancelUpdate)
					return;

				// Collect the DataSource symbols of this scale/interval
				List<string> dsSymbols = new List<string>();
				// Only data sources with the same scale and bar interval add symbols for this
				// pass.
				foreach (DataSource ds in dataSources)
				{
					if (ds.Scale == scale.Scale && ds.BarInterval == scale.BarInterval)
					{
						foreach (string sym in ds.Symbols)
						{
							if (!dsSymbols.Contains(sym))
								dsSymbols.Add(sym);
						}
					}
				}

				List<string> symbols = new List<string>();
				symbols.AddRange(dsSymbols);

				// Add DataStore symbols if appropriate option selected
				IList<string> diskSymbols = dataStore.GetExistingSymbols(scale.Scale, scale.BarInterval);
				if (updateNonDSSymbols)
				{
					foreach (string sym in diskSymbols)
					{
						if (!symbols.Contains(sym))
							symbols.Add(sym);
					}
				}

				// create a DataSource
				DataSource updateDs = new DataSource(this);
				updateDs.Name = "Symbol Update";
				updateDs.BarDataScale = new BarDataScale(scale.Scale, scale.BarInterval);

				string symbolText = string.Empty;
				// Builds the same trailing-comma format that CreateDataSource writes.
				symbols.ForEach(s => symbolText += s + ",");
				QUIKDataSetSettings dsSettings = new QUIKDataSetSettings();
				dsSettings.SetSymbols(symbolText);
				updateDs.DSString = dsSettings.Serialize();

                UpdateDataSource(updateDs, dataUpdateMsg);
                
				// Should we delete the symbols that not exist in the data sources ?
                
				if (deleteNonDSSymbols)
				{
					int del = 0;
					string deleted = string.Empty;
					// Remove any symbol file that is not in the data sources
					foreach (string sym in diskSymbols)
					{
						if (!dsSymbols.Contains(sym))
						{
							del++;
							dataStore.RemoveFile(sym, scale.Scale, scale.BarInterval);
							if (deleted != string.Empty) deleted += ", ";
							deleted += sym;
						}
					}
					if (del > 0)
					{
                        dataUpdateMsg.DisplayUpdateMessage("Deleting Symbols...");
						dataUpdateMsg.DisplayUpdateMessage("   Deleted " + deleted);
						dataUpdateMsg.DisplayUpdateMessage("   Removed " + del);
					}
			    }
			}
		}

		/// <summary>
		/// For each symbol, it fetches from the last stored update to now when IsNewDataAvailable
		/// says so, otherwise it passes on the empty Bars. The bars are converted to Eastern time
		/// and reported through UpdateCompleted. An exception calls UpdateError for that symbol and
		/// the loop goes on. ProcessingCompleted is called once at the end, even for an empty list.
		/// </summary>
		public override void RequestUpdates(List<string> symbols, DateTime startDate, DateTime endDate, BarScale scale, int barInterval, IUpdateRequestCompleted requestCompleted)
		{
			foreach (string symb in symbols)
			{
				try
				{
					Bars bars = new Bars(symb, scale, barInterval);
					DateTime lastUpdated;

					// Last updated date for the symbol				
					lastUpdated = dataStore.SymbolLastUpdated(symb, scale, barInterval);

					BarDataScale barScale = new BarDataScale(scale, barInterval);
                    string requestInterval = AdjustedBarInterval(barScale);
					
					// Request the data.
					bool isDataAvailable = IsNewDataAvailable(barScale, symb);

                    if (isDataAvailable)
                    {
                        bars = NamedPipeDataProvider.GetInstance().LoadBarsInRange(barScale, symb, requestInterval, lastUpdated, DateTime.Now, false);
                    }

                    // Uses the current time when no bars came back; the value only feeds the debug
                    // log line.
                    DateTime lastBarDate = bars.Count > 0 ? bars.Date[bars.Count - 1] : DateTime.Now;
                    LOG.Debug("Got bars of size " + bars.Count + " real lastupdated is " + lastBarDate.ToString());

                    if (bars != null)
                        bars = MarketManager.ConvertBars(bars, "Eastern Standard Time");

					requestCompleted.UpdateCompleted(bars);
				}
				catch (Exception ex)
				{
					requestCompleted.UpdateError(symb, ex);
				}
			}
			requestCompleted.ProcessingCompleted();
		}

        /// <summary>
        /// Maps the scale to the interval string NamedPipeDataProvider expects. For minute scale
        /// the bar interval is appended to the one-minute constant, so 5-minute bars give that
        /// constant followed by "5". Scales not listed here, such as Second, get an empty string.
        /// </summary>
        private String AdjustedBarInterval(BarDataScale scale) 
        {
            String interval;
            switch (scale.Scale)
            {
                case BarScale.Tick:
                    interval = NamedPipeDataProvider.INTERVAL_TICK;
                    break;
                case BarScale.Minute:
                    interval = NamedPipeDataProvider.INTERVAL_ONE_MINUTE + scale.BarInterval.ToString();
                    break;
                case BarScale.Daily:
                    interval = NamedPipeDataProvider.INTERVAL_ONE_MINUTE;
                    break;
                case BarScale.Monthly:
                    interval = NamedPipeDataProvider.INTERVAL_ONE_MONTH;
                    break;
                case BarScale.Weekly:
                    interval = NamedPipeDataProvider.INTERVAL_ONE_WEEK;
                    break;
                default:
                    // bad, shouldn't get here
                    interval = String.Empty;
                    break;
            }

            return interval;
        }

		/// <summary>
		/// Only sets the flag; running loops stop at their next check.
		/// </summary>
		public override void CancelUpdate()
		{
			cancelUpdate = true;
		}
	
        public override string Description
        { get { return "Static Data Files"; } }

        public override string FriendlyName
        { get { return "QUIK Static Data Files"; }        }

        public override Bitmap Glyph { get { return Resources.GetBitmap(); } }

        public override string URL
        { get { return "http://www.wealth-lab.com"; } }

        public override bool InternalUseOnly { get { return false; } }
 
        /// <summary>
        /// Reports no dynamic update for every bar scale.
        /// </summary>
        public override bool SupportsDynamicUpdate(BarScale scale)
        {
            return false;
        }

        public override bool SupportsProviderUpdate { get { return true; } }

		public override bool SupportsDataSourceUpdate { get { return true; } }

		public override bool CanRequestUpdates { get { return true; } }

		public override bool CanModifySymbols { get { return true; } }

		public override bool CanDeleteSymbolDataFile { get { return true; } }

		public override bool CanEditSymbolDataFile { get { return false; } }

		public override bool DataSourceNameReadOnly { get { return false; } }
        
		/// <summary>
		/// Checks only the host's on-demand update setting; there is no time-of-day window.
		/// </summary>
		private bool WithinUpdateWindow()
		{
			return base.DataHost.OnDemandUpdateEnabled;
		}

        /// <summary>
        /// Returns a new, empty list on every access.
        /// </summary>
        public override IList<DataBehaviorUserControl> ExtendedBehaviors {
            get {
                List<DataBehaviorUserControl> list = new List<DataBehaviorUserControl>();

                return list;
            } 
        }

		public override BarDataStore DataStore { get { return dataStore; } } 


        /// <summary>
        /// Removes the file for the data source's scale and interval when the store holds it;
        /// otherwise it does nothing.
        /// </summary>
        public override void DeleteSymbolDataFile(DataSource ds, string symbol)
        {
            if (dataStore.ContainsSymbol(symbol, ds.Scale, ds.BarInterval))
                dataStore.RemoveFile(symbol, ds.Scale, ds.BarInterval);
        }
    

    }
}
