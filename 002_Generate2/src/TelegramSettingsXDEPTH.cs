using System;
using System.Drawing;
using System.Windows.Forms;

namespace Generate2
{
    /// <summary>
    /// Edits the depth standard deviation that $XDEPTH reports.
    /// </summary>
    public class TelegramSettingsXDEPTH : Form
    {
        private TelegramSettings m_telegramSettings;
        private Label lblDepthSD;
        private TextBox txtbxDepthSD;
        private Button btnOK;

        /// <summary>
        /// Shows the row's settings; OK stores the edited values in them.
        /// </summary>
        public TelegramSettingsXDEPTH(TelegramSettings telegramSettings)
        {
            InitializeComponent();
            m_telegramSettings = telegramSettings;
            txtbxDepthSD.Text = m_telegramSettings.XDEPTHSD.ToString();
        }

        private void btnOK_Click(object sender, EventArgs e)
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
            this.lblDepthSD = new Label();
            this.txtbxDepthSD = new TextBox();
            this.btnOK = new Button();
            this.SuspendLayout();
            // 
            // lblDepthSD
            // 
            this.lblDepthSD.AutoSize = true;
            this.lblDepthSD.Location = new Point(12, 15);
            this.lblDepthSD.Name = "lblDepthSD";
            this.lblDepthSD.Text = "Depth Standard Deviation (m)";
            // 
            // txtbxDepthSD
            // 
            this.txtbxDepthSD.Location = new Point(170, 12);
            this.txtbxDepthSD.Name = "txtbxDepthSD";
            this.txtbxDepthSD.Size = new Size(60, 20);
            this.txtbxDepthSD.TabIndex = 0;
            this.txtbxDepthSD.TextAlign = HorizontalAlignment.Right;
            // 
            // btnOK
            // 
            this.btnOK.Location = new Point(155, 42);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new Size(75, 23);
            this.btnOK.TabIndex = 1;
            this.btnOK.Text = "OK";
            this.btnOK.Click += new EventHandler(this.btnOK_Click);
            // 
            // TelegramSettingsXDEPTH
            // 
            this.AcceptButton = this.btnOK;
            this.ClientSize = new Size(242, 75);
            this.Controls.Add(this.lblDepthSD);
            this.Controls.Add(this.txtbxDepthSD);
            this.Controls.Add(this.btnOK);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "TelegramSettingsXDEPTH";
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "XDEPTH Settings";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
