using System;
using System.IO;
using System.Threading;
using QuikTerminal;

namespace QUIKStaticData.Tests
{
    /// <summary>
    /// Serves pipes in-process for the tests, on background threads that end with the test run.
    /// </summary>
    internal static class Terminal
    {
        /// <summary>
        /// Serves CSV bar lines as the terminal stand-in does, under the given security name.
        /// </summary>
        public static void Serve(string pipeName, int period, string securityName, params string[] csvLines)
        {
            string folder = Path.Combine(Path.GetTempPath(), "quik-terminal-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            string file = Path.Combine(folder, securityName + ".csv");
            File.WriteAllLines(file, csvLines);
            Start(pipeName, stream => QuoteServer.WriteQuotes(stream, period, file));
        }

        /// <summary>
        /// Serves the raw bytes, all in one Write, to each connection.
        /// </summary>
        public static void ServeRaw(string pipeName, byte[] bytes)
        {
            Start(pipeName, stream => stream.Write(bytes, 0, bytes.Length));
        }

        /// <summary>
        /// Serves the raw bytes to each connection in two Writes, split at splitAt, with a pause
        /// between them, so that the reader gets the first part alone.
        /// </summary>
        public static void ServeRawInTwoWrites(string pipeName, byte[] bytes, int splitAt)
        {
            Start(pipeName, stream =>
            {
                stream.Write(bytes, 0, splitAt);
                stream.Flush();
                Thread.Sleep(300);
                stream.Write(bytes, splitAt, bytes.Length - splitAt);
            });
        }

        private static void Start(string pipeName, Action<Stream> write)
        {
            new Thread(() => QuoteServer.Serve(pipeName, write)) { IsBackground = true }.Start();
        }
    }
}
