using System.Windows.Forms;

namespace ZTPD_2210_Eval
{
    public partial class Form1 : Form
    {
        /// <summary>
        /// The host's measure period in milliseconds; the data logger writes one row per period.
        /// </summary>
        public static int _MeasurePeriod = 1000;

        public Form1()
        {
            InitializeComponent();
        }
    }
}
