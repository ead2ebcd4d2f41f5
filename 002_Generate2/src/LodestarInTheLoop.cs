using System;
using System.Drawing;
using System.IO.Ports;
using System.Linq;
using System.Windows.Forms;

namespace Generate2
{
    /// <summary>
    /// Turns Lodestar in the loop on or off: the serial port and baud rate on which SON2
    /// attitude arrives to replace the pitch, roll and heading patterns.
    /// </summary>
    public class LodestarInTheLoop : Form
    {
        private Simulation m_sim;
        private CheckBox chkEnable;
        private Label lblPort;
        private ComboBox cbPort;
        private Label lblBaud;
        private ComboBox cbBaud;
        private Button btnOK;

        /// <summary>
        /// Shows the simulation's Lodestar in the loop settings; OK applies the edited ones.
        /// </summary>
        public LodestarInTheLoop(Simulation sim)
        {
            InitializeComponent();
            m_sim = sim;
            chkEnable.Checked = m_sim.EnableLSITL;
            // Ports this PC lists; another device name can be typed in.
            cbPort.Items.AddRange(SerialPort.GetPortNames());
            cbPort.Text = m_sim.LSITLPort;
            cbBaud.Items.AddRange(OutputControl.m_BaudRateNames.Values.ToArray());
            cbBaud.SelectedItem = m_sim.LSITLBaudRate.ToString();
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            int nBaudRate;
            if (!int.TryParse(cbBaud.Text, out nBaudRate))
            {
                MessageBox.Show("Invalid baud rate", "Error");
                return;
            }
            // Port and baud first, so enabling opens the port with them.
            m_sim.LSITLPort = cbPort.Text.Trim();
            m_sim.LSITLBaudRate = nBaudRate;
            m_sim.EnableLSITL = chkEnable.Checked;
            Close();
        }

        private void InitializeComponent()
        {
            this.chkEnable = new CheckBox();
            this.lblPort = new Label();
            this.cbPort = new ComboBox();
            this.lblBaud = new Label();
            this.cbBaud = new ComboBox();
            this.btnOK = new Button();
            this.SuspendLayout();
            // 
            // chkEnable
            // 
            this.chkEnable.AutoSize = true;
            this.chkEnable.Location = new Point(12, 12);
            this.chkEnable.Name = "chkEnable";
            this.chkEnable.TabIndex = 0;
            this.chkEnable.Text = "Enable Lodestar in the loop";
            // 
            // lblPort
            // 
            this.lblPort.AutoSize = true;
            this.lblPort.Location = new Point(12, 43);
            this.lblPort.Name = "lblPort";
            this.lblPort.Text = "Port";
            // 
            // cbPort
            // 
            this.cbPort.Location = new Point(60, 40);
            this.cbPort.Name = "cbPort";
            this.cbPort.Size = new Size(140, 21);
            this.cbPort.TabIndex = 1;
            // 
            // lblBaud
            // 
            this.lblBaud.AutoSize = true;
            this.lblBaud.Location = new Point(12, 70);
            this.lblBaud.Name = "lblBaud";
            this.lblBaud.Text = "Baud";
            // 
            // cbBaud
            // 
            this.cbBaud.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cbBaud.Location = new Point(60, 67);
            this.cbBaud.Name = "cbBaud";
            this.cbBaud.Size = new Size(140, 21);
            this.cbBaud.TabIndex = 2;
            // 
            // btnOK
            // 
            this.btnOK.Location = new Point(125, 98);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new Size(75, 23);
            this.btnOK.TabIndex = 3;
            this.btnOK.Text = "OK";
            this.btnOK.Click += new EventHandler(this.btnOK_Click);
            // 
            // LodestarInTheLoop
            // 
            this.AcceptButton = this.btnOK;
            this.ClientSize = new Size(212, 130);
            this.Controls.Add(this.chkEnable);
            this.Controls.Add(this.lblPort);
            this.Controls.Add(this.cbPort);
            this.Controls.Add(this.lblBaud);
            this.Controls.Add(this.cbBaud);
            this.Controls.Add(this.btnOK);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "LodestarInTheLoop";
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Lodestar in the Loop";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
