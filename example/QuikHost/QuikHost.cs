// The host application's part, played by a small program: it loads the plug-in as the host does,
// runs its wizard page in a window, then takes commands from standard input. It is not the host.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using MileVio.QUIKStaticData;
using WealthLab;

namespace QuikHost
{
    /// <summary>
    /// The host's side of the plug-in: on-demand update on, the data folder from the command line,
    /// and every update callback printed.
    /// </summary>
    internal sealed class Host : IDataHost, IDataUpdateMessage, IUpdateRequestCompleted
    {
        /// <summary>
        /// Resolves the folder against the working directory once, so a relative argument such as
        /// the default "data" becomes an absolute path; BarDataStore builds every bar file path by
        /// combining it with DataFolder.
        /// </summary>
        public Host(string dataFolder)
        {
            DataFolder = Path.GetFullPath(dataFolder);
        }

        public bool OnDemandUpdateEnabled { get { return true; } }
        public string DataFolder { get; private set; }

        /// <summary>
        /// Each callback prints one line: UpdateDataSource and UpdateProvider report through the
        /// first two, as the IDataUpdateMessage passed to them, and RequestUpdates reports through
        /// the other three.
        /// </summary>
        public void DisplayUpdateMessage(string message) { Console.WriteLine("message: " + message); }
        public void ReportUpdateProgress(int progress) { Console.WriteLine("progress: " + progress + "%"); }
        public void UpdateCompleted(Bars bars) { Console.WriteLine("completed: " + bars.Symbol + ", " + bars.Count + " bars"); }
        public void UpdateError(string symbol, Exception ex) { Console.WriteLine("error: " + symbol + ": " + ex.Message); }
        public void ProcessingCompleted() { Console.WriteLine("processing completed"); }
    }

    /// <summary>
    /// mono QuikHost.exe [DATA_FOLDER]: the wizard, then the commands that Usage lists.
    /// </summary>
    internal static class Program
    {
        /// <summary>
        /// Printed once the data source exists, and again for any unknown command or for a command
        /// with the wrong number of words.
        /// </summary>
        private const string Usage = "commands: symbols | modify A,B,... | chart SYM [MAXBARS] | update | updates | " +
            "provider [all] [delete] | delete SYM | market SYM | quit";

        /// <summary>
        /// Windows Forms expects its UI thread to be a single-threaded apartment, and the wizard
        /// window runs on the main thread.
        /// </summary>
        [STAThread]
        private static int Main(string[] args)
        {
            Host host = new Host(args.Length > 0 ? args[0] : "data");
            QUIKStaticData provider = new QUIKStaticData();
            // The provider receives the host before any other call, including the wizard.
            provider.Initialize(host);
            if (!RunWizard(provider))
            {
                Console.WriteLine("The wizard was closed without Next: no data source.");
                return 1;
            }

            // The name must be set before Symbols is read: the tests expect an empty symbol list
            // from a data source whose Name is null.
            DataSource ds = provider.CreateDataSource();
            ds.Name = provider.SuggestedDataSourceName;
            Console.WriteLine(ds.Name + ": " + ds.BarDataScale + ", symbols " + string.Join(",", ds.Symbols));
            Console.WriteLine(Usage);

            string line;
            // Runs until standard input ends or a line reads quit after trimming; splitting drops
            // empty entries, so repeated spaces between words are harmless.
            while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
                Run(provider, host, ds, line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries));
            return 0;
        }

        /// <summary>
        /// Shows the wizard page with the glyph and a Next button; true once Next was pressed.
        /// </summary>
        private static bool RunWizard(QUIKStaticData provider)
        {
            bool next = false;
            UserControl page = provider.WizardFirstPage();
            // The 36 pixels below the page hold the button row: Next spans page.Height+6 to
            // page.Height+29 and ends 8 pixels from the right edge (Width-83+75), matching the
            // glyph's 8-pixel left margin.
            Form form = new Form { Text = provider.FriendlyName, ClientSize = new Size(page.Width, page.Height + 36) };
            PictureBox glyph = new PictureBox { Image = provider.Glyph, Location = new Point(8, page.Height + 10), Size = new Size(16, 16) };
            Button nextButton = new Button { Text = "Next", Location = new Point(page.Width - 83, page.Height + 6), Size = new Size(75, 23) };
            // WizardNextPage gets the filled-in page before the form closes; the page it returns
            // is not shown, so the wizard here is a single page.
            nextButton.Click += delegate
            {
                provider.WizardNextPage(page);
                next = true;
                form.Close();
            };
            form.Controls.AddRange(new Control[] { page, glyph, nextButton });
            // Blocks until the form closes; closing it any way other than Next leaves next false,
            // and Main then exits with 1.
            Application.Run(form);
            return next;
        }

        /// <summary>
        /// Dispatches on the first word; an empty line yields an empty command, which falls through
        /// to Usage like any unmatched form.
        /// </summary>
        private static void Run(QUIKStaticData provider, Host host, DataSource ds, string[] words)
        {
            string command = words.Length > 0 ? words[0] : string.Empty;
            if (command == "symbols")
                Console.WriteLine(string.Join(",", ds.Symbols));
            else if (command == "modify" && words.Length == 2)
            {
                // The DSString that ModifySymbols returns is stored back here; Symbols reparses
                // DSString on every access, so the next line shows the result.
                ds.DSString = provider.ModifySymbols(ds, new List<string>(words[1].Split(',')));
                Console.WriteLine(string.Join(",", ds.Symbols));
            }
            else if (command == "chart" && (words.Length == 2 || words.Length == 3))
                PrintBars(provider.RequestData(ds, words[1], DateTime.MinValue, DateTime.MaxValue, words.Length == 3 ? int.Parse(words[2]) : 0, false));
            else if (command == "update")
                provider.UpdateDataSource(ds, host);
            else if (command == "updates")
                provider.RequestUpdates(ds.Symbols, DateTime.MinValue, DateTime.Now, ds.Scale, ds.BarInterval, host);
            else if (command == "provider")
            {
                // The flags may appear anywhere on the line, so "provider delete all" equals
                // "provider all delete"; all sets updateNonDSSymbols and delete sets
                // deleteNonDSSymbols.
                List<string> options = new List<string>(words);
                provider.UpdateProvider(host, new List<DataSource> { ds }, options.Contains("all"), options.Contains("delete"));
            }
            else if (command == "delete" && words.Length == 2)
                provider.DeleteSymbolDataFile(ds, words[1]);
            else if (command == "market" && words.Length == 2)
            {
                // Only the times of day are printed, since MarketInfo's open and close carry
                // meaning only in their time part.
                MarketInfo market = provider.GetMarketInfo(words[1]);
                Console.WriteLine(market.Name + ", " + market.TimeZoneName + ", " + market.OpenTimeNative.ToString("HH:mm:ss") +
                    " to " + market.CloseTimeNative.ToString("HH:mm:ss"));
            }
            else
                Console.WriteLine(Usage);
        }

        private static void PrintBars(Bars bars)
        {
            // One header line, then one line per bar; prices and volume use the current culture's
            // number format, because they are concatenated without a format provider.
            Console.WriteLine(bars.Symbol + " (" + bars.SecurityName + "): " + bars.Count + " bars");
            for (int i = 0; i < bars.Count; i++)
                Console.WriteLine(bars.Date[i].ToString("yyyy-MM-dd HH:mm:ss") + " " + bars.Open[i] + " " + bars.High[i] + " " +
                    bars.Low[i] + " " + bars.Close[i] + " " + bars.Volume[i]);
        }
    }
}
