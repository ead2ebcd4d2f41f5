using System;
using System.Drawing;
using System.Windows.Forms;

namespace Generate2
{
    /// <summary>
    /// Edits the $PRDID options: heading left out, and the AHRS reported settled.
    /// </summary>
    public class TelegramSettingsPRDID : Form
    {
        private TelegramSettings m_telegramSettings;
        private CheckBox chkNoHeading;
        private CheckBox chkAHRSSettled;
        private Button btnOK;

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

        private void btnOK_Click(object sender, EventArgs e)
        {
            m_telegramSettings.PRDIDNoHeading = chkNoHeading.Checked;
            m_telegramSettings.AHRSSettled = chkAHRSSettled.Checked;
            Close();
        }

        private void InitializeComponent()
        {
            this.chkNoHeading = new CheckBox();
            this.chkAHRSSettled = new CheckBox();
            this.btnOK = new Button();
            this.SuspendLayout();
            // 
            // chkNoHeading
            // 
            this.chkNoHeading.AutoSize = true;
            this.chkNoHeading.Location = new Point(12, 12);
            this.chkNoHeading.Name = "chkNoHeading";
            this.chkNoHeading.TabIndex = 0;
            this.chkNoHeading.Text = "No heading";
            // 
            // chkAHRSSettled
            // 
            this.chkAHRSSettled.AutoSize = true;
            this.chkAHRSSettled.Location = new Point(12, 36);
            this.chkAHRSSettled.Name = "chkAHRSSettled";
            this.chkAHRSSettled.TabIndex = 1;
            this.chkAHRSSettled.Text = "AHRS settled";
            // 
            // btnOK
            // 
            this.btnOK.Location = new Point(105, 64);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new Size(75, 23);
            this.btnOK.TabIndex = 2;
            this.btnOK.Text = "OK";
            this.btnOK.Click += new EventHandler(this.btnOK_Click);
            // 
            // TelegramSettingsPRDID
            // 
            this.AcceptButton = this.btnOK;
            this.ClientSize = new Size(192, 96);
            this.Controls.Add(this.chkNoHeading);
            this.Controls.Add(this.chkAHRSSettled);
            this.Controls.Add(this.btnOK);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "TelegramSettingsPRDID";
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "PRDID Settings";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
