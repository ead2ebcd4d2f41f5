/*
 * A port-setup dialog. It shows saved or default values, lets the user pick an adaptor, a remote
 * address, a port and a connection type, then asks TelegramConfig to open the port. The
 * constructor fills the port and the type list, and selecting a type fires
 * m_ConnectionTypeCombo_SelectedIndexChanged. That handler switches which fields are enabled and
 * calls PopulateIpAddress to rebuild the adaptor list for the chosen type. OKButton_Click turns
 * the enabled fields into a NetworkSettings and passes it to CreatePort. WasSetup reports whether
 * that call succeeded before the dialog closed.
 */
using System;
using System.Net;
using System.Windows.Forms;
using System.Net.NetworkInformation;

namespace Generate2
{
    /// <summary>
    /// Dialog that collects adapter, remote address, port and connection type, then opens the port
    /// through TelegramConfig.CreatePort.
    /// </summary>
    public class NetworkConfigurationForm : Form
    {
        /// <summary>
        /// telegramConfiguration is dereferenced throughout, so it must not be null. bIsTCP picks
        /// the type list: Client and Server for TCP, or Unicast, Multicast and Broadcast otherwise.
        /// PopulateIpAddress runs once more at the end, after the remote address has been
        /// defaulted.
        /// </summary>
        public NetworkConfigurationForm(TelegramConfig telegramConfiguration, bool bIsTCP)
        {
            InitializeComponent();
            m_telegramConfiguration = telegramConfiguration;
            m_bIsTCP = bIsTCP;

            PopulatePortNumber();
            PopulateConnectionType();

            // This check relies on PopulateConnectionType having already run. Setting
            // SelectedIndex there raises SelectedIndexChanged, and that handler sets the Enabled
            // flags.
            if (m_RemoteIP.Enabled == true)
            {
                // When there are no saved settings or no destination, this assigns null, which a
                // TextBox shows as empty text. The check below then fills in the TCP default.
                m_RemoteIP.Text = m_telegramConfiguration.networkSettings?.DestIpAddress?.ToString();
            }

            // Used when the saved settings have no destination address.
            if (m_RemoteIP.Text == "")
            {
                m_RemoteIP.Text = m_telegramConfiguration.DefaultTCPIpAddress;
            }
            PopulateIpAddress();
        }

        /// <summary>
        /// This is read by the caller after the dialog closes. It is true only if CreatePort
        /// returned true from the OK button.
        /// </summary>
        public bool WasSetup
        {
            get { return m_bSetup; }
        }

        private void PopulateIpAddress()
        {
            m_AdaptorIP.Items.Clear();
            if ((eNetworkType)m_ConnectionTypeCombo.SelectedItem == eNetworkType.Server)
            {
                m_AdaptorIP.Items.Add(IPAddress.Any.ToString() + " - Listen on all ");
            }

            foreach (var adapter in NetworkInterface.GetAllNetworkInterfaces())
            {
                string ipAddress = "";
                foreach (var unicastIPAddressInformation in adapter.GetIPProperties().UnicastAddresses)
                {
                    if (unicastIPAddressInformation.Address.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork)
                    {
                        ipAddress += unicastIPAddressInformation.Address + " ";
                        // Only the first IPv4 address of each adapter is listed. Adapters with no
                        // IPv4 address are skipped below.
                        break;
                    }
                }

                if (ipAddress != "")
                {
                    ipAddress = ipAddress + " - " + adapter.Name + " ";
                    var textWidth = TextRenderer.MeasureText(ipAddress, m_AdaptorIP.Font).Width;
                    // The drop-down only ever grows, so the longest entry fits without widening
                    // the closed box.
                    if (textWidth > m_AdaptorIP.DropDownWidth)
                    {
                        m_AdaptorIP.DropDownWidth = textWidth;
                    }
                    m_AdaptorIP.Items.Add(ipAddress);
                }
            }
            // A disabled box is left with no selection, and an enabled one starts at its first
            // entry, which for Server is the listen-on-all entry.
            m_AdaptorIP.SelectedIndex = (m_AdaptorIP.Enabled && m_AdaptorIP.Items.Count > 0) ? 0 : -1;

            // With no saved settings, the null-conditional yields null and the saved-adaptor
            // search is skipped.
            var ipAdaptor = m_telegramConfiguration.networkSettings?.AdaptorIpAddress.ToString();
            if (ipAdaptor != null)
            {
                foreach (string item in m_AdaptorIP.Items)
                {
                    // Each item starts with its address and a space, and the OK handler reads the
                    // address back from the text before the first space, so only the saved address
                    // itself matches. It can select an item even while the box is disabled.
                    if (item.Split(new char[] { ' ' })[0] == ipAdaptor)
                    {
                        m_AdaptorIP.SelectedItem = item;
                        break;
                    }
                }
            }

            // The remote address is replaced only while it is empty or still holds a default. An
            // address the user typed survives a type change. Multicast gets the UDP default and
            // every other type gets the TCP default.
            if (m_RemoteIP.Text == m_telegramConfiguration.DefaultTCPIpAddress ||
                m_RemoteIP.Text == m_telegramConfiguration.DefaultUDPIpAddress || m_RemoteIP.Text == "")
            {
                if ((eNetworkType)m_ConnectionTypeCombo.SelectedItem == eNetworkType.Multicast)
                {
                    m_RemoteIP.Text = m_telegramConfiguration.DefaultUDPIpAddress;
                }
                else
                {
                    m_RemoteIP.Text = m_telegramConfiguration.DefaultTCPIpAddress;
                }
            }
        }

