// Stand-in for the host application's plug-in API (WealthLab): the store of a provider's bar files.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace WealthLab
{
    /// <summary>
    /// Keeps one file per symbol and scale under the host's DataFolder, in a folder named after the
    /// scale ("Minute-5"). A file holds the security name on its first line, then one bar a line:
    /// yyyy-MM-dd HH:mm:ss,open,high,low,close,volume.
    /// </summary>
    public class BarDataStore
    {
        public BarDataStore(IDataHost dataHost, StaticDataProvider provider)
        {
            m_dataHost = dataHost;
        }

        public bool ContainsSymbol(string symbol, BarScale scale, int barInterval)
        {
            return File.Exists(FilePath(symbol, scale, barInterval));
        }

        /// <summary>
        /// Adds the stored bars of the symbol, scale and interval of bars to it.
        /// </summary>
        public void LoadBarsObject(Bars bars)
        {
            string[] lines = File.ReadAllLines(FilePath(bars.Symbol, bars.Scale, bars.BarInterval));
            bars.SecurityName = lines[0];
            for (int i = 1; i < lines.Length; i++)
            {
                string[] fields = lines[i].Split(',');
                bars.Add(DateTime.ParseExact(fields[0], DateFormat, CultureInfo.InvariantCulture), ParseValue(fields[1]),
                    ParseValue(fields[2]), ParseValue(fields[3]), ParseValue(fields[4]), ParseValue(fields[5]));
            }
        }

        public void SaveBarsObject(Bars bars)
        {
            string path = FilePath(bars.Symbol, bars.Scale, bars.BarInterval);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            List<string> lines = new List<string> { bars.SecurityName };
            for (int i = 0; i < bars.Count; i++)
            {
                lines.Add(string.Join(",", bars.Date[i].ToString(DateFormat, CultureInfo.InvariantCulture),
                    FormatValue(bars.Open[i]), FormatValue(bars.High[i]), FormatValue(bars.Low[i]),
                    FormatValue(bars.Close[i]), FormatValue(bars.Volume[i])));
            }
            File.WriteAllLines(path, lines);
        }

        /// <summary>
        /// Date of the last stored bar, DateTime.MinValue if there is none.
        /// </summary>
        public DateTime SymbolLastUpdated(string symbol, BarScale scale, int barInterval)
        {
            if (!ContainsSymbol(symbol, scale, barInterval))
                return DateTime.MinValue;
            Bars bars = new Bars(symbol, scale, barInterval);
            LoadBarsObject(bars);
            return bars.Count > 0 ? bars.Date[bars.Count - 1] : DateTime.MinValue;
        }

        /// <summary>
        /// The latest of the symbol's last stored bars over all stored scales.
        /// </summary>
        public DateTime SymbolLastUpdated(string symbol)
        {
            DateTime lastUpdated = DateTime.MinValue;
            foreach (BarDataScale scale in GetExistingBarScales())
            {
                DateTime updated = SymbolLastUpdated(symbol, scale.Scale, scale.BarInterval);
                if (updated > lastUpdated)
                    lastUpdated = updated;
            }
            return lastUpdated;
        }

        public IList<BarDataScale> GetExistingBarScales()
        {
            List<BarDataScale> scales = new List<BarDataScale>();
            if (Directory.Exists(m_dataHost.DataFolder))
            {
                foreach (string folder in Directory.GetDirectories(m_dataHost.DataFolder))
                {
                    string[] parts = Path.GetFileName(folder).Split('-');
                    scales.Add(new BarDataScale((BarScale)Enum.Parse(typeof(BarScale), parts[0]), int.Parse(parts[1], CultureInfo.InvariantCulture)));
                }
            }
            return scales;
        }

        public IList<string> GetExistingSymbols(BarScale scale, int barInterval)
        {
            List<string> symbols = new List<string>();
            string folder = Path.GetDirectoryName(FilePath(string.Empty, scale, barInterval));
            if (Directory.Exists(folder))
            {
                foreach (string file in Directory.GetFiles(folder, "*" + FileExtension))
                    symbols.Add(Path.GetFileNameWithoutExtension(file));
            }
            return symbols;
        }

        public void RemoveFile(string symbol, BarScale scale, int barInterval)
        {
            File.Delete(FilePath(symbol, scale, barInterval));
        }

        private string FilePath(string symbol, BarScale scale, int barInterval)
        {
            return Path.Combine(m_dataHost.DataFolder, scale + "-" + barInterval, symbol + FileExtension);
        }

        private static double ParseValue(string text)
        {
            return double.Parse(text, CultureInfo.InvariantCulture);
        }

        private static string FormatValue(double value)
        {
            return value.ToString("R", CultureInfo.InvariantCulture);
        }

        private const string DateFormat = "yyyy-MM-dd HH:mm:ss";
        private const string FileExtension = ".csv";
        private readonly IDataHost m_dataHost;
    }
}
