using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace Generate2
{
    /// <summary>
    /// Edits the GPS fix quality that GGA and VTG report, listed by the descriptions of its values.
    /// </summary>
    public class GPSFixValue : Form
    {
        private TelegramSettings m_telegramSettings;
        private Label lblValue;
        private ComboBox cbValue;
        private Button btnOK;

        /// <summary>
        /// Shows the row's settings; OK stores the edited values in them.
        /// </summary>
        public GPSFixValue(TelegramSettings telegramSettings)
        {
            InitializeComponent();
            m_telegramSettings = telegramSettings;
            // The values run 0 to 8 in list order, so the list index is the value.
            cbValue.Items.AddRange(Enum.GetValues(typeof(GPSFixQuality)).Cast<Enum>().Select(q => q.ToDescription()).ToArray());
            cbValue.SelectedIndex = (int)m_telegramSettings.GPSFixSettings;
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            m_telegramSettings.GPSFixSettings = (GPSFixQuality)cbValue.SelectedIndex;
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
            this.lblValue.Text = "Fix quality";
            // 
            // cbValue
            // 
            this.cbValue.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cbValue.Location = new Point(100, 12);
            this.cbValue.Name = "cbValue";
            this.cbValue.Size = new Size(250, 21);
            this.cbValue.TabIndex = 0;
            // 
            // btnOK
            // 
            this.btnOK.Location = new Point(275, 42);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new Size(75, 23);
            this.btnOK.TabIndex = 1;
            this.btnOK.Text = "OK";
            this.btnOK.Click += new EventHandler(this.btnOK_Click);
            // 
            // GPSFixValue
            // 
            this.AcceptButton = this.btnOK;
            this.ClientSize = new Size(362, 75);
            this.Controls.Add(this.lblValue);
            this.Controls.Add(this.cbValue);
            this.Controls.Add(this.btnOK);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "GPSFixValue";
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "GPS Fix Quality";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
