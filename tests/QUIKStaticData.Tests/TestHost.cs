using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using MileVio.QUIKStaticData;
using WealthLab;
using Xunit;

// WinForms and the shared store folders are used from one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace QUIKStaticData.Tests
{
    /// <summary>
    /// The host's side of the plug-in for tests: a fresh data folder, and every callback recorded.
    /// </summary>
    internal sealed class TestHost : IDataHost, IDataUpdateMessage, IUpdateRequestCompleted
    {
        public TestHost()
        {
            DataFolder = Path.Combine(Path.GetTempPath(), "quik-tests-" + Guid.NewGuid().ToString("N"));
            OnDemandUpdateEnabled = true;
            Provider = new MileVio.QUIKStaticData.QUIKStaticData();
            Provider.Initialize(this);
        }

        public bool OnDemandUpdateEnabled { get; set; }
        public string DataFolder { get; private set; }
        public MileVio.QUIKStaticData.QUIKStaticData Provider { get; private set; }
        public List<string> Messages = new List<string>();
        public List<int> Progress = new List<int>();
        public List<Bars> Completed = new List<Bars>();
        public List<string> Errors = new List<string>();
        public int ProcessingCompletedCalls;
        public Action<string> OnMessage = delegate { };

        public void DisplayUpdateMessage(string message) { Messages.Add(message); OnMessage(message); }
        public void ReportUpdateProgress(int progress) { Progress.Add(progress); }
        public void UpdateCompleted(Bars bars) { Completed.Add(bars); }
        public void UpdateError(string symbol, Exception ex) { Errors.Add(symbol + ": " + ex.Message); }
        public void ProcessingCompleted() { ProcessingCompletedCalls++; }

        /// <summary>
        /// Runs the wizard as a host does: the page in a form, a scale picked, symbols typed, Next,
        /// then CreateDataSource, named with the suggested name.
        /// </summary>
        public DataSource CreateDataSource(int scaleIndex, int? interval, string symbols)
        {
            using (Form form = new Form())
            {
                UserControl page = Provider.WizardFirstPage();
                form.Controls.Add(page);
                form.Show();
                ((ComboBox)page.Controls["cmbBoxBarScale"]).SelectedIndex = scaleIndex;
                if (interval.HasValue)
                    ((ComboBox)page.Controls["cmbBoxIntradayIntervals"]).SelectedItem = interval.Value;
                page.Controls["rchBoxSymbols"].Text = symbols;
                Assert.Null(Provider.WizardNextPage(page));
            }
            DataSource ds = Provider.CreateDataSource();
            ds.Name = Provider.SuggestedDataSourceName;
            return ds;
        }
    }
}
