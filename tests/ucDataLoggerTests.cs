/*
 * Tests the data-logger panel as the program hosts it, inside a shown Form1, driving it only
 * through its own button and its Windows Forms timers. Each test gets a new instance, so the
 * constructor shortens the measure period to 20 ms, points the save path at a fresh temp
 * directory, and Dispose closes the form and deletes that directory. PumpUntil keeps the message
 * loop running so timer ticks reach the panel, and the assertions then read the CSV parts named by
 * LogFile.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Arduino_LIN_Contol;
using Xunit;
using ZTPD_2210_Eval;

namespace DataLogger.Tests
{
    // Drives the panel as the program holds it: inside a shown Form1, through its own buttons and timers.
    public class ucDataLoggerTests : IDisposable
    {
        /// <summary>
        /// A random name keeps runs apart; the directory may never be created, which is why Dispose
        /// checks that it exists first.
        /// </summary>
        private readonly string _dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        private readonly Form1 _form;
        private readonly ucDataLogger _logger;

        public ucDataLoggerTests()
        {
            // This is shortened from 1000 so rows build up within milliseconds, and it is set
            // before the form is constructed.
            Form1._MeasurePeriod = 20;
            _form = new Form1();
            _form.Show();
            _logger = (ucDataLogger)_form.Controls.Find("ucDataLogger1", true).Single();
            // The File Name box is left as the panel fills it, as a user who types no name leaves it.
            Find("textBoxSaveLogPath").Text = _dir;
        }

        public void Dispose()
        {
            _form.Dispose();
            if (Directory.Exists(_dir))
                Directory.Delete(_dir, true);
        }

        /// <summary>
        /// The search is recursive, and Single throws if the name matches no control or more than
        /// one.
        /// </summary>
        private Control Find(string name)
        {
            return _logger.Controls.Find(name, true).Single();
        }

        private void StartStop()
        {
            ((Button)Find("buttonSaveLogStartStop")).PerformClick();
        }

        private int Count()
        {
            return int.Parse(Find("textBoxMesureCount").Text);
        }

        private void PumpUntil(Func<bool> done)
        {
            // This is a 30-second deadline; the final Assert fails the test if the condition still
            // does not hold after it.
            var end = DateTime.Now.AddSeconds(30);
            while (!done() && DateTime.Now < end)
            {
                // Timer ticks run on this thread, so without DoEvents the condition could never
                // change while the test waits.
                Application.DoEvents();
                Thread.Sleep(5);
            }
            Assert.True(done());
        }

        private string LogFile(int main, int part)
        {
            // For example, main 1 and part 2 give LogData_00001-2.csv.
            return Path.Combine(_dir, string.Format("LogData_{0:00000}-{1}.csv", main, part));
        }

        private static void AssertRow(string line, string values)
        {
            // A row is a bracketed timestamp to the millisecond, two spaces, a comma, then the
            // values; empty values leave the row ending at that comma.
            Assert.Matches(@"^\[\d{4}-\d\d-\d\d \d\d:\d\d:\d\d\.\d{3}\]  ," + values + "$", line);
        }

        [Fact]
        public void StartWritesHeaderAndRowsAndStopClosesTheFile()
        {
            int stops = 0;
            _logger.EvtLogDataStart += () => "A,B";
            _logger.EvtLogDataPeriodic += () => "1,2";
            _logger.EvtLogDataStop += () => { stops++; return ""; };

            StartStop();
            Assert.Equal("Logging Stop", Find("buttonSaveLogStartStop").Text);
            Assert.Equal(Color.GreenYellow, Find("buttonSaveLogStatus").BackColor);
            // This waits until the elapsed time shows at least one second, which at 20 ms is
            // roughly 50 ticks.
            PumpUntil(() => Find("textBoxMesureTime").Text != "00:00:00");
            StartStop();

            string[] lines = File.ReadAllLines(LogFile(1, 1));
            Assert.Equal("Time,A,B", lines[0]);
            // The displayed counter must equal the data rows, excluding the header line.
            Assert.Equal(Count(), lines.Length - 1);
            Assert.True(lines.Length > 2);
            foreach (string line in lines.Skip(1))
                AssertRow(line, "1,2");
            Assert.Matches(@"^00:00:0[1-9]$", Find("textBoxMesureTime").Text);
            Assert.Equal(1, stops);
            Assert.Equal("Logging Start", Find("buttonSaveLogStartStop").Text);
            Assert.Equal(Color.Gray, Find("buttonSaveLogStatus").BackColor);
        }

        [Fact]
        public void NextStartTakesTheNextNumberWithThePlaceholderHeader()
        {
            StartStop();
            PumpUntil(() => Count() > 0);
            StartStop();
            string first = File.ReadAllText(LogFile(1, 1));

            StartStop();
            StartStop();

            Assert.Equal(first, File.ReadAllText(LogFile(1, 1)));
            // With no start handler attached, the header falls back to the placeholder title, and
            // a run without pumping holds only that header.
            Assert.Equal(new[] { "Time,LogDataTitle" }, File.ReadAllLines(LogFile(2, 1)));
        }

        [Fact]
        public void TheHundredThousandthRowEndsThePartAndTheNextRowGoesToTheNextPart()
        {
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.NonPublic;
            StartStop();
            // The counter is set to 99999, so the first tick writes row 100000 into part 1 (header
            // plus one row), and the second tick opens part 2.
            typeof(ucDataLogger).GetField("MesureCount", flags).SetValue(_logger, 99999);
            MethodInfo tick = typeof(ucDataLogger).GetMethod("logTimerPeriodicEvent", flags);
            // The handler is called directly with a null sender, so no timer wait is needed.
            tick.Invoke(_logger, new object[] { null, EventArgs.Empty });
            tick.Invoke(_logger, new object[] { null, EventArgs.Empty });
            StartStop();

            string[] part1 = File.ReadAllLines(LogFile(1, 1));
            string[] part2 = File.ReadAllLines(LogFile(1, 2));
            Assert.Equal(2, part1.Length);
            Assert.Equal(2, part2.Length);
            Assert.Equal("Time,LogDataTitle", part2[0]);
            AssertRow(part2[1], "");
            Assert.Equal(100001, Count());
        }

        [Fact]
        public void AnEmptyFilePathShowsTheMessageAndDoesNotStart()
        {
            Find("textBoxSaveLogPath").Text = "";
            bool closed = false;
            // StartStop does not return while the message box is open, so this timer fires inside
            // that modal loop and closes every other visible form.
            var closer = new System.Windows.Forms.Timer { Interval = 100 };
            closer.Tick += (s, e) =>
            {
                foreach (Form box in Application.OpenForms.Cast<Form>().Where(f => f != _form && f.Visible).ToList())
                {
                    box.Close();
                    closed = true;
                }
            };
            closer.Start();
            StartStop();
            closer.Dispose();

            Assert.True(closed);
            Assert.Equal("Logging Start", Find("buttonSaveLogStartStop").Text);
            Assert.Equal(Color.Gray, Find("buttonSaveLogStatus").BackColor);
        }

        [Fact]
        public void ClosingTheWindowWhileLoggingKeepsEveryCountedRow()
        {
            StartStop();
            PumpUntil(() => Count() >= 3);
            int shown = Count();
            _form.Close();

            // The file must hold at least as many rows as were counted before the close.
            Assert.True(File.ReadAllLines(LogFile(1, 1)).Length - 1 >= shown);
        }
    }
}
