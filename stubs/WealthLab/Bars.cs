// Stand-in for the host application's plug-in API (WealthLab): bar scales and bar series.
using System;
using System.Collections.Generic;

namespace WealthLab
{
    /// <summary>
    /// Time frame of a bar series.
    /// </summary>
    public enum BarScale { Tick, Minute, Daily, Weekly, Monthly }

    /// <summary>
    /// A bar scale together with its interval, e.g. 5-minute bars.
    /// </summary>
    public struct BarDataScale
    {
        public BarDataScale(BarScale scale, int barInterval) : this()
        {
            Scale = scale;
            BarInterval = barInterval;
        }

        public BarScale Scale { get; set; }
        public int BarInterval { get; set; }

        /// <summary>
        /// True for tick and minute bars.
        /// </summary>
        public bool IsIntraday
        {
            get { return Scale == BarScale.Tick || Scale == BarScale.Minute; }
        }

        /// <summary>
        /// "Minute 5" for intraday scales, the scale name alone ("Daily") for the others.
        /// </summary>
        public override string ToString()
        {
            return IsIntraday ? Scale + " " + BarInterval : Scale.ToString();
        }
    }

    /// <summary>
    /// A symbol's bar series in date order.
    /// </summary>
    public class Bars
    {
        public Bars(string symbol, BarScale scale, int barInterval)
        {
            m_symbol = symbol;
            m_scale = scale;
            m_barInterval = barInterval;
        }

        /// <summary>
        /// An empty series with the same symbol, scale, interval and security name.
        /// </summary>
        public Bars(Bars source) : this(source.Symbol, source.Scale, source.BarInterval)
        {
            SecurityName = source.SecurityName;
        }

        public string Symbol { get { return m_symbol; } }
        public BarScale Scale { get { return m_scale; } }
        public int BarInterval { get { return m_barInterval; } }
        public string SecurityName { get; set; }
        public int Count { get { return m_date.Count; } }
        public IList<DateTime> Date { get { return m_date; } }
        public IList<double> Open { get { return m_open; } }
        public IList<double> High { get { return m_high; } }
        public IList<double> Low { get { return m_low; } }
        public IList<double> Close { get { return m_close; } }
        public IList<double> Volume { get { return m_volume; } }

        public void Add(DateTime date, double open, double high, double low, double close, double volume)
        {
            Insert(m_date.Count, date, open, high, low, close, volume);
        }

        /// <summary>
        /// Merges the source bars: a bar at a date already held replaces it, the others are
        /// inserted at their date. numAppended counts the inserted bars.
        /// </summary>
        public void AppendWithCorrections(Bars source, ref int numAppended)
        {
            for (int i = 0; i < source.Count; i++)
            {
                int index = m_date.BinarySearch(source.Date[i]);
                if (index >= 0)
                {
                    m_open[index] = source.Open[i];
                    m_high[index] = source.High[i];
                    m_low[index] = source.Low[i];
                    m_close[index] = source.Close[i];
                    m_volume[index] = source.Volume[i];
                }
                else
                {
                    Insert(~index, source.Date[i], source.Open[i], source.High[i], source.Low[i], source.Close[i], source.Volume[i]);
                    numAppended++;
                }
            }
        }

        private void Insert(int index, DateTime date, double open, double high, double low, double close, double volume)
        {
            m_date.Insert(index, date);
            m_open.Insert(index, open);
            m_high.Insert(index, high);
            m_low.Insert(index, low);
            m_close.Insert(index, close);
            m_volume.Insert(index, volume);
        }

        private readonly string m_symbol;
        private readonly BarScale m_scale;
        private readonly int m_barInterval;
        private readonly List<DateTime> m_date = new List<DateTime>();
        private readonly List<double> m_open = new List<double>();
        private readonly List<double> m_high = new List<double>();
        private readonly List<double> m_low = new List<double>();
        private readonly List<double> m_close = new List<double>();
        private readonly List<double> m_volume = new List<double>();
    }
}
