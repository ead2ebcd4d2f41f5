using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace Generate2
{
    /// <summary>
    /// Edits the TSS status flags: unaided, GPS aided, or Custom with the two status characters
    /// given here.
    /// </summary>
    public class TelegramSettingsTSS : Form
    {
        private TelegramSettings m_telegramSettings;
        private Label lblFlags;
        private ComboBox cbFlags;
        private Label lblStatusChar;
        private TextBox txtbxStatusChar;
        private Label lblHeadingStatusChar;
        private TextBox txtbxHeadingStatusChar;
        private Button btnOK;

        /// <summary>
        /// Shows the row's settings; OK stores the edited values in them.
        /// </summary>
        public TelegramSettingsTSS(TelegramSettings telegramSettings)
        {
            InitializeComponent();
            m_telegramSettings = telegramSettings;
            cbFlags.Items.AddRange(Enum.GetValues(typeof(TSSFlags)).Cast<object>().ToArray());
            cbFlags.SelectedItem = m_telegramSettings.TSSSettings;
            txtbxStatusChar.Text = m_telegramSettings.TSSStatusChar.ToString();
            txtbxHeadingStatusChar.Text = m_telegramSettings.TSSHeadingStatusChar.ToString();
        }

        private void cbFlags_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The characters are used only with Custom.
            txtbxStatusChar.Enabled = (TSSFlags)cbFlags.SelectedItem == TSSFlags.Custom;
            txtbxHeadingStatusChar.Enabled = txtbxStatusChar.Enabled;
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            if (txtbxStatusChar.Text.Length != 1 || txtbxHeadingStatusChar.Text.Length != 1)
            {
                MessageBox.Show("Each status must be one character", "Error");
                return;
            }
            m_telegramSettings.TSSSettings = (TSSFlags)cbFlags.SelectedItem;
            m_telegramSettings.TSSStatusChar = txtbxStatusChar.Text[0];
            m_telegramSettings.TSSHeadingStatusChar = txtbxHeadingStatusChar.Text[0];
            Close();
        }

        private void InitializeComponent()
        {
            this.lblFlags = new Label();
            this.cbFlags = new ComboBox();
            this.lblStatusChar = new Label();
            this.txtbxStatusChar = new TextBox();
            this.lblHeadingStatusChar = new Label();
            this.txtbxHeadingStatusChar = new TextBox();
            this.btnOK = new Button();
            this.SuspendLayout();
            // 
            // lblFlags
            // 
            this.lblFlags.AutoSize = true;
            this.lblFlags.Location = new Point(12, 15);
            this.lblFlags.Name = "lblFlags";
            this.lblFlags.Text = "Status";
            // 
            // cbFlags
            // 
            this.cbFlags.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cbFlags.Location = new Point(130, 12);
            this.cbFlags.Name = "cbFlags";
            this.cbFlags.Size = new Size(100, 21);
            this.cbFlags.TabIndex = 0;
            this.cbFlags.SelectedIndexChanged += new EventHandler(this.cbFlags_SelectedIndexChanged);
            // 
            // lblStatusChar
            // 
            this.lblStatusChar.AutoSize = true;
            this.lblStatusChar.Location = new Point(12, 43);
            this.lblStatusChar.Name = "lblStatusChar";
            this.lblStatusChar.Text = "Custom status";
            // 
            // txtbxStatusChar
            // 
            this.txtbxStatusChar.Location = new Point(130, 40);
            this.txtbxStatusChar.MaxLength = 1;
            this.txtbxStatusChar.Name = "txtbxStatusChar";
            this.txtbxStatusChar.Size = new Size(30, 20);
            this.txtbxStatusChar.TabIndex = 1;
            // 
            // lblHeadingStatusChar
            // 
            this.lblHeadingStatusChar.AutoSize = true;
            this.lblHeadingStatusChar.Location = new Point(12, 69);
            this.lblHeadingStatusChar.Name = "lblHeadingStatusChar";
            this.lblHeadingStatusChar.Text = "Custom heading status";
            // 
            // txtbxHeadingStatusChar
            // 
            this.txtbxHeadingStatusChar.Location = new Point(130, 66);
            this.txtbxHeadingStatusChar.MaxLength = 1;
            this.txtbxHeadingStatusChar.Name = "txtbxHeadingStatusChar";
            this.txtbxHeadingStatusChar.Size = new Size(30, 20);
            this.txtbxHeadingStatusChar.TabIndex = 2;
            // 
            // btnOK
            // 
            this.btnOK.Location = new Point(155, 96);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new Size(75, 23);
            this.btnOK.TabIndex = 3;
            this.btnOK.Text = "OK";
            this.btnOK.Click += new EventHandler(this.btnOK_Click);
            // 
            // TelegramSettingsTSS
            // 
            this.AcceptButton = this.btnOK;
            this.ClientSize = new Size(242, 128);
            this.Controls.Add(this.lblFlags);
            this.Controls.Add(this.cbFlags);
            this.Controls.Add(this.lblStatusChar);
            this.Controls.Add(this.txtbxStatusChar);
            this.Controls.Add(this.lblHeadingStatusChar);
            this.Controls.Add(this.txtbxHeadingStatusChar);
            this.Controls.Add(this.btnOK);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "TelegramSettingsTSS";
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "TSS Settings";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
