using System.Drawing;
using System.Windows.Forms;

namespace Generate2
{
    /// <summary>
    /// Edits whether $PHOCT reports its UTC time as valid.
    /// </summary>
    public class TelegramSettingsPHOCT : OKDialog
    {
        private TelegramSettings m_telegramSettings;
        private CheckBox chkValidUTC;

        /// <summary>
        /// Shows the row's settings; OK stores the edited values in them.
        /// </summary>
        public TelegramSettingsPHOCT(TelegramSettings telegramSettings)
        {
            InitializeComponent();
            m_telegramSettings = telegramSettings;
            chkValidUTC.Checked = m_telegramSettings.PHOCTValidUTC;
        }

        /// <summary>
        /// Stores the flag and closes.
        /// </summary>
        protected override void OnOK()
        {
            m_telegramSettings.PHOCTValidUTC = chkValidUTC.Checked;
            Close();
        }

        private void InitializeComponent()
        {
            this.chkValidUTC = new CheckBox();
            // 
            // chkValidUTC
            // 
            this.chkValidUTC.AutoSize = true;
            this.chkValidUTC.Location = new Point(12, 12);
            this.chkValidUTC.Name = "chkValidUTC";
            this.chkValidUTC.Text = "UTC time valid";
            InitializeDialog("PHOCT Settings", 192, 72, this.chkValidUTC);
        }
    }
}
