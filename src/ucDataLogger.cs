/*
 * Logs periodic measurement rows to CSV files while the user has logging switched on. The start
 * button asks the host for a column title through EvtLogDataStart, opens a new file through
 * LogFileOpen and starts three clocks: a log timer whose ticks pull one row from
 * EvtLogDataPeriodic, a stopwatch, and a 100 ms timer that shows the elapsed time. While a file is
 * open, _fs and _sw are both non-null, and _fs being null is what marks logging as off. LogStop
 * closes the file, resets the UI and raises EvtLogDataStop; Dispose calls it as well.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace Arduino_LIN_Contol
{
    public partial class ucDataLogger : UserControl
    {
        /// <summary>
        /// Non-null only while a log file is open; the start button and LogStop test this field to
        /// tell which state the logger is in.
        /// </summary>
        private FileStream _fs;
        private StreamWriter _sw;

        private Stopwatch _elapsedTime = new Stopwatch();
        private System.Windows.Forms.Timer _elapsedViewTimer = new System.Windows.Forms.Timer();
        private System.Windows.Forms.Timer _logTimer = new System.Windows.Forms.Timer();

        /// <summary>
        /// Main file number where LogFileOpen starts its search; after each open it holds the
        /// number actually used.
        /// </summary>
        private int LogFileNum = 1;

        private int _PM_MesurePeriod = 1000;
        /// <summary>
        /// Rows written since logging started; it also drives the split into numbered part files.
        /// </summary>
        private int MesureCount = 0;

        // Data Logger Property
        #region ***** Data Logger Property *****
        private string _defLogFileName = "LogData";
        /// <summary>
        /// The setter writes into the file-name text box too, so it can only be used after
        /// InitializeComponent has run.
        /// </summary>
        public string DefLogFileName
        {
            get { return _defLogFileName; }
            set { _defLogFileName = value; textBoxSaveLogFileName.Text = value; }
        }
        #endregion

        public string LogDataTitleStr = "LogDataTitle";

        // Event
        public event _evtLogData EvtLogDataPeriodic;
        public event _evtLogData EvtLogDataStart;
        public event _evtLogData EvtLogDataStop;

        public ucDataLogger()
        {
            InitializeComponent();
        }

        private string getCurrTimeStr()
        {
            // The stamp is bracketed and ends with two spaces, such as "[2024-01-05 09:30:12.045]
            // ", and that whole text becomes the Time column.
            return DateTime.Now.ToLocalTime().ToString("[yyyy-MM-dd HH:mm:ss.fff]  ");
        }

        private void ucDataLogger_Load(object sender, EventArgs e)
        {
            // Refreshes the elapsed-time box ten times a second, independent of the logging
            // period.
            _elapsedViewTimer.Interval = 100;
            _elapsedViewTimer.Tick += new EventHandler(elapsedViewTimerPeriodicEvent);

            _logTimer.Tick += new EventHandler(logTimerPeriodicEvent);

            if (string.IsNullOrEmpty(textBoxSaveLogPath.Text))
            {
                // Default folder is one per day under Log in the working directory, for example
                // ...\Log\2024_01_05.
                textBoxSaveLogPath.Text = Environment.CurrentDirectory + "\\Log\\" + DateTime.Now.ToLocalTime().ToString("yyyy_MM_dd");
            }
            if (string.IsNullOrEmpty(textBoxSaveLogFileName.Text))
            {
                textBoxSaveLogFileName.Text = DefLogFileName;
            }
            buttonSaveLogStartStop.Text = "Logging Start";
            buttonSaveLogStartStop.Enabled = true;
            buttonSaveLogStatus.BackColor = Color.Gray;
        }

        private void logTimerPeriodicEvent(object sender, EventArgs e)
        {
            string result = String.Empty;

            // The count advances on every tick, even when no file is open and no row is written.
            MesureCount++;

            if (EvtLogDataPeriodic != null)
            {
                result = EvtLogDataPeriodic();
            }

            if (_sw != null)
            {
                // The host's returned text is written unchanged after the stamp, so it must
                // already be comma-separated to line up with the header.
                _sw.WriteLine(getCurrTimeStr() + "," + result);

                // Every 100,000 rows the current file is closed and the next part opens under the
                // same main number. The part number is MesureCount / 100000 + 1, so part 2 opens
                // after row 100000 and part 3 after row 200000.
                if ((MesureCount % 100000) == 0)
                {
                    // The writer is closed before the stream so its buffered rows reach the file
                    // first.
                    _sw.Close(); _fs.Close();
                    _sw = null; _fs = null;
                    // LogFileNum is passed in, so the search begins at the current main number; if
                    // that part file already exists, the search moves on to a higher main number.
                    if (!LogFileOpen(ref LogFileNum, (MesureCount / 100000) + 1))
                    {
                        // If the next part cannot be opened, the timers stop and the UI goes back
                        // to idle, as in LogStop.
                        _logTimer.Stop(); _elapsedTime.Stop(); _elapsedViewTimer.Stop();
                        _sw = null; _fs = null;

                        buttonSaveLogStartStop.Text = "Logging Start";
                        buttonSaveLogStatus.BackColor = Color.Gray;
                    }
                }
                textBoxMesureCount.Text = MesureCount.ToString();
            }
        }

        private void elapsedViewTimerPeriodicEvent(object sender, EventArgs e)
        {
            if (_elapsedTime.IsRunning)
            {
                var ts = _elapsedTime.Elapsed;
                // TotalHours is used rather than Hours, so a run longer than a day shows, for
                // example, 25:03:07 instead of wrapping to 01:03:07.
                textBoxMesureTime.Text =
                    String.Format("{0:00}:{1:00}:{2:00}", (int)ts.TotalHours,
                        ts.Minutes, ts.Seconds);
            }
        }
        public int GetData()
        {
            // Its value becomes the log timer interval in milliseconds; WinForms Timer.Interval
            // must be at least 1.
            return ZTPD_2210_Eval.Form1._MeasurePeriod;
        }

        private void buttonSaveLogStartStop_Click(object sender, EventArgs e)
        {
           
            if (_fs == null)
            {
                if (EvtLogDataStart != null)
                {
                    // Called before the file opens, because LogFileOpen writes this title into the
                    // header line.
                    LogDataTitleStr = EvtLogDataStart.Invoke();
                }

                if (LogFileOpen(ref LogFileNum, 1))
                {
                    buttonSaveLogStartStop.Text = "Logging Stop";
                    buttonSaveLogStatus.BackColor = Color.GreenYellow;

                    MesureCount = 0;
                    textBoxMesureCount.Text = "0";
                    textBoxMesureTime.Text = "00:00:00";

                    // The period is read once at start, so later changes to it apply only from the
                    // next start.
                    _logTimer.Interval = GetData();
                    _elapsedViewTimer.Start();
                    _elapsedTime.Restart();
                    _logTimer.Start();
                }
                else
                {
                    return;
                }
            }
            else
            {
                LogStop();
            }
        }
        
        private void LogStop()
        {
            if (_fs != null)
            {
                // The timers stop before the writer closes, so no tick can write to a closed
                // writer.
                _logTimer.Stop();
                _elapsedTime.Stop();
                _elapsedViewTimer.Stop();

                _sw.Close();
                _fs.Close();
                _sw = null;
                _fs = null;

                buttonSaveLogStartStop.Text = "Logging Start";
                buttonSaveLogStatus.BackColor = Color.Gray;
                if (EvtLogDataStop != null)
                {
                    // Raised only when a file was actually open, so calling LogStop twice fires it
                    // once.
                    EvtLogDataStop();
                }
            }
        }

        private bool LogFileOpen(ref int mainNum, int subNum)
        {
            bool result = true;
            int i = mainNum;

     
            // The body runs through Invoke on the UI thread because it reads text boxes and shows
            // message boxes; result and i are captured and read back after the call.
            this.Invoke(new MethodInvoker(delegate ()  
            {
                //Check the directory. If the directory is not present, it will be created.
                if (!Directory.Exists(textBoxSaveLogPath.Text))
                {
                    try
                    {
                        Directory.CreateDirectory(textBoxSaveLogPath.Text);
                    }
                    catch
                    {
                        MessageBox.Show("Folder Making Failed!. Please make sure that File Path.");
                        result = false;
                    }
                }
                if (result)
                {
                    result = false;
                    while (i > 0)
                    {
                        // With the main number at 1 and the part at 1, the name is
                        // <path>\LogData_00001-1.csv; an existing name makes the loop try 00002,
                        // then 00003 and so on.
                        string logFileName = textBoxSaveLogPath.Text + "\\" + textBoxSaveLogFileName.Text + string.Format("_{0:00000}-{1:0}.csv", i, subNum);
                        if (!File.Exists(logFileName))
                        {
                            try
                            {
                                // FileShare.ReadWrite lets other programs open the CSV while it is
                                // still being written.
                                _fs = new FileStream(logFileName, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.ReadWrite);
                                result = true;
                            }
                            catch
                            {
                                MessageBox.Show("File Making Failed!");
                                break;
                            }
                            break;
                        }
                        i++;
                    }
                }
                if (result)
                {
                    try
                    {
                        _sw = new StreamWriter(_fs);
                        // The header always begins with Time, which matches the stamp that
                        // getCurrTimeStr puts at the start of each row.
                        _sw.WriteLine("Time," + LogDataTitleStr);
                    }
                    catch
                    {
                        result = false;
                    }
                }
            }));

            // Stored even on failure, so the next start resumes the search from the last number
            // tried.
            mainNum = i;

            return result;
        }

        /// <summary>
        /// The handlers from here on are wired by the designer and contain no code.
        /// </summary>
        private void textBoxMesureCount_TextChanged(object sender, EventArgs e)
        {

        }

        private void textBoxMesureTime_TextChanged(object sender, EventArgs e)
        {

        }

        private void labelMesureTime_Click(object sender, EventArgs e)
        {

        }

        private void gBoxDataLogger_Enter(object sender, EventArgs e)
        {

        }

        private void labelMesureCount_Click(object sender, EventArgs e)
        {

        }

        private void buttonSaveLogStatus_Click(object sender, EventArgs e)
        {

        }

        private void textBoxSaveLogFileName_TextChanged(object sender, EventArgs e)
        {

        }

        private void labelSaveLogFileName_Click(object sender, EventArgs e)
        {

        }

        private void textBoxSaveLogPath_TextChanged(object sender, EventArgs e)
        {

        }

        private void labelSaveLogPath_Click(object sender, EventArgs e)
        {

        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                    components.Dispose();

                // Closes any open log and raises EvtLogDataStop when the control is disposed.
                LogStop();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.gBoxDataLogger = new System.Windows.Forms.GroupBox();
            this.textBoxMesureTime = new System.Windows.Forms.TextBox();
            this.labelMesureTime = new System.Windows.Forms.Label();
            this.textBoxMesureCount = new System.Windows.Forms.TextBox();
            this.labelMesureCount = new System.Windows.Forms.Label();
            this.buttonSaveLogStatus = new System.Windows.Forms.Button();
            this.buttonSaveLogStartStop = new System.Windows.Forms.Button();
            this.textBoxSaveLogFileName = new System.Windows.Forms.TextBox();
            this.labelSaveLogFileName = new System.Windows.Forms.Label();
            this.textBoxSaveLogPath = new System.Windows.Forms.TextBox();
            this.labelSaveLogPath = new System.Windows.Forms.Label();
            this.gBoxDataLogger.SuspendLayout();
            this.SuspendLayout();
            // 
            // gBoxDataLogger
            // 
            this.gBoxDataLogger.Controls.Add(this.textBoxMesureTime);
            this.gBoxDataLogger.Controls.Add(this.labelMesureTime);
            this.gBoxDataLogger.Controls.Add(this.textBoxMesureCount);
            this.gBoxDataLogger.Controls.Add(this.labelMesureCount);
            this.gBoxDataLogger.Controls.Add(this.buttonSaveLogStatus);
            this.gBoxDataLogger.Controls.Add(this.buttonSaveLogStartStop);
            this.gBoxDataLogger.Controls.Add(this.textBoxSaveLogFileName);
            this.gBoxDataLogger.Controls.Add(this.labelSaveLogFileName);
            this.gBoxDataLogger.Controls.Add(this.textBoxSaveLogPath);
            this.gBoxDataLogger.Controls.Add(this.labelSaveLogPath);
            this.gBoxDataLogger.Location = new System.Drawing.Point(3, 4);
            this.gBoxDataLogger.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.gBoxDataLogger.Name = "gBoxDataLogger";
            this.gBoxDataLogger.Padding = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.gBoxDataLogger.Size = new System.Drawing.Size(585, 165);
            this.gBoxDataLogger.TabIndex = 135;
            this.gBoxDataLogger.TabStop = false;
            this.gBoxDataLogger.Text = "Data Logger";
            this.gBoxDataLogger.Enter += new System.EventHandler(this.gBoxDataLogger_Enter);
            // 
            // textBoxMesureTime
            // 
            this.textBoxMesureTime.Font = new System.Drawing.Font("Arial Narrow", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.textBoxMesureTime.Location = new System.Drawing.Point(481, 130);
            this.textBoxMesureTime.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.textBoxMesureTime.Name = "textBoxMesureTime";
            this.textBoxMesureTime.ReadOnly = true;
            this.textBoxMesureTime.Size = new System.Drawing.Size(93, 21);
            this.textBoxMesureTime.TabIndex = 172;
            this.textBoxMesureTime.Text = "00:00:00";
            this.textBoxMesureTime.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.textBoxMesureTime.TextChanged += new System.EventHandler(this.textBoxMesureTime_TextChanged);
            // 
            // labelMesureTime
            // 
            this.labelMesureTime.AutoSize = true;
            this.labelMesureTime.Font = new System.Drawing.Font("Arial Narrow", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labelMesureTime.Location = new System.Drawing.Point(354, 130);
            this.labelMesureTime.Name = "labelMesureTime";
            this.labelMesureTime.Size = new System.Drawing.Size(121, 16);
            this.labelMesureTime.TabIndex = 171;
            this.labelMesureTime.Text = "Logging Elapsed Time : ";
            this.labelMesureTime.Click += new System.EventHandler(this.labelMesureTime_Click);
            // 
            // textBoxMesureCount
            // 
            this.textBoxMesureCount.Font = new System.Drawing.Font("Arial Narrow", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.textBoxMesureCount.Location = new System.Drawing.Point(481, 95);
            this.textBoxMesureCount.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.textBoxMesureCount.Name = "textBoxMesureCount";
            this.textBoxMesureCount.ReadOnly = true;
            this.textBoxMesureCount.Size = new System.Drawing.Size(93, 21);
            this.textBoxMesureCount.TabIndex = 170;
            this.textBoxMesureCount.Text = "0";
            this.textBoxMesureCount.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.textBoxMesureCount.TextChanged += new System.EventHandler(this.textBoxMesureCount_TextChanged);
            // 
            // labelMesureCount
            // 
            this.labelMesureCount.AutoSize = true;
            this.labelMesureCount.Font = new System.Drawing.Font("Arial Narrow", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labelMesureCount.Location = new System.Drawing.Point(389, 98);
            this.labelMesureCount.Name = "labelMesureCount";
            this.labelMesureCount.Size = new System.Drawing.Size(86, 16);
            this.labelMesureCount.TabIndex = 169;
            this.labelMesureCount.Text = "Logging Count : ";
            this.labelMesureCount.Click += new System.EventHandler(this.labelMesureCount_Click);
            // 
            // buttonSaveLogStatus
            // 
            this.buttonSaveLogStatus.BackColor = System.Drawing.Color.Gray;
            this.buttonSaveLogStatus.Enabled = false;
            this.buttonSaveLogStatus.Location = new System.Drawing.Point(226, 95);
            this.buttonSaveLogStatus.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.buttonSaveLogStatus.Name = "buttonSaveLogStatus";
            this.buttonSaveLogStatus.Size = new System.Drawing.Size(69, 50);
            this.buttonSaveLogStatus.TabIndex = 165;
            this.buttonSaveLogStatus.UseVisualStyleBackColor = false;
            this.buttonSaveLogStatus.Click += new System.EventHandler(this.buttonSaveLogStatus_Click);
            // 
            // buttonSaveLogStartStop
            // 
            this.buttonSaveLogStartStop.Font = new System.Drawing.Font("Arial Narrow", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.buttonSaveLogStartStop.Location = new System.Drawing.Point(13, 95);
            this.buttonSaveLogStartStop.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.buttonSaveLogStartStop.Name = "buttonSaveLogStartStop";
            this.buttonSaveLogStartStop.Size = new System.Drawing.Size(207, 50);
            this.buttonSaveLogStartStop.TabIndex = 164;
            this.buttonSaveLogStartStop.Text = "Logging Start";
            this.buttonSaveLogStartStop.UseVisualStyleBackColor = true;
            this.buttonSaveLogStartStop.Click += new System.EventHandler(this.buttonSaveLogStartStop_Click);
            // 
            // textBoxSaveLogFileName
            // 
            this.textBoxSaveLogFileName.Font = new System.Drawing.Font("Arial Narrow", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.textBoxSaveLogFileName.Location = new System.Drawing.Point(81, 56);
            this.textBoxSaveLogFileName.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.textBoxSaveLogFileName.Name = "textBoxSaveLogFileName";
            this.textBoxSaveLogFileName.Size = new System.Drawing.Size(493, 21);
            this.textBoxSaveLogFileName.TabIndex = 161;
            this.textBoxSaveLogFileName.TextChanged += new System.EventHandler(this.textBoxSaveLogFileName_TextChanged);
            // 
            // labelSaveLogFileName
            // 
            this.labelSaveLogFileName.AutoSize = true;
            this.labelSaveLogFileName.Font = new System.Drawing.Font("Arial Narrow", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labelSaveLogFileName.Location = new System.Drawing.Point(10, 59);
            this.labelSaveLogFileName.Name = "labelSaveLogFileName";
            this.labelSaveLogFileName.Size = new System.Drawing.Size(62, 16);
            this.labelSaveLogFileName.TabIndex = 160;
            this.labelSaveLogFileName.Text = "File Name : ";
            this.labelSaveLogFileName.Click += new System.EventHandler(this.labelSaveLogFileName_Click);
            // 
            // textBoxSaveLogPath
            // 
            this.textBoxSaveLogPath.Font = new System.Drawing.Font("Arial Narrow", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.textBoxSaveLogPath.Location = new System.Drawing.Point(81, 27);
            this.textBoxSaveLogPath.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.textBoxSaveLogPath.Name = "textBoxSaveLogPath";
            this.textBoxSaveLogPath.Size = new System.Drawing.Size(493, 21);
            this.textBoxSaveLogPath.TabIndex = 159;
            this.textBoxSaveLogPath.TextChanged += new System.EventHandler(this.textBoxSaveLogPath_TextChanged);
            // 
            // labelSaveLogPath
            // 
            this.labelSaveLogPath.AutoSize = true;
            this.labelSaveLogPath.Font = new System.Drawing.Font("Arial Narrow", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labelSaveLogPath.Location = new System.Drawing.Point(10, 30);
            this.labelSaveLogPath.Name = "labelSaveLogPath";
            this.labelSaveLogPath.Size = new System.Drawing.Size(57, 16);
            this.labelSaveLogPath.TabIndex = 158;
            this.labelSaveLogPath.Text = "File Path : ";
            this.labelSaveLogPath.Click += new System.EventHandler(this.labelSaveLogPath_Click);
            // 
            // ucDataLogger
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.gBoxDataLogger);
            this.Font = new System.Drawing.Font("Arial Narrow", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.Name = "ucDataLogger";
            this.Size = new System.Drawing.Size(598, 173);
            this.Load += new System.EventHandler(this.ucDataLogger_Load);
            this.gBoxDataLogger.ResumeLayout(false);
            this.gBoxDataLogger.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion
    }
}