        private void PopulatePortNumber()
        {
            int portNumber = m_telegramConfiguration.Port;
            // A Port of zero or less falls back to DefaultPort.
            if (portNumber > 0)
            {
                // Both branches replace the designer's initial "5000".
                m_PortNumber.Text = portNumber.ToString();
            }
            else
            {
                m_PortNumber.Text = m_telegramConfiguration.DefaultPort.ToString();
            }
        }

        /// <summary>
        /// Setting SelectedIndex below raises SelectedIndexChanged. That means the enable flags and
        /// the adaptor list are already set up when this returns.
        /// </summary>
        private void PopulateConnectionType()
        {
            m_ConnectionTypeCombo.Items.Clear();

            if (m_bIsTCP == true)
            {
                m_ConnectionTypeCombo.Items.Add(eNetworkType.Client);
                m_ConnectionTypeCombo.Items.Add(eNetworkType.Server);
            }
            else
            {
                m_ConnectionTypeCombo.Items.Add(eNetworkType.Unicast);
                m_ConnectionTypeCombo.Items.Add(eNetworkType.Multicast);
                m_ConnectionTypeCombo.Items.Add(eNetworkType.Broadcast);
            }

            // Item 0 is selected first so that SelectedItem is never null when the handler and
            // PopulateIpAddress cast it to eNetworkType.
            m_ConnectionTypeCombo.SelectedIndex = m_ConnectionTypeCombo.Items.Count > 0 ? 0 : -1;
            if (m_telegramConfiguration.networkSettings != null)
            {
                // FindStringExact compares against each item's display text, so ToDescription must
                // yield that same text. If the saved type is not in this list, item 0 stays
                // selected.
                int index = m_ConnectionTypeCombo.FindStringExact(m_telegramConfiguration.networkSettings.NetworkType.ToDescription());
                if (index > -1)
                {
                    m_ConnectionTypeCombo.SelectedIndex = index;
                }
            }
        }

        /// <summary>
        /// The checks run in order (adaptor, remote address, port), and the first failure shows a
        /// message and returns without touching the configuration.
        /// </summary>
        private void OKButton_Click(object sender, EventArgs e)
        {
            // Fields that are disabled for this type are passed on as IPAddress.None.
            IPAddress adaptor = IPAddress.None;
            if(m_AdaptorIP.Enabled == true)
            {
                // Items have the form "address - name", so the text before the first space is the
                // address. The "Listen on all" entry parses as IPAddress.Any.
                if (IPAddress.TryParse(m_AdaptorIP.SelectedItem.ToString().Split(new char[] { ' ' })[0], out adaptor) == false)
                {
                    MessageBox.Show("Invalid Adaptor IP Address");
                    return;
                }
            }

            IPAddress destIpAddress = IPAddress.None;
            if (m_RemoteIP.Enabled == true)
            {
                // An empty or malformed entry such as "10.0.0" fails here.
                if (IPAddress.TryParse(m_RemoteIP.Text, out destIpAddress) == false)
                {
                    MessageBox.Show("Invalid Destination IP Address");
                    return;
                }
            }

            int portNumber;
            if (!int.TryParse(m_PortNumber.Text, out portNumber))
            {
                MessageBox.Show("Invalid port number");
                return;
            }

            // Port 0 passes this range check.
            if (portNumber < IPEndPoint.MinPort || portNumber > IPEndPoint.MaxPort)
            {
                MessageBox.Show("Port number not in valid range");
                return;
            }

            // The type comes straight from the combo box, which always has a selection set by
            // PopulateConnectionType.
            NetworkSettings ns = new NetworkSettings(adaptor, destIpAddress, portNumber, (eNetworkType)m_ConnectionTypeCombo.SelectedItem);
            // The dialog closes and WasSetup becomes true only when the port opens. On failure it
            // stays open for another try.
            if (m_telegramConfiguration.CreatePort(ns) == true)
            {
                m_bSetup = true;
                this.Close();
            }
            else
            {
                MessageBox.Show("Failed to open port");
            }
        }

