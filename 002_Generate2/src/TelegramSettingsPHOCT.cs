using System;
using System.Drawing;
using System.Windows.Forms;

namespace Generate2
{
    /// <summary>
    /// Edits whether $PHOCT reports its UTC time as valid.
    /// </summary>
    public class TelegramSettingsPHOCT : Form
    {
        private TelegramSettings m_telegramSettings;
        private CheckBox chkValidUTC;
        private Button btnOK;

        /// <summary>
        /// Shows the row's settings; OK stores the edited values in them.
        /// </summary>
        public TelegramSettingsPHOCT(TelegramSettings telegramSettings)
        {
            InitializeComponent();
            m_telegramSettings = telegramSettings;
            chkValidUTC.Checked = m_telegramSettings.PHOCTValidUTC;
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            m_telegramSettings.PHOCTValidUTC = chkValidUTC.Checked;
            Close();
        }

        private void InitializeComponent()
        {
            this.chkValidUTC = new CheckBox();
            this.btnOK = new Button();
            this.SuspendLayout();
            // 
            // chkValidUTC
            // 
            this.chkValidUTC.AutoSize = true;
            this.chkValidUTC.Location = new Point(12, 12);
            this.chkValidUTC.Name = "chkValidUTC";
            this.chkValidUTC.TabIndex = 0;
            this.chkValidUTC.Text = "UTC time valid";
            // 
            // btnOK
            // 
            this.btnOK.Location = new Point(105, 40);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new Size(75, 23);
            this.btnOK.TabIndex = 1;
            this.btnOK.Text = "OK";
            this.btnOK.Click += new EventHandler(this.btnOK_Click);
            // 
            // TelegramSettingsPHOCT
            // 
            this.AcceptButton = this.btnOK;
            this.ClientSize = new Size(192, 72);
            this.Controls.Add(this.chkValidUTC);
            this.Controls.Add(this.btnOK);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "TelegramSettingsPHOCT";
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "PHOCT Settings";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
