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
    public class LodestarInTheLoop : OKDialog
    {
        private Simulation m_sim;
        private CheckBox chkEnable;
        private ComboBox cbPort;
        private ComboBox cbBaud;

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

        /// <summary>
        /// Applies the port, baud rate and switch and closes, or says the baud rate is invalid
        /// and stays open.
        /// </summary>
        protected override void OnOK()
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
            Label lblPort = new Label();
            this.cbPort = new ComboBox();
            Label lblBaud = new Label();
            this.cbBaud = new ComboBox();
            // 
            // chkEnable
            // 
            this.chkEnable.AutoSize = true;
            this.chkEnable.Location = new Point(12, 12);
            this.chkEnable.Name = "chkEnable";
            this.chkEnable.Text = "Enable Lodestar in the loop";
            // 
            // lblPort
            // 
            lblPort.AutoSize = true;
            lblPort.Location = new Point(12, 43);
            lblPort.Name = "lblPort";
            lblPort.Text = "Port";
            // 
            // cbPort
            // 
            this.cbPort.Location = new Point(60, 40);
            this.cbPort.Name = "cbPort";
            this.cbPort.Size = new Size(140, 21);
            // 
            // lblBaud
            // 
            lblBaud.AutoSize = true;
            lblBaud.Location = new Point(12, 70);
            lblBaud.Name = "lblBaud";
            lblBaud.Text = "Baud";
            // 
            // cbBaud
            // 
            this.cbBaud.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cbBaud.Location = new Point(60, 67);
            this.cbBaud.Name = "cbBaud";
            this.cbBaud.Size = new Size(140, 21);
            InitializeDialog("Lodestar in the Loop", 212, 130, this.chkEnable, lblPort, this.cbPort, lblBaud, this.cbBaud);
        }
    }
}
