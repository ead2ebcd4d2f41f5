/*
 * Lists the ports that the CommunicationFactory reports for "Trigger", preselects the one already
 * named in the TelegramConfig's serial settings, and on OK asks that config to open the chosen
 * port. The form only closes itself when CreatePort succeeds, and at that point it records success
 * in m_bSetup. Callers read WasSetup after the dialog closes to tell a completed setup from a
 * dismissed window.
 */
using System.ComponentModel;
using System.Windows.Forms;
using Ixmebex.Communication;
using System;

namespace Generate2
{
    /// <summary>
    /// Picks the trigger port; WasSetup is true only after CreatePort has succeeded from OK.
    /// </summary>
    public class TriggerConfigurationForm : Form
    {
        // members
        private TelegramConfig m_telegramConfiguration;
        /// <summary>
        /// Stays false unless CreatePort returns true, so closing the window any other way reports
        /// no setup.
        /// </summary>
        private bool m_bSetup;

        // UX
        private IContainer components;
        private Button OKButton;
        private ComboBox m_TriggerCombo;
        private Label label1;

        // constructor
        public TriggerConfigurationForm(TelegramConfig telegramConfiguration, CommunicationFactory communication)
        {
            InitializeComponent();
            m_telegramConfiguration = telegramConfiguration;
            PopulateTriggerCombo(communication);
        }

        // methods of the Form
        public bool WasSetup
        {
            get
            {
                return m_bSetup;
            }
        }

        public void PopulateTriggerCombo(CommunicationFactory communication)
        {
            // The combo is filled once here from the factory's list; any port that appears later
            // is not shown until a new form is created.
            m_TriggerCombo.Items.AddRange(communication.GetAvailablePorts("Trigger", false).ToArray());
            // Defaults to the first port, then switches to the configured port name when that name
            // is listed.
            m_TriggerCombo.SelectedIndex = m_TriggerCombo.Items.Count > 0 ? 0 : -1;
            // The ?. lets a config with no serial settings skip the lookup without throwing; with
            // ports COM1 and COM3 and a configured COM3, foundIndex is 1.
            int foundIndex = m_TriggerCombo.FindStringExact(m_telegramConfiguration.serialSettings?.PortName);
            if (foundIndex > -1)
            {
                m_TriggerCombo.SelectedIndex = foundIndex;
            }
        }

        // event handler
        private void OKButton_Click(object sender, System.EventArgs e)
        {
            // With no port listed or chosen, OK does nothing and the dialog stays open.
            if (m_TriggerCombo.SelectedItem != null)
            {
                // Only the port name comes from the user; the other settings are fixed.
                SerialSettings serialSettings = new SerialSettings(m_TriggerCombo.SelectedItem.ToString(), true, eBaudRates.BAUD110, ePortSettings.N_8_1, false);
                // A true result counts as the port being open; only then is the dialog closed and
                // WasSetup set.
                if (m_telegramConfiguration.CreatePort(serialSettings))
                {
                    m_bSetup = true;
                    Close();
                }
                else
                {
                    // The dialog stays open and WasSetup stays false, so another port can be
                    // tried.
                    MessageBox.Show("Failed to open port");
                }
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        // layout the interface
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TriggerConfigurationForm));
            this.OKButton = new System.Windows.Forms.Button();
            this.m_TriggerCombo = new System.Windows.Forms.ComboBox();
            this.label1 = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // OKButton
            // 
            this.OKButton.Location = new System.Drawing.Point(100, 39);
            this.OKButton.Name = "OKButton";
            this.OKButton.Size = new System.Drawing.Size(75, 23);
            this.OKButton.TabIndex = 1;
            this.OKButton.Text = "OK";
            this.OKButton.UseVisualStyleBackColor = true;
            this.OKButton.Click += new System.EventHandler(this.OKButton_Click);
            // 
            // m_TriggerCombo
            // 
            this.m_TriggerCombo.FormattingEnabled = true;
            this.m_TriggerCombo.Location = new System.Drawing.Point(54, 12);
            this.m_TriggerCombo.Name = "m_TriggerCombo";
            this.m_TriggerCombo.Size = new System.Drawing.Size(121, 21);
            this.m_TriggerCombo.TabIndex = 0;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(11, 15);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(40, 13);
            this.label1.TabIndex = 7;
            this.label1.Text = "Trigger";
            // 
            // TriggerConfigurationForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(183, 70);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.m_TriggerCombo);
            this.Controls.Add(this.OKButton);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "TriggerConfigurationForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Port Configuration";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
