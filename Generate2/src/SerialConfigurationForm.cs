/*
 * Lets the user choose a serial port, baud rate and framing for a telegram row, then opens the
 * port through the row's configuration. The constructor fills three drop-down lists from the
 * factory's serial ports, the baud-rate name table and the port-settings enum, and selects the
 * row's current values where they are found. OK maps the selections back to those enums and asks
 * the configuration to create the port. Only success sets the flag that WasSetup reports and
 * closes the form; a failure shows a message and leaves the form open.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using Ixmebex.Communication;

namespace Generate2
{
    /// <summary>
    /// Picks the serial port, baud rate and framing; WasSetup is true only after CreatePort has
    /// opened the port from OK.
    /// </summary>
    public class SerialConfigurationForm : Form
    {
        // members
        private TelegramConfig m_telegramConfiguration;
        private bool m_bSetup;

        // UX
        private ComboBox m_PortCombo;
        private ComboBox m_BaudCombo;
        private ComboBox m_SettingsCombo;
        private Button OKButton;

        /// <summary>
        /// Lists the ports of communication and selects the row's current settings.
        /// </summary>
        public SerialConfigurationForm(TelegramConfig telegramConfiguration, CommunicationFactory communication)
        {
            InitializeComponent();
            m_telegramConfiguration = telegramConfiguration;
            SerialSettings serialSettings = m_telegramConfiguration.serialSettings;

            m_PortCombo.Items.AddRange(communication.GetAvailablePorts("Serial", true).ToArray());
            // The first listed port is the default, so a stored port that is no longer listed
            // still leaves a choice. With no ports, nothing is selected.
            m_PortCombo.SelectedIndex = m_PortCombo.Items.Count > 0 ? 0 : -1;
            int foundIndex = m_PortCombo.FindStringExact(serialSettings?.PortName);
            if (foundIndex > -1)
            {
                m_PortCombo.SelectedIndex = foundIndex;
            }

            m_BaudCombo.Items.AddRange(OutputControl.m_BaudRateNames.Values.ToArray());
            m_BaudCombo.SelectedItem = OutputControl.m_BaudRateNames[m_telegramConfiguration.BaudRate];

            // Framing shows as in an ADD line, e.g. N-8-1.
            m_SettingsCombo.Items.AddRange(Enum.GetNames(typeof(ePortSettings)).Select(s => s.Replace('_', '-')).ToArray());
            // The list index is used as the enum value, so ePortSettings values must run from 0 in
            // declaration order; OK relies on the same mapping. A row without serial settings
            // shows N-8-1.
            m_SettingsCombo.SelectedIndex = (int)(serialSettings?.Settings ?? ePortSettings.N_8_1);
        }

        /// <summary>
        /// True once OK has opened the port.
        /// </summary>
        public bool WasSetup
        {
            get
            {
                return m_bSetup;
            }
        }

        // event handler
        private void OKButton_Click(object sender, EventArgs e)
        {
            // With no port chosen, OK does nothing and the dialog stays open.
            if (m_PortCombo.SelectedItem == null)
                return;

            // Looks up the shown name in the same table that filled the list to get its eBaudRates
            // key.
            eBaudRates baudRate = OutputControl.m_BaudRateNames.First(kvp => kvp.Value == (string)m_BaudCombo.SelectedItem).Key;
            ePortSettings portSettings = (ePortSettings)m_SettingsCombo.SelectedIndex;
            SerialSettings serialSettings = new SerialSettings(m_PortCombo.SelectedItem.ToString(), false, baudRate, portSettings, false);
            if (m_telegramConfiguration.CreatePort(serialSettings))
            {
                // Reconnects with the new framing when it differs from the one in use.
                m_telegramConfiguration.SetPortSettings(portSettings);
                // Set only here, after CreatePort has succeeded.
                m_bSetup = true;
                Close();
            }
            else
            {
                MessageBox.Show("Failed to open port");
            }
        }

        // layout the interface
        private void InitializeComponent()
        {
            this.m_PortCombo = new ComboBox();
            this.m_BaudCombo = new ComboBox();
            this.m_SettingsCombo = new ComboBox();
            this.OKButton = new Button();
            this.SuspendLayout();
            // 
            // combo boxes, one row each
            // 
            string[] labels = { "Port", "Baud", "Framing" };
            ComboBox[] combos = { this.m_PortCombo, this.m_BaudCombo, this.m_SettingsCombo };
            for (int i = 0; i < combos.Length; i++)
            {
                Label label = new Label();
                label.AutoSize = true;
                label.Location = new System.Drawing.Point(11, 15 + 27 * i);
                label.Text = labels[i];
                this.Controls.Add(label);

                combos[i].DropDownStyle = ComboBoxStyle.DropDownList;
                combos[i].Location = new System.Drawing.Point(64, 12 + 27 * i);
                combos[i].Name = "m_" + labels[i] + "Combo";
                combos[i].Size = new System.Drawing.Size(121, 21);
                combos[i].TabIndex = i;
                this.Controls.Add(combos[i]);
            }
            // 
            // OKButton
            // 
            this.OKButton.Location = new System.Drawing.Point(110, 93);
            this.OKButton.Name = "OKButton";
            this.OKButton.Size = new System.Drawing.Size(75, 23);
            this.OKButton.TabIndex = 3;
            this.OKButton.Text = "OK";
            this.OKButton.UseVisualStyleBackColor = true;
            this.OKButton.Click += new System.EventHandler(this.OKButton_Click);
            // 
            // SerialConfigurationForm
            // 
            this.AcceptButton = this.OKButton;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(197, 124);
            this.Controls.Add(this.OKButton);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "SerialConfigurationForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Port Configuration";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
