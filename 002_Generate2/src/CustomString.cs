using System;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace Generate2
{
    /// <summary>
    /// Edits the Custom telegram: its bytes, written with C-style escapes (\r, \n, \xHH, \\) so
    /// that control characters can be typed; whether an NMEA checksum is appended; whether it is
    /// dynamic, and the delimiter of its dynamic fields.
    /// </summary>
    public class CustomString : Form
    {
        // Latin-1 maps each byte to the char of the same number and back.
        private static readonly Encoding m_Latin1 = Encoding.GetEncoding(28591);

        private TelegramSettings m_telegramSettings;
        private Label lblString;
        private TextBox txtbxString;
        private CheckBox chkNMEA;
        private CheckBox chkDynamic;
        private Label lblDelimiter;
        private TextBox txtbxDelimiter;
        private Button btnOK;

        /// <summary>
        /// Shows the row's settings; OK stores the edited values in them.
        /// </summary>
        public CustomString(TelegramSettings telegramSettings)
        {
            InitializeComponent();
            m_telegramSettings = telegramSettings;
            txtbxString.Text = string.Concat(m_telegramSettings.CustomString.Select(b => Escape(b)));
            chkNMEA.Checked = m_telegramSettings.CustomStringNMEA;
            chkDynamic.Checked = m_telegramSettings.CustomStringDynamic;
            txtbxDelimiter.Text = m_telegramSettings.CustomStringDelimiter;
        }

        private static string Escape(byte b)
        {
            switch (b)
            {
                case (byte)'\\': return "\\\\";
                case 13: return "\\r";
                case 10: return "\\n";
                default: return b < 32 || b > 126 ? "\\x" + b.ToString("X2") : ((char)b).ToString();
            }
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            byte[] bytes;
            try
            {
                bytes = m_Latin1.GetBytes(Regex.Unescape(txtbxString.Text));
            }
            catch (ArgumentException)
            {
                MessageBox.Show("Invalid escape in the custom string", "Error");
                return;
            }
            m_telegramSettings.CustomString = bytes;
            m_telegramSettings.CustomStringNMEA = chkNMEA.Checked;
            m_telegramSettings.CustomStringDynamic = chkDynamic.Checked;
            m_telegramSettings.CustomStringDelimiter = txtbxDelimiter.Text;
            Close();
        }

        private void InitializeComponent()
        {
            this.lblString = new Label();
            this.txtbxString = new TextBox();
            this.chkNMEA = new CheckBox();
            this.chkDynamic = new CheckBox();
            this.lblDelimiter = new Label();
            this.txtbxDelimiter = new TextBox();
            this.btnOK = new Button();
            this.SuspendLayout();
            // 
            // lblString
            // 
            this.lblString.AutoSize = true;
            this.lblString.Location = new Point(12, 15);
            this.lblString.Name = "lblString";
            this.lblString.Text = "String";
            // 
            // txtbxString
            // 
            this.txtbxString.Location = new Point(70, 12);
            this.txtbxString.Name = "txtbxString";
            this.txtbxString.Size = new Size(300, 20);
            this.txtbxString.TabIndex = 0;
            // 
            // chkNMEA
            // 
            this.chkNMEA.AutoSize = true;
            this.chkNMEA.Location = new Point(70, 40);
            this.chkNMEA.Name = "chkNMEA";
            this.chkNMEA.TabIndex = 1;
            this.chkNMEA.Text = "Append NMEA checksum";
            // 
            // chkDynamic
            // 
            this.chkDynamic.AutoSize = true;
            this.chkDynamic.Location = new Point(70, 64);
            this.chkDynamic.Name = "chkDynamic";
            this.chkDynamic.TabIndex = 2;
            this.chkDynamic.Text = "Dynamic";
            // 
            // lblDelimiter
            // 
            this.lblDelimiter.AutoSize = true;
            this.lblDelimiter.Location = new Point(200, 67);
            this.lblDelimiter.Name = "lblDelimiter";
            this.lblDelimiter.Text = "Delimiter";
            // 
            // txtbxDelimiter
            // 
            this.txtbxDelimiter.Location = new Point(260, 64);
            this.txtbxDelimiter.Name = "txtbxDelimiter";
            this.txtbxDelimiter.Size = new Size(40, 20);
            this.txtbxDelimiter.TabIndex = 3;
            // 
            // btnOK
            // 
            this.btnOK.Location = new Point(295, 94);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new Size(75, 23);
            this.btnOK.TabIndex = 4;
            this.btnOK.Text = "OK";
            this.btnOK.Click += new EventHandler(this.btnOK_Click);
            // 
            // CustomString
            // 
            this.AcceptButton = this.btnOK;
            this.ClientSize = new Size(382, 126);
            this.Controls.Add(this.lblString);
            this.Controls.Add(this.txtbxString);
            this.Controls.Add(this.chkNMEA);
            this.Controls.Add(this.chkDynamic);
            this.Controls.Add(this.lblDelimiter);
            this.Controls.Add(this.txtbxDelimiter);
            this.Controls.Add(this.btnOK);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "CustomString";
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Custom String";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
