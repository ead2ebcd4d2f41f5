using System.Drawing;
using System.Windows.Forms;

namespace Generate2
{
    /// <summary>
    /// Edits the depth standard deviation that $XDEPTH reports.
    /// </summary>
    public class TelegramSettingsXDEPTH : OKDialog
    {
        private TelegramSettings m_telegramSettings;
        private TextBox txtbxDepthSD;

        /// <summary>
        /// Shows the row's settings; OK stores the edited values in them.
        /// </summary>
        public TelegramSettingsXDEPTH(TelegramSettings telegramSettings)
        {
            InitializeComponent();
            m_telegramSettings = telegramSettings;
            txtbxDepthSD.Text = m_telegramSettings.XDEPTHSD.ToString();
        }

        /// <summary>
        /// Stores the value and closes, or says it is invalid and stays open.
        /// </summary>
        protected override void OnOK()
        {
            double dValue;
            if (double.TryParse(txtbxDepthSD.Text, out dValue))
            {
                m_telegramSettings.XDEPTHSD = dValue;
                Close();
            }
            else
            {
                MessageBox.Show("Invalid value for Depth Standard Deviation", "Error");
            }
        }

        private void InitializeComponent()
        {
            Label lblDepthSD = new Label();
            this.txtbxDepthSD = new TextBox();
            // 
            // lblDepthSD
            // 
            lblDepthSD.AutoSize = true;
            lblDepthSD.Location = new Point(12, 15);
            lblDepthSD.Name = "lblDepthSD";
            lblDepthSD.Text = "Depth Standard Deviation (m)";
            // 
            // txtbxDepthSD
            // 
            this.txtbxDepthSD.Location = new Point(170, 12);
            this.txtbxDepthSD.Name = "txtbxDepthSD";
            this.txtbxDepthSD.Size = new Size(60, 20);
            this.txtbxDepthSD.TextAlign = HorizontalAlignment.Right;
            InitializeDialog("XDEPTH Settings", 242, 75, lblDepthSD, this.txtbxDepthSD);
        }
    }
}
