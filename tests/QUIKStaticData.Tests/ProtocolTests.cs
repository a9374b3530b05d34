/*
 * Feeds hand-built byte streams to NamedPipeDataProvider.LoadBars over named pipes and checks the
 * bars it returns or the error it raises. Header, Bar and End write messages in the order the
 * quote server sends them, Bytes collects them, and Load serves the bytes on the pipe LoadBars
 * opens before calling it.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using WealthLab;
using Xunit;

namespace QUIKStaticData.Tests
{
    public class ProtocolTests
    {
        /// <summary>
        /// The local date is marked as UTC, so ToFileTimeUtc encodes its midnight without a
        /// time-zone shift.
        /// </summary>
        private static readonly DateTime Today = DateTime.SpecifyKind(DateTime.Now.Date, DateTimeKind.Utc);

        private static byte[] Bytes(Action<BinaryWriter> write)
        {
            using (MemoryStream stream = new MemoryStream())
            using (BinaryWriter writer = new BinaryWriter(stream))
            {
                write(writer);
                writer.Flush();
                return stream.ToArray();
            }
        }

        /// <summary>
        /// Handshake, security name "ABC" and the period.
        /// </summary>
        private static void Header(BinaryWriter w, int period)
        {
            w.Write((short)1); w.Write((short)2);
            // The 3 is the name's byte count and must match the bytes that follow; the header
            // totals 17 bytes when the encoding gives one byte per letter.
            w.Write((short)2); w.Write((short)3); w.Write(Encoding.Default.GetBytes("ABC"));
            w.Write((short)6); w.Write(period);
        }

        private static void Bar(BinaryWriter w, DateTime time, double close)
        {
            w.Write((short)8); w.Write(time.ToFileTimeUtc());
            w.Write(1.0); w.Write(2.0); w.Write(0.5); w.Write(close); w.Write(100.0);
        }

        private static void End(BinaryWriter w)
        {
            w.Write((short)9); w.Write(0);
        }

        /// <summary>
        /// Serves the bytes on the pipe that LoadBars asks for, then loads the bars.
        /// </summary>
        private static Bars Load(string symbol, BarDataScale scale, string interval, string scaleName, bool updateBars, byte[] bytes)
        {
            // The pipe name is built from the symbol, interval and scale name, so each test's
            // distinct symbol gives it its own pipe.
            Terminal.ServeRaw("@QuoteDs#" + symbol + "#" + interval + "#" + scaleName + "#Data", bytes);
            return NamedPipeDataProvider.GetInstance().LoadBars(scale, symbol, interval, updateBars);
        }

        private static readonly BarDataScale Daily = new BarDataScale(BarScale.Daily, 1);

        [Fact]
        public void LoadBarsFailsOnWrongHandshakeAndUnknownMessage()
        {
            // A first code of 3 instead of 1 must fail the handshake.
            Exception handshake = Assert.ThrowsAny<Exception>(() => Load("PRHS", Daily, "M", "D", false,
                Bytes(w => { w.Write((short)3); w.Write((short)2); })));
            Assert.Equal("CommandProtocol type not kRequestType", handshake.Message);

            // A valid header and bar followed by the code 42, which is no known message, must fail
            // the whole load.
            Exception unknown = Assert.ThrowsAny<Exception>(() => Load("PRUM", Daily, "M", "D", false,
                Bytes(w => { Header(w, -1); Bar(w, Today.AddDays(-1), 3); w.Write((short)42); })));
            Assert.Equal("Invalid message response type", unknown.Message);
        }

        [Fact]
        public void LoadBarsKeepsBarsReadBeforeTruncatedBar()
        {
            Bars bars = Load("PRTB", Daily, "M", "D", false, Bytes(w =>
            {
                Header(w, -1);
                Bar(w, Today.AddDays(-3), 3);
                Bar(w, Today.AddDays(-2), 4);
                // The third bar stops after its open price and 4 of the high's 8 bytes, with no
                // end message; the two whole bars before it must survive.
                w.Write((short)8); w.Write(Today.AddDays(-1).ToFileTimeUtc()); w.Write(1.0); w.Write(2.0f);
            }));

            Assert.Equal("ABC", bars.SecurityName);
            Assert.Equal(new[] { 3.0, 4.0 }, bars.Close);
        }

        [Fact]
        public void LoadBarsReadsMessagesThatArriveInPieces()
        {
            byte[] bytes = Bytes(w => { Header(w, -1); Bar(w, Today.AddDays(-2), 3); Bar(w, Today.AddDays(-1), 4); End(w); });
            // The 17 header bytes plus 14 put the split 4 bytes into the first bar's open price,
            // after its 2-byte code and 8-byte time.
            int insideFirstOpen = Bytes(w => Header(w, -1)).Length + 14;

            Terminal.ServeRawInTwoWrites("@QuoteDs#PRPC#M#D#Data", bytes, insideFirstOpen);
            Bars bars = NamedPipeDataProvider.GetInstance().LoadBars(Daily, "PRPC", "M", false);

            Assert.Equal(new[] { 3.0, 4.0 }, bars.Close);
        }

        [Fact]
        public void LoadBarsSkipsPauseAndNoDataAndMovesMinuteTimesByIntervalButNotTicks()
        {
            DateTime start = new DateTime(2024, 1, 9, 10, 0, 0, DateTimeKind.Utc);
            // Codes 5 and 7 (the latter with a 4-byte payload) come between the bars and must add
            // no bars.
            Bars bars = Load("PRPN", new BarDataScale(BarScale.Minute, 5), "M5", "M5", false, Bytes(w =>
            {
                Header(w, 5);
                w.Write((short)5);
                Bar(w, start, 3);
                w.Write((short)7); w.Write(1000);
                Bar(w, start.AddMinutes(5), 4);
                End(w);
            }));

            Assert.Equal(BarScale.Minute, bars.Scale);
            // Minute bars come back one interval later: the bar sent at 10:00 is dated 10:05 and
            // the one sent at 10:05 is dated 10:10, while the tick bar at 10:00 keeps its time.
            Assert.Equal(new[] { start.AddMinutes(5), start.AddMinutes(10) }, bars.Date);

            Bars ticks = Load("PRTK", new BarDataScale(BarScale.Tick, 1), "T", "M", false,
                Bytes(w => { Header(w, 0); Bar(w, start, 3); End(w); }));
            Assert.Equal(new[] { start }, ticks.Date);
        }

        [Fact]
        public void LoadBarsDropsTodaysDailyBarUnlessUpdating()
        {
            byte[] bytes = Bytes(w => { Header(w, -1); Bar(w, Today.AddDays(-1), 3); Bar(w, Today, 4); End(w); });

            // Without updating, the bar dated today is dropped and only yesterday's close of 3
            // remains; with updating, both closes come back.
            Assert.Equal(new[] { 3.0 }, Load("PRDT", Daily, "M", "D", false, bytes).Close);
            Assert.Equal(new[] { 3.0, 4.0 }, Load("PRDU", Daily, "M", "D", true, bytes).Close);
        }
    }
}
