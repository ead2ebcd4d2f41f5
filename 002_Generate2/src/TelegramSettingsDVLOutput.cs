using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace Generate2
{
    /// <summary>
    /// Edits whether the DVL PD4/PD5 telegrams are sent in binary or ASCII.
    /// </summary>
    public class TelegramSettingsDVLOutput : Form
    {
        private TelegramSettings m_telegramSettings;
        private Label lblValue;
        private ComboBox cbValue;
        private Button btnOK;

        /// <summary>
        /// Shows the row's settings; OK stores the edited values in them.
        /// </summary>
        public TelegramSettingsDVLOutput(TelegramSettings telegramSettings)
        {
            InitializeComponent();
            m_telegramSettings = telegramSettings;
            cbValue.Items.AddRange(Enum.GetValues(typeof(DVLTelegramMode)).Cast<object>().ToArray());
            cbValue.SelectedItem = m_telegramSettings.DVLTelegramFormat;
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            m_telegramSettings.DVLTelegramFormat = (DVLTelegramMode)cbValue.SelectedItem;
            Close();
        }

        private void InitializeComponent()
        {
            this.lblValue = new Label();
            this.cbValue = new ComboBox();
            this.btnOK = new Button();
            this.SuspendLayout();
            // 
            // lblValue
            // 
            this.lblValue.AutoSize = true;
            this.lblValue.Location = new Point(12, 15);
            this.lblValue.Name = "lblValue";
            this.lblValue.Text = "Output format";
            // 
            // cbValue
            // 
            this.cbValue.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cbValue.Location = new Point(100, 12);
            this.cbValue.Name = "cbValue";
            this.cbValue.Size = new Size(120, 21);
            this.cbValue.TabIndex = 0;
            // 
            // btnOK
            // 
            this.btnOK.Location = new Point(145, 42);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new Size(75, 23);
            this.btnOK.TabIndex = 1;
            this.btnOK.Text = "OK";
            this.btnOK.Click += new EventHandler(this.btnOK_Click);
            // 
            // TelegramSettingsDVLOutput
            // 
            this.AcceptButton = this.btnOK;
            this.ClientSize = new Size(232, 75);
            this.Controls.Add(this.lblValue);
            this.Controls.Add(this.cbValue);
            this.Controls.Add(this.btnOK);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "TelegramSettingsDVLOutput";
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "DVL Output Settings";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