        /// <summary>
        /// Each type enables only the fields it needs. Client and Unicast use the remote address,
        /// Server and Broadcast use the adaptor, and Multicast uses both. OKButton_Click relies on
        /// these flags to decide which fields it parses.
        /// </summary>
        private void m_ConnectionTypeCombo_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Reset before the switch so that only Multicast shows "Multicast IP".
            m_lblDestIP.Text = "Remote IP";
            switch ((eNetworkType)m_ConnectionTypeCombo.SelectedItem)
            {
                case eNetworkType.Client:
                    m_RemoteIP.Enabled = true;
                    m_AdaptorIP.Enabled = false;
                    break;
                case eNetworkType.Server:
                    m_RemoteIP.Enabled = false;
                    m_AdaptorIP.Enabled = true;
                    break;
                case eNetworkType.Unicast:
                    m_RemoteIP.Enabled = true;
                    m_AdaptorIP.Enabled = false;
                    break;
                case eNetworkType.Multicast:
                    m_lblDestIP.Text = "Multicast IP";
                    m_RemoteIP.Enabled = true;
                    m_AdaptorIP.Enabled = true;
                    break;
                case eNetworkType.Broadcast:
                    m_RemoteIP.Enabled = false;
                    m_AdaptorIP.Enabled = true;
                    break;
            }
            // Repopulate because the adaptor list depends on the type: only Server gets the
            // "Listen on all" entry. The default remote address also depends on the type.
            PopulateIpAddress();

            // This keeps one invariant after each type change: an enabled adaptor box with entries
            // has a selection, and a disabled one has none. It clears any selection the
            // saved-address match in PopulateIpAddress made while the box was disabled.
            if (m_AdaptorIP.Enabled == true && m_AdaptorIP.Items.Count > 0)
            {
                if (m_AdaptorIP.SelectedIndex == -1)
                {
                    m_AdaptorIP.SelectedIndex = 0;
                }
            } 
            else
            {
                m_AdaptorIP.SelectedIndex = -1;
            }               
        }

