namespace Arduino_LIN_Contol
{
    public partial class ucDataLogger
    {
        private static ZTPD_2210_Eval.Form1 form1 = new ZTPD_2210_Eval.Form1();
        public delegate string _evtLogData();

        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.GroupBox gBoxDataLogger;
        private System.Windows.Forms.TextBox textBoxMesureTime;
        private System.Windows.Forms.Label labelMesureTime;
        private System.Windows.Forms.TextBox textBoxMesureCount;
        private System.Windows.Forms.Label labelMesureCount;
        private System.Windows.Forms.Button buttonSaveLogStatus;
        private System.Windows.Forms.Button buttonSaveLogStartStop;
        private System.Windows.Forms.TextBox textBoxSaveLogFileName;
        private System.Windows.Forms.Label labelSaveLogFileName;
        private System.Windows.Forms.TextBox textBoxSaveLogPath;
        private System.Windows.Forms.Label labelSaveLogPath;
    }
}
