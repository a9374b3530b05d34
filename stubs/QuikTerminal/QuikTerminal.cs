// Stand-in for the QUIK trading terminal's quote export: serves a symbol's bars, read from a CSV
// file, over a named pipe in the terminal's protocol. It is not the terminal.
using System;
using System.Globalization;
using System.IO;
using System.IO.Pipes;
using System.Text;
using System.Threading;

namespace QuikTerminal
{
    /// <summary>
    /// mono QuikTerminal.exe PIPE PERIOD FILE [PIPE PERIOD FILE ...] serves each PIPE until killed.
    /// PERIOD is the terminal's period code: minutes, 0 for ticks, -1 daily, -2 weekly, -3 monthly.
    /// </summary>
    public static class QuoteServer
    {
        public static int Main(string[] args)
        {
            if (args.Length == 0 || args.Length % 3 != 0)
            {
                Console.Error.WriteLine("usage: QuikTerminal.exe PIPE PERIOD FILE [PIPE PERIOD FILE ...]");
                return 2;
            }
            for (int i = 0; i < args.Length; i += 3)
            {
                string pipeName = args[i];
                int period = int.Parse(args[i + 1], CultureInfo.InvariantCulture);
                string file = args[i + 2];
                new Thread(() => Serve(pipeName, stream => WriteQuotes(stream, period, file))).Start();
                Console.WriteLine("Serving " + file + " on " + pipeName);
            }
            return 0;
        }

        /// <summary>
        /// Waits for a connection on the pipe, lets write send to it, closes it, and so on forever.
        /// </summary>
        public static void Serve(string pipeName, Action<Stream> write)
        {
            while (true)
            {
                using (NamedPipeServerStream server = new NamedPipeServerStream(pipeName, PipeDirection.InOut))
                {
                    server.WaitForConnection();
                    write(server);
                }
            }
        }

        /// <summary>
        /// Writes the handshake, the security name (the file's name without extension), the scale,
        /// one bar message per CSV line (yyyy-MM-dd HH:mm:ss,open,high,low,close,volume, UTC) and the
        /// end message, each message whole in one Write.
        /// </summary>
        public static void WriteQuotes(Stream stream, int period, string file)
        {
            Send(stream, w => { w.Write((short)1); w.Write((short)2); });
            byte[] name = Encoding.Default.GetBytes(Path.GetFileNameWithoutExtension(file));
            Send(stream, w => { w.Write((short)2); w.Write((short)name.Length); w.Write(name); });
            Send(stream, w => { w.Write((short)6); w.Write(period); });
            foreach (string line in File.ReadAllLines(file))
            {
                if (line.Trim().Length == 0)
                    continue;
                string[] fields = line.Split(',');
                DateTime time = DateTime.ParseExact(fields[0], "yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture,
                    DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal);
                Send(stream, w =>
                {
                    w.Write((short)8);
                    w.Write(time.ToFileTimeUtc());
                    for (int i = 1; i <= 5; i++)
                        w.Write(double.Parse(fields[i], CultureInfo.InvariantCulture));
                });
            }
            Send(stream, w => { w.Write((short)9); w.Write(0); });
        }

        private static void Send(Stream stream, Action<BinaryWriter> write)
        {
            using (MemoryStream message = new MemoryStream())
            using (BinaryWriter writer = new BinaryWriter(message))
            {
                write(writer);
                writer.Flush();
                stream.Write(message.GetBuffer(), 0, (int)message.Length);
            }
        }
    }
}
