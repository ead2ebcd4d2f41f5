using System.Drawing;
using System.Windows.Forms;

namespace Generate2
{
    /// <summary>
    /// Edits the $PRDID options: heading left out, and the AHRS reported settled.
    /// </summary>
    public class TelegramSettingsPRDID : OKDialog
    {
        private TelegramSettings m_telegramSettings;
        private CheckBox chkNoHeading;
        private CheckBox chkAHRSSettled;

        /// <summary>
        /// Shows the row's settings; OK stores the edited values in them.
        /// </summary>
        public TelegramSettingsPRDID(TelegramSettings telegramSettings)
        {
            InitializeComponent();
            m_telegramSettings = telegramSettings;
            chkNoHeading.Checked = m_telegramSettings.PRDIDNoHeading;
            chkAHRSSettled.Checked = m_telegramSettings.AHRSSettled;
        }

        /// <summary>
        /// Stores both options and closes.
        /// </summary>
        protected override void OnOK()
        {
            m_telegramSettings.PRDIDNoHeading = chkNoHeading.Checked;
            m_telegramSettings.AHRSSettled = chkAHRSSettled.Checked;
            Close();
        }

        private void InitializeComponent()
        {
            this.chkNoHeading = new CheckBox();
            this.chkAHRSSettled = new CheckBox();
            // 
            // chkNoHeading
            // 
            this.chkNoHeading.AutoSize = true;
            this.chkNoHeading.Location = new Point(12, 12);
            this.chkNoHeading.Name = "chkNoHeading";
            this.chkNoHeading.Text = "No heading";
            // 
            // chkAHRSSettled
            // 
            this.chkAHRSSettled.AutoSize = true;
            this.chkAHRSSettled.Location = new Point(12, 36);
            this.chkAHRSSettled.Name = "chkAHRSSettled";
            this.chkAHRSSettled.Text = "AHRS settled";
            InitializeDialog("PRDID Settings", 192, 96, this.chkNoHeading, this.chkAHRSSettled);
        }
    }
}