        /// <summary>
        /// Only components is disposed here. The controls added to Controls are disposed by the
        /// base Form.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The SelectedIndexChanged handler is wired here, so this must run before
        /// PopulateConnectionType for the type selection to set the enable flags. The port text set
        /// here is always replaced by PopulatePortNumber.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(NetworkConfigurationForm));
            this.m_lblDestIP = new System.Windows.Forms.Label();
            this.m_PortNumber = new System.Windows.Forms.TextBox();
            this.OKButton = new System.Windows.Forms.Button();
            this.m_RemoteIP = new System.Windows.Forms.TextBox();
            this.m_ConnectionTypeCombo = new System.Windows.Forms.ComboBox();
            this.m_AdaptorIP = new System.Windows.Forms.ComboBox();
            System.Windows.Forms.Label lblPort = new System.Windows.Forms.Label();
            System.Windows.Forms.Label lblType = new System.Windows.Forms.Label();
            System.Windows.Forms.Label lblAdaptorIP = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // lblPort
            // 
            lblPort.AutoSize = true;
            lblPort.Location = new System.Drawing.Point(176, 40);
            lblPort.Name = "lblPort";
            lblPort.Size = new System.Drawing.Size(26, 13);
            lblPort.TabIndex = 2;
            lblPort.Text = "Port";
            // 
            // lblType
            // 
            lblType.AutoSize = true;
            lblType.Location = new System.Drawing.Point(37, 66);
            lblType.Name = "lblType";
            lblType.Size = new System.Drawing.Size(31, 13);
            lblType.TabIndex = 8;
            lblType.Text = "Type";
            // 
            // lblAdaptorIP
            // 
            lblAdaptorIP.AutoSize = true;
            lblAdaptorIP.Location = new System.Drawing.Point(11, 13);
            lblAdaptorIP.Name = "lblAdaptorIP";
            lblAdaptorIP.Size = new System.Drawing.Size(57, 13);
            lblAdaptorIP.TabIndex = 11;
            lblAdaptorIP.Text = "Adaptor IP";
            // 
            // m_lblDestIP
            // 
            this.m_lblDestIP.AutoSize = true;
            this.m_lblDestIP.Location = new System.Drawing.Point(10, 40);
            this.m_lblDestIP.Name = "m_lblDestIP";
            this.m_lblDestIP.Size = new System.Drawing.Size(57, 13);
            this.m_lblDestIP.TabIndex = 0;
            this.m_lblDestIP.Text = "Remote IP";
            // 
            // m_PortNumber
            // 
            this.m_PortNumber.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.m_PortNumber.Location = new System.Drawing.Point(208, 37);
            this.m_PortNumber.Name = "m_PortNumber";
            this.m_PortNumber.Size = new System.Drawing.Size(47, 20);
            this.m_PortNumber.TabIndex = 2;
            this.m_PortNumber.Text = "5000";
            // 
            // OKButton
            // 
            this.OKButton.Location = new System.Drawing.Point(179, 62);
            this.OKButton.Name = "OKButton";
            this.OKButton.Size = new System.Drawing.Size(77, 23);
            this.OKButton.TabIndex = 4;
            this.OKButton.Text = "OK";
            this.OKButton.UseVisualStyleBackColor = true;
            this.OKButton.Click += new System.EventHandler(this.OKButton_Click);
            //
            // m_RemoteIP
            //
            this.m_RemoteIP.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.m_RemoteIP.Location = new System.Drawing.Point(72, 37);
            this.m_RemoteIP.Name = "m_RemoteIP";
            this.m_RemoteIP.Size = new System.Drawing.Size(95, 20);
            this.m_RemoteIP.TabIndex = 1;
            this.m_RemoteIP.Text = "127.0.0.1";
            // 
            // m_ConnectionTypeCombo
            // 
            this.m_ConnectionTypeCombo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.m_ConnectionTypeCombo.FormattingEnabled = true;
            this.m_ConnectionTypeCombo.Location = new System.Drawing.Point(72, 63);
            this.m_ConnectionTypeCombo.Name = "m_ConnectionTypeCombo";
            this.m_ConnectionTypeCombo.Size = new System.Drawing.Size(95, 21);
            this.m_ConnectionTypeCombo.TabIndex = 3;
            this.m_ConnectionTypeCombo.SelectedIndexChanged += new System.EventHandler(this.m_ConnectionTypeCombo_SelectedIndexChanged);
            // 
            // m_AdaptorIP
            // 
            this.m_AdaptorIP.AutoCompleteMode = System.Windows.Forms.AutoCompleteMode.Append;
            this.m_AdaptorIP.AutoCompleteSource = System.Windows.Forms.AutoCompleteSource.ListItems;
            this.m_AdaptorIP.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.m_AdaptorIP.DropDownWidth = 95;
            this.m_AdaptorIP.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.m_AdaptorIP.FormattingEnabled = true;
            this.m_AdaptorIP.Location = new System.Drawing.Point(72, 10);
            this.m_AdaptorIP.Name = "m_AdaptorIP";
            this.m_AdaptorIP.Size = new System.Drawing.Size(184, 21);
            this.m_AdaptorIP.TabIndex = 0;
            // 
            // NetworkConfigurationForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(264, 94);
            this.Controls.Add(this.m_AdaptorIP);
            this.Controls.Add(lblAdaptorIP);
            this.Controls.Add(this.m_ConnectionTypeCombo);
            this.Controls.Add(lblType);
            this.Controls.Add(this.m_RemoteIP);
            this.Controls.Add(this.OKButton);
            this.Controls.Add(this.m_PortNumber);
            this.Controls.Add(lblPort);
            this.Controls.Add(this.m_lblDestIP);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "NetworkConfigurationForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Port Configuration";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        /// <summary>
        /// Fixed at construction, this decides which connection types PopulateConnectionType
        /// offers.
        /// </summary>
        private readonly bool m_bIsTCP;
        /// <summary>
        /// This is set only in OKButton_Click, after CreatePort succeeds, and is exposed through
        /// WasSetup.
        /// </summary>
        private bool m_bSetup = false;
        /// <summary>
        /// This supplies saved settings, default addresses and the port, and it receives the
        /// CreatePort call.
        /// </summary>
        private readonly TelegramConfig m_telegramConfiguration;
        private System.ComponentModel.IContainer components;

        private System.Windows.Forms.TextBox m_PortNumber;

        private System.Windows.Forms.Button OKButton;

        private System.Windows.Forms.TextBox m_RemoteIP;
        private System.Windows.Forms.ComboBox m_ConnectionTypeCombo;
        private System.Windows.Forms.ComboBox m_AdaptorIP;
        private System.Windows.Forms.Label m_lblDestIP;
    }
}
