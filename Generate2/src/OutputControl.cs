/*
 * Shows the outputs of a simulation as an editable table, one telegram per row, and connects each
 * row's telegram to the communication layer. Each configured row keeps its TelegramConfig in
 * Row.Tag, and the row at the bottom is a "none" row with no Tag; choosing a type in that row
 * turns it into a real row and adds a new "none" row below. The Type, Port and Port Configuration
 * columns open modal dialogs, and the number columns write straight into the row's config.
 * Initialize must run before rows are used: it builds the CommunicationFactory and the time
 * provider that every new TelegramConfig receives, then connects to the hub, which starts a
 * one-second time-message timer and reconnects rows whose serial port the hub offers. Save,
 * Import, ManualAdd and New keep these rows in step with an XML document and a text command.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Net;
using System.Windows.Forms;
using System.Xml;
using XPTable.Editors;
using XPTable.Events;
using Ixmebex.Communication;
using Ixmebex.UID;

namespace Generate2
{
    /// <summary>
    /// Each configured row carries cells in eColumnHeadings order and has its TelegramConfig in
    /// Row.Tag; a row with no Tag is the "none" row.
    /// </summary>
    public class OutputControl : UserControl
    {
        /// <summary>
        /// Passed to every TelegramConfig this control creates; it stays null until SetSimulation
        /// is called.
        /// </summary>
        private Simulation m_sim;
        /// <summary>
        /// Created in Initialize and shared by every TelegramConfig; rows created before Initialize
        /// receive null here.
        /// </summary>
        private CommunicationFactory m_communication;
        /// <summary>
        /// Holds the controller registered under the NSH uid, or null when that controller is not
        /// an INavigationController; Dispose checks it for null before unsubscribing.
        /// </summary>
        private INavigationController m_nsh;

        /// <summary>
        /// Keyed by row, holding the Port combo index last accepted for that row. Re-picking the
        /// same port then skips reopening the configuration dialog.
        /// </summary>
        private Dictionary<XPTable.Models.Row, int> m_prevRowSelection = new Dictionary<XPTable.Models.Row, int>();

        /// <summary>
        /// Type cells show these names, and BeginEditing finds a type again by searching for its
        /// name, so every name must be unique. ManualAdd and Import index this table directly, so a
        /// type with no entry throws KeyNotFoundException there.
        /// </summary>
        private static readonly Dictionary<TelegramTypes, string> m_TelegramNames = new Dictionary<TelegramTypes, string>()
        {
            {TelegramTypes.GGA,            "$GPGGA"},
            {TelegramTypes.PSONALL,        "$PSONALL"},
            {TelegramTypes.TSS1,           "TSS 1"},
            {TelegramTypes.TSS2,           "TSS 2"},
            {TelegramTypes.TSS3,           "TSS 3"},
            {TelegramTypes.HEHDT,          "$HEHDT"},
            {TelegramTypes.PASHRTSS,       "$PASHR(TSS)"},
            {TelegramTypes.PASHRTB,        "$PASHR(Tait-Bryant)"},
            {TelegramTypes.PRDID,          "$PRDID"},
            {TelegramTypes.HCHDM,          "$HCHDM"},
            {TelegramTypes.EM1000,         "EM1000"},
            {TelegramTypes.EM3000,         "EM3000"},
            {TelegramTypes.SKR82,          "Robertson SKR82"},
            {TelegramTypes.SGB,            "SG Brown"},
            {TelegramTypes.SGB_ASCII6,     "SGB ASCII 1/6ths"},
            {TelegramTypes.SGB_ASCII10,    "SGB ASCII 1/10ths"},
            {TelegramTypes.PISCES,         "Pisces ROV"},
            {TelegramTypes.SONDEP,         "$SONDEP (Deprecated)"},
            {TelegramTypes.PSONDEP,        "$PSONDEP"},
            {TelegramTypes.PSSIROV,        "$PSSIROV"},
            {TelegramTypes.DBS,            "$DBS"},
            {TelegramTypes.UTC_TRIMBLE,    "UTC TRIMBLE"},
            {TelegramTypes.UTC_000,        "UTC 000"},
            {TelegramTypes.PSXN10,         "$PSXN10"},
            {TelegramTypes.PSXN23,         "$PSXN23"},
            {TelegramTypes.ZDA,            "$GPZDA"},
            {TelegramTypes.PPS,            "PPS Pulse"},
            {TelegramTypes.GLL,            "$GPGLL"},
            {TelegramTypes.DVLASONDV,      "DVL ASONDV"},
            {TelegramTypes.DVLSONDV,       "DVL SONDV"},
            {TelegramTypes.DVLPD4,         "DVL PD4"},
            {TelegramTypes.DVLPD5,         "DVL PD5"},
            {TelegramTypes.MDL2,           "MDL2"},
            {TelegramTypes.CDL1,           "CDL1"},
            {TelegramTypes.DIGILOG,        "Digilog"},
            {TelegramTypes.MERIDIAN,       "TSS1+HDT"},
            {TelegramTypes.GGA_HDT,        "GGA+HDT"},
            {TelegramTypes.MINIPOS1,       "MiniPos1"},
            {TelegramTypes.SDDPT,          "$SDDPT"},
            {TelegramTypes.VTG,            "$VTG+$GGA"},
            {TelegramTypes.VTGONLY,        "$VTG"},
            {TelegramTypes.PSON1,          "PSON1"},
            {TelegramTypes.PSON2,          "PSON2"},
            {TelegramTypes.OCTANS_STD1,    "Octans STD1"},
            {TelegramTypes.PHOCT,          "$PHOCT"},
            {TelegramTypes.SSB,            "$PSIMSSB"},
            {TelegramTypes.ERA,            "ERA"},
            {TelegramTypes.PSONSUR,        "PSONSUR"},
            {TelegramTypes.XDEPTH,         "$XDEPTH"},
            {TelegramTypes.XPOS,           "$XPOS"},
            {TelegramTypes.JAVAD_ATT,      "JAVAD $GPATT"},
            {TelegramTypes.LNAV,           "LNAV"},
            {TelegramTypes.LNAVUTC,        "LNAVUTC"},
            {TelegramTypes.NAV,            "NAV"},
            {TelegramTypes.NAVQUAL,        "NAVQUAL"},
            {TelegramTypes.DXMAT,          "DXMAT"},
            {TelegramTypes.SON2_INSNAV,    "Lodestar"},
            {TelegramTypes.MIDASSVX2DEPTH, "Midas SVX2 Depth"},
            {TelegramTypes.SOLSTICE,       "Solstice Integration"},
            {TelegramTypes.RMC,            "$GPRMC"},
            {TelegramTypes.PSONPD,         "$PSONPD"},
            {TelegramTypes.DBT,            "$**DBT"},
            {TelegramTypes.PSONLOBS,       "$PSONLOBS (UTC)"},
            {TelegramTypes.PANZHRP,        "$PANZHRP"},
            {TelegramTypes.HNAV,           "HNAV"},
            {TelegramTypes.WINSON,         "WINSON Processed"},
            {TelegramTypes.CUSTOM,         "Custom"},
            {TelegramTypes.REPLAY,         "Replay"}
        };

        /// <summary>
        /// Decimal text for each baud-rate value, for example BAUD9600 maps to "9600".
        /// </summary>
        internal static readonly Dictionary<eBaudRates, string> m_BaudRateNames = new Dictionary<eBaudRates, string>()
        {
            {eBaudRates.BAUD110,    "110"},
            {eBaudRates.BAUD300,    "300"},
            {eBaudRates.BAUD600,    "600"},
            {eBaudRates.BAUD1200,   "1200"},
            {eBaudRates.BAUD2400,   "2400"},
            {eBaudRates.BAUD4800,   "4800"},
            {eBaudRates.BAUD9600,   "9600"},
            {eBaudRates.BAUD19200,  "19200"},
            {eBaudRates.BAUD38400,  "38400"},
            {eBaudRates.BAUD57600,  "57600"},
            {eBaudRates.BAUD115200, "115200"}
        };

        /// <summary>
        /// Serial framing written as parity, data bits and stop bits, for example N_8_1 is no
        /// parity, 8 data bits, 1 stop bit.
        /// </summary>
        private static readonly Dictionary<ePortSettings, string> m_PortSettingsNames = new Dictionary<ePortSettings, string>()
        {
            {ePortSettings.N_8_1, "N-8-1"},
            {ePortSettings.O_7_2, "O-7-2"},
            {ePortSettings.O_8_2, "O-8-2"}
        };

        /// <summary>
        /// A telegram type listed here gets an enabled Edit cell. CellButtonClicked creates the
        /// listed form through Activator with config.telegramSettings as its only argument, so each
        /// form needs a constructor that takes that object. Several types share one form, such as
        /// TSS1 to TSS3.
        /// </summary>
        private static readonly Dictionary<TelegramTypes, Type> m_TelegramSettingForms = new Dictionary<TelegramTypes, Type>()
        {
            {TelegramTypes.PHOCT,       typeof(TelegramSettingsPHOCT)},
            {TelegramTypes.PRDID,       typeof(TelegramSettingsPRDID)},
            {TelegramTypes.DVLPD4,      typeof(TelegramSettingsDVLOutput)},
            {TelegramTypes.DVLPD5,      typeof(TelegramSettingsDVLOutput)},
            {TelegramTypes.DVLSONDV,    typeof(TelegramSettingsDVLData)},
            {TelegramTypes.DVLASONDV,   typeof(TelegramSettingsDVLData)},
            {TelegramTypes.PSON1,       typeof(TelegramSettingsGPSFlags)},
            {TelegramTypes.PSON2,       typeof(TelegramSettingsGPSFlags)},
            {TelegramTypes.SON2_INSNAV, typeof(TelegramSettingsGPSFlags)},
            {TelegramTypes.XPOS,        typeof(TelegramSettingsXPOS)},
            {TelegramTypes.XDEPTH,      typeof(TelegramSettingsXDEPTH)},
            {TelegramTypes.TSS1,        typeof(TelegramSettingsTSS)},
            {TelegramTypes.TSS2,        typeof(TelegramSettingsTSS)},
            {TelegramTypes.TSS3,        typeof(TelegramSettingsTSS)},
            {TelegramTypes.GGA,         typeof(GPSFixValue)},
            {TelegramTypes.VTG,         typeof(GPSFixValue)},
            {TelegramTypes.GGA_HDT,     typeof(GPSFixValue)},
            {TelegramTypes.CUSTOM,      typeof(CustomString)},
            {TelegramTypes.JAVAD_ATT,   typeof(JavadSettings)}
        };

        /// <summary>
        /// Used both as cell indexes and to compare against e.Column. The order must match the
        /// column order in InitializeComponent's AddRange and the order in which cells are added to
        /// each row.
        /// </summary>
        private enum eColumnHeadings
        {
            TYPE = 0,
            SETTINGS,
            PORT,
            PORTSETTINGS,
            RATE,
            AMP_OFFSET,
            AMP_JITTER,
            LATENCY,
        };

        /// <summary>
        /// Port names reported by the hub; each connection replaces the whole list.
        /// </summary>
        private List<string> m_NSHPorts = new List<string>();
        /// <summary>
        /// Shared by the factory and every TelegramConfig; the timer tick sends its time message.
        /// </summary>
        private GenerateTimeProvider m_timeProvider;
        /// <summary>
        /// Only created when the hub controller was found, so it is null if Initialize returned
        /// early.
        /// </summary>
        private Multimedia.Timer m_mmTmsTimer;

        /// <summary>
        /// Seeds the table with the single "none" row, which has no Tag, so the user can pick the
        /// first telegram type.
        /// </summary>
        public OutputControl()
        {
            InitializeComponent();

            tableModel1.Rows.Add(new XPTable.Models.Row());
            tableModel1.Rows[0].Cells.Add(new XPTable.Models.Cell("none"));
        }

        /// <summary>
        /// The time provider is created before the factory because the factory and later each
        /// TelegramConfig take it. The hub controller is then looked up with the same uid instance
        /// it was registered under.
        /// </summary>
        public void Initialize()
        {
            NavControllerDeviceUID uid = new NavControllerDeviceUID();
            m_timeProvider = new GenerateTimeProvider();
            m_communication = new CommunicationFactory(m_timeProvider, false);
            m_communication.AddController(ControllerType.GENERATE, new DeviceUID());        // For locally connected devices such as Serial Port and Triggers
            m_communication.AddController(ControllerType.NSH,      uid);                    // For networked devices with more than one UDP/TCP port
            m_communication.AddController(ControllerType.TCP,      new DeviceUID());        // For single port TCP stream input
            m_nsh = m_communication.GetCommunicatonsController(uid) as INavigationController;
            // Without a navigation controller, no timer is created and no connection is attempted.
            if (m_nsh == null)
            {
                return;
            }

            /// Install a generate time message timer to ensure the amount of messages sent is low
            m_mmTmsTimer = new Multimedia.Timer();
            // The timer starts only when the hub reports a connection; a Period of 1000 ms sends
            // one time message per second.
            m_mmTmsTimer.Stop();
            m_mmTmsTimer.Mode = Multimedia.TimerMode.Periodic;
            m_mmTmsTimer.Period = 1000; // ms
            m_mmTmsTimer.Resolution = 1; // ms
            m_mmTmsTimer.Tick += new EventHandler(TMSTimeTick);


            // Subscribe to the connected event, 
            m_nsh.SubscribeTo_NavControllerConnected(NavControllerConnectedHandler, 0);

            // IPAddress.Parse throws FormatException if the stored NSHAddress is not a valid
            // address.
            var ip = IPAddress.Parse(Properties.Settings.Default.NSHAddress);
            m_nsh.Connect(ip, 4000);
        }

        /// <summary>
        /// Handles both connecting and dropping the connection. IsConnected decides whether the
        /// time-message timer runs, and only a live connection refreshes the hub ports and
        /// reconnects rows.
        /// </summary>
        private void NavControllerConnectedHandler(object sender, System.Collections.Generic.IList<System.EventArgs> ea)
        {
            if (m_nsh.IsConnected())
            {
                m_mmTmsTimer.Start();
                NSHConnectedHandler(sender, null);
            }
            else
            {
                m_mmTmsTimer.Stop();
            }
        }

        /// <summary>
        /// Runs once per Period, so one time message goes out each second while the hub is
        /// connected.
        /// </summary>
        private void TMSTimeTick(object sender, System.EventArgs e)
        {
            m_timeProvider.SendTMS();
        }

        /// <summary>
        /// Takes the hub's port list and connects the rows on those ports again, so their device
        /// and framing reach the hub that has just connected.
        /// </summary>
        public void NSHConnectedHandler(object sender, System.EventArgs ea)
        {
            // Only rows with serial settings whose PortName is in the new hub list reconnect; rows
            // on TCP, UDP or triggers, and the "none" row, are skipped.
            m_NSHPorts = m_nsh.GetAvailablePorts();
            foreach (XPTable.Models.Row row in tableModel1.Rows)
            {
                TelegramConfig tele = row.Tag as TelegramConfig;
                if (tele != null && tele.serialSettings != null && m_NSHPorts.Contains(tele.serialSettings.PortName))
                {
                    tele.Connect();
                }
            }
        }

        internal void SetSimulation(Simulation sim)
        {
            m_sim = sim;
        }

        /// <summary>
        /// Writes one "TelegramConfig" child per configured row, in table order; the "none" row has
        /// no Tag and is skipped. Import reads these children back.
        /// </summary>
        public void Save(XmlElement element, XmlDocument document)
        {
            foreach (XPTable.Models.Row row in tableModel1.Rows)
            {
                TelegramConfig tele = row.Tag as TelegramConfig;
                if (tele != null)
                {
                    XmlElement teleElement = document.CreateElement("TelegramConfig");
                    tele.Save(teleElement, document);
                    element.AppendChild(teleElement);
                }
            }
        }

        /// <summary>
        /// New runs first and removes every configured row, so the table ends up with only this
        /// telegram. The new row goes in at index 0, above the "none" row that New leaves in place.
        /// </summary>
        public void ManualAdd(string parameters)
        {
            New();
            TelegramConfig sender = new TelegramConfig(m_sim, m_communication, m_timeProvider);
            sender.ManualAdd(parameters);

            XPTable.Models.Row row = new XPTable.Models.Row();
            row.Tag = sender;

            // Cells are added in eColumnHeadings order; the Edit cell is enabled only for types
            // that have a settings form.
            row.Cells.Add(new XPTable.Models.Cell(m_TelegramNames[sender.Id]));
            XPTable.Models.Cell settings = new XPTable.Models.Cell("Edit");
            settings.Enabled = m_TelegramSettingForms.ContainsKey(sender.Id);
            row.Cells.Add(settings);
            row.Cells.Add(new XPTable.Models.Cell(sender.GetPort()));
            row.Cells.Add(new XPTable.Models.Cell(sender.Configuration()));
            // Number cells hold decimal values; EditingStopped converts the editor's value back to
            // double when it writes into the config.
            row.Cells.Add(new XPTable.Models.Cell((decimal)sender.TelegramRate));
            row.Cells.Add(new XPTable.Models.Cell((decimal)sender.AmplitudeOffset));
            row.Cells.Add(new XPTable.Models.Cell((decimal)sender.AmplitudeJitter));
            row.Cells.Add(new XPTable.Models.Cell((decimal)sender.Latency));

            tableModel1.Rows.Insert(0, row);
        }

        /// <summary>
        /// Clears existing rows, then adds one row per "TelegramConfig" child. Other child elements
        /// are ignored, and OfType skips text and comment nodes.
        /// </summary>
        public void Import(XmlElement element)
        {
            New();
            XmlNodeList list = element.ChildNodes;
            int listRowIndex = 0;

            foreach (XmlElement childElement in list.OfType<XmlElement>())
            {
                if (childElement.Name.Equals("TelegramConfig"))
                {
                    TelegramConfig tele = new TelegramConfig(m_sim, m_communication, m_timeProvider);
                    tele.Load(childElement);
                    XPTable.Models.Row row = new XPTable.Models.Row();
                    row.Tag = tele;

                    row.Cells.Add(new XPTable.Models.Cell(m_TelegramNames[tele.Id]));
                    XPTable.Models.Cell settings = new XPTable.Models.Cell("Edit");
                    settings.Enabled = m_TelegramSettingForms.ContainsKey(tele.Id);
                    row.Cells.Add(settings);
                    row.Cells.Add(new XPTable.Models.Cell(tele.GetPort()));
                    row.Cells.Add(new XPTable.Models.Cell(tele.Configuration()));
                    row.Cells.Add(new XPTable.Models.Cell((decimal)tele.TelegramRate));
                    row.Cells.Add(new XPTable.Models.Cell((decimal)tele.AmplitudeOffset));
                    row.Cells.Add(new XPTable.Models.Cell((decimal)tele.AmplitudeJitter));
                    row.Cells.Add(new XPTable.Models.Cell((decimal)tele.Latency));

                    // A running index keeps the document order above the "none" row; for example,
                    // three elements go to indexes 0, 1 and 2, and "none" ends up at 3.
                    tableModel1.Rows.Insert(listRowIndex, row);
                    ++listRowIndex;
                }
            }
        }

        /// <summary>
        /// The rows are copied to a list first because the loop removes rows from tableModel1.Rows,
        /// which it cannot do while enumerating that collection. Only rows with a config are
        /// disconnected and removed, so the "none" row survives.
        /// </summary>
        public void New()
        {
            List<XPTable.Models.Row> rowList = new List<XPTable.Models.Row>();
            foreach (XPTable.Models.Row row in tableModel1.Rows)
            {
                rowList.Add(row);
            }
            foreach (XPTable.Models.Row row in rowList)
            {
                TelegramConfig tele = row.Tag as TelegramConfig;
                if (tele != null)
                {
                    tele.Disconnect(false);
                    row.Tag = null; // Placed here so base.Dispose can repeat without re-entering this function
                    tableModel1.Rows.Remove(row);
                }
            }
        }

        /// <summary>
        /// Does the same teardown as New: each configured row is disconnected, its Tag cleared and
        /// the row removed, leaving the "none" row.
        /// </summary>
        public void Close()
        {
            List<XPTable.Models.Row> rowList = new List<XPTable.Models.Row>();
            foreach (XPTable.Models.Row row in tableModel1.Rows)
            {
                rowList.Add(row);
            }
            foreach (XPTable.Models.Row row in rowList)
            {
                TelegramConfig tele = row.Tag as TelegramConfig;
                if (tele != null)
                {
                    tele.Disconnect(false);
                    row.Tag = null; // Placed here so base.Dispose can repeat without re-entering this function
                    tableModel1.Rows.Remove(row);
                }
            }
        }

        /// <summary>
        /// Only combo-box editors are handled here; number and button cells return at once and keep
        /// their default editing.
        /// </summary>
        private void table1_BeginEditing(object sender, CellEditEventArgs e)
        {
            ComboBoxCellEditor comboEdit = e.Editor as ComboBoxCellEditor;
            XPTable.Models.Row row = tableModel1.Rows[e.Row];
            TelegramConfig config = row.Tag as TelegramConfig;

            if (comboEdit == null)
                return;

            // Determine the column and tweak the settings as required
            switch (e.Column)
            {
                // The Type column uses its own selection dialog instead of the dropdown; the
                // inline editor is cancelled further down.
                case (int)eColumnHeadings.TYPE:
                    TelegramTypeSelection typeSel = new TelegramTypeSelection(m_TelegramNames, e.Cell.Text);
                    typeSel.ShowDialog();
                    // An empty selection leaves the cell text unchanged.
                    if (typeSel.SelectedItem != "")
                        e.Cell.Text = typeSel.SelectedItem;

                    // Choosing "none" removes a configured row; on the bottom "none" row, whose
                    // index is Count - 1, nothing happens.
                    if (e.Cell.Text == "none")
                    {
                        if (row.Index < tableModel1.Rows.Count - 1)
                        {
                            // The flag passed to Disconnect is true when another row still uses
                            // the same serial port.
                            if (config.serialSettings != null)
                                config.Disconnect(SerialPortUsedElsewhere(config.serialSettings.PortName, config));
                            else
                                config.Disconnect(false);
                            row.Tag = null;
                            // Forgets the stored port selection before the row goes away.
                            m_prevRowSelection.Remove(row);
                            tableModel1.Rows.Remove(row);
                        }
                    }
                    else
                    {
                        string sItem = e.Cell.Text;
                        TelegramTypes type = TelegramTypes.None;
                        // Finds the type by its display name; a name with no match leaves the type
                        // as None.
                        foreach(var entry in m_TelegramNames)
                        {
                            if (entry.Value == sItem)
                                type = entry.Key;
                        }

                        // Choosing a type in the bottom row gives it a config and the remaining
                        // seven cells, then adds a new "none" row below it. A None type adds
                        // nothing.
                        if (row.Index >= tableModel1.Rows.Count - 1)
                        {
                            // New last row
                            if (type != TelegramTypes.None)
                            {
                                config = new TelegramConfig(type, m_sim, m_communication, m_timeProvider);
                                row.Tag = config;

                                XPTable.Models.Cell settings = new XPTable.Models.Cell("Edit");
                                settings.Enabled = m_TelegramSettingForms.ContainsKey(type);
                                row.Cells.Add(settings);

                                row.Cells.Add(new XPTable.Models.Cell(config.GetPort()));
                                row.Cells.Add(new XPTable.Models.Cell(config.Configuration()));
                                row.Cells.Add(new XPTable.Models.Cell((decimal)config.TelegramRate));
                                row.Cells.Add(new XPTable.Models.Cell((decimal)config.AmplitudeOffset));
                                row.Cells.Add(new XPTable.Models.Cell((decimal)config.AmplitudeJitter));
                                row.Cells.Add(new XPTable.Models.Cell((decimal)config.Latency));

                                int newIndex = tableModel1.Rows.Add(new XPTable.Models.Row());
                                tableModel1.Rows[newIndex].Cells.Add(new XPTable.Models.Cell("none"));
                            }
                        }
                        else
                        {
                            // Existing setting
                            config.Id = type;
                            row.Cells[(int)eColumnHeadings.SETTINGS].Enabled = m_TelegramSettingForms.ContainsKey(type);
                        }
                    }
                    // Cancelling stops the combo dropdown, since the dialog has already set the
                    // value.
                    e.Cancel = true;
                    break;
                // The list is rebuilt each time, so the indexes 0 to 4 stay fixed;
                // m_prevRowSelection stores these indexes.
                case (int)eColumnHeadings.PORT:
                    comboEdit.Items.Clear();
                    comboEdit.Items.Add("None");
                    comboEdit.Items.Add("Serial");
                    comboEdit.Items.Add("Trigger");
                    comboEdit.Items.Add("TCP");
                    comboEdit.Items.Add("UDP");
                    comboEdit.MaxDropDownItems = 20;
                    break;
                case (int)eColumnHeadings.PORTSETTINGS:
                    comboEdit.Items.Clear();
                    // Port Configuration never shows a dropdown: it opens the dialog for the row's
                    // current port kind and updates the text only if that dialog reports success.
                    if (DisplayConfigurationPage(row.Cells[(int)eColumnHeadings.PORT].Text, config))
                        row.Cells[(int)eColumnHeadings.PORTSETTINGS].Text = config.Configuration();
                    e.Cancel = true;
                    break;
                case (int)eColumnHeadings.SETTINGS:
                    break;
                default:
                    break;
            }   
        }

        /// <summary>
        /// Port edits go through the configuration dialogs; number edits are copied into the row's
        /// config as doubles.
        /// </summary>
        private void table1_EditingStopped(object sender, CellEditEventArgs e)
        {
            ComboBoxCellEditor comboEdit = e.Editor as ComboBoxCellEditor;
            NumberCellEditor numEdit = e.Editor as NumberCellEditor;
            XPTable.Models.Row row = e.Cell.Row;
            TelegramConfig config = row.Tag as TelegramConfig;
            // Picking the same port again does nothing; for example, a row that last accepted
            // "Serial" (index 1) skips the dialog when Serial is chosen again.
            if (e.Column == (int)eColumnHeadings.PORT && m_prevRowSelection.ContainsKey(row) && m_prevRowSelection[row] == comboEdit.SelectedIndex)
            {
                return;
            }
            if (comboEdit != null && comboEdit.SelectedItem != null)
            {
                switch (e.Column)
                {
                    case (int)eColumnHeadings.PORT:
                        // "None" first disconnects a serial row and removes the port.
                        // DisplayConfigurationPage("None") then returns true, so index 0 is
                        // recorded and the port-settings text is refreshed.
                        if (comboEdit.SelectedItem.ToString() == "None")
                        {
                            if (config.serialSettings != null)
                                config.Disconnect(SerialPortUsedElsewhere(config.serialSettings.PortName, config));
                            config.RemovePort();
                        }
                        // The selection is recorded only when the dialog reports success;
                        // otherwise the edit is cancelled and m_prevRowSelection keeps its old
                        // value.
                        if (DisplayConfigurationPage(comboEdit.SelectedItem.ToString(), config))
                        {
                            m_prevRowSelection[row] = comboEdit.SelectedIndex;
                            row.Cells[(int)eColumnHeadings.PORTSETTINGS].Text = config.Configuration();
                        }
                        else
                        {
                            e.Cancel = true;
                        }
                        break;
                    default:
                        break;
                }
            }
            else if (numEdit != null)
            {
                switch (e.Column)
                {
                    case (int)eColumnHeadings.RATE:
                        config.TelegramRate = Convert.ToDouble(numEdit.Value);
                        // The rate is read back from the config into the editor, so the cell shows
                        // what the config holds after the assignment.
                        numEdit.Value = Convert.ToDecimal(config.TelegramRate);
                        break;
                    case (int)eColumnHeadings.AMP_OFFSET:
                        // Offset, noise and latency are written into the config without being read
                        // back.
                        config.AmplitudeOffset = Convert.ToDouble(numEdit.Value);
                        break;
                    case (int)eColumnHeadings.AMP_JITTER:
                        config.AmplitudeJitter = Convert.ToDouble(numEdit.Value);
                        break;
                    case (int)eColumnHeadings.LATENCY:
                        config.Latency = Convert.ToDouble(numEdit.Value);
                        break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// True if any row's config other than config uses the named serial port. Rows without a
        /// config or without serial settings never match.
        /// </summary>
        private bool SerialPortUsedElsewhere(string serialPort, TelegramConfig config)
        {
            foreach (XPTable.Models.Row row in tableModel1.Rows)
            {
                TelegramConfig tele = row.Tag as TelegramConfig;

                if (tele != config && tele?.serialSettings?.PortName == serialPort)
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Opens the modal dialog for the chosen port kind and returns whether it was set up.
        /// "None" and any unknown text return true without opening a dialog, and TCP and UDP share
        /// one form that is told which of the two it is.
        /// </summary>
        private bool DisplayConfigurationPage(string sConfiguration, TelegramConfig config)
        {
            switch (sConfiguration)
            {
                case "None":
                    return true;

                case "Serial":
                    SerialConfigurationForm serialConfigForm = new SerialConfigurationForm(config, m_communication);
                    serialConfigForm.ShowDialog();
                    return serialConfigForm.WasSetup;

                case "Trigger":
                    TriggerConfigurationForm triggerConfigForm = new TriggerConfigurationForm(config, m_communication);
                    triggerConfigForm.ShowDialog();
                    return triggerConfigForm.WasSetup;

                case "TCP":
                    NetworkConfigurationForm tcpConfigForm = new NetworkConfigurationForm(config, true);
                    tcpConfigForm.ShowDialog();
                    return tcpConfigForm.WasSetup;

                case "UDP":
                    NetworkConfigurationForm udpConfigForm = new NetworkConfigurationForm(config, false);
                    udpConfigForm.ShowDialog();
                    return udpConfigForm.WasSetup;

                default:
                    return true;
            }
        }

        /// <summary>
        /// Acts only when CellClick has first marked the cell "click"; clearing the mark means a
        /// second button event needs a new click. The settings form for the row's type is built
        /// with the config's telegramSettings and shown modally.
        /// </summary>
        private void table1_CellButtonClicked(object sender, CellButtonEventArgs e)
        {
            if ((string)e.Cell.Tag != "click")
                return;

            e.Cell.Tag = "";

            TelegramConfig config = e.Cell.Row.Tag as TelegramConfig;
            if (m_TelegramSettingForms.ContainsKey(config.Id))
            {
                var form = (Form)Activator.CreateInstance(m_TelegramSettingForms[config.Id], config.telegramSettings);
                form.ShowDialog();
            }
        }

        private void table1_CellClick(object sender, XPTable.Events.CellMouseEventArgs e)
        {
            // Marks the cell so the button handler knows a mouse click came before it.
            e.Cell.Tag = "click";
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            if( disposing && components != null )
            {
                components.Dispose();
            }
            // The time message timer runs once the hub connects; it stops with the control.
            if( disposing && m_nsh != null )
            {
                // Unsubscribes from hub connection events and disposes the time-message timer.
                // This runs only when a hub controller was found, which is also the only case in
                // which the timer exists.
                m_nsh.UnSubscribeTo_NavControllerConnected(NavControllerConnectedHandler);
                m_mmTmsTimer.Dispose();
            }
            base.Dispose( disposing );
        }

        #region Component Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            XPTable.Models.DataSourceColumnBinder dataSourceColumnBinder = new XPTable.Models.DataSourceColumnBinder();
            this.table1 = new XPTable.Models.Table();
            this.columnModel1 = new XPTable.Models.ColumnModel();
            this.TypeColumn = new XPTable.Models.ComboBoxColumn();
            this.SettingsColumn = new XPTable.Models.ButtonColumn();
            this.PortColumn = new XPTable.Models.ComboBoxColumn();
            this.PortConfigurationColumn = new XPTable.Models.ComboBoxColumn();
            this.RateColumn = new XPTable.Models.NumberColumn();
            this.OffsetColumn = new XPTable.Models.NumberColumn();
            this.JitterColumn = new XPTable.Models.NumberColumn();
            this.LatencyColumn = new XPTable.Models.NumberColumn();
            this.tableModel1 = new XPTable.Models.TableModel();
            ((System.ComponentModel.ISupportInitialize)(this.table1)).BeginInit();
            this.SuspendLayout();
            // 
            // table1
            // 
            this.table1.BorderColor = System.Drawing.Color.Black;
            this.table1.ColumnModel = this.columnModel1;
            this.table1.DataMember = null;
            this.table1.DataSourceColumnBinder = dataSourceColumnBinder;
            this.table1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.table1.GridLines = XPTable.Models.GridLines.Both;
            this.table1.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
            this.table1.Location = new System.Drawing.Point(0, 0);
            this.table1.Name = "table1";
            this.table1.SelectionBackColor = System.Drawing.SystemColors.Window;
            this.table1.SelectionForeColor = System.Drawing.SystemColors.ControlText;
            this.table1.ShowSelectionRectangle = false;
            this.table1.Size = new System.Drawing.Size(750, 342);
            this.table1.TabIndex = 0;
            this.table1.TableModel = this.tableModel1;
            this.table1.Text = "table1";
            this.table1.UnfocusedBorderColor = System.Drawing.Color.Black;
            this.table1.CellClick += new XPTable.Events.CellMouseEventHandler(this.table1_CellClick);
            this.table1.CellButtonClicked += new XPTable.Events.CellButtonEventHandler(this.table1_CellButtonClicked);
            this.table1.BeginEditing += new XPTable.Events.CellEditEventHandler(this.table1_BeginEditing);
            this.table1.EditingStopped += new XPTable.Events.CellEditEventHandler(this.table1_EditingStopped);
            // 
            // columnModel1
            // 
            this.columnModel1.Columns.AddRange(new XPTable.Models.Column[] {
            this.TypeColumn,
            this.SettingsColumn,
            this.PortColumn,
            this.PortConfigurationColumn,
            this.RateColumn,
            this.OffsetColumn,
            this.JitterColumn,
            this.LatencyColumn});
            this.columnModel1.HeaderHeight = 30;
            // 
            // TypeColumn
            // 
            this.TypeColumn.ContentWidth = 0;
            this.TypeColumn.Text = "Type";
            this.TypeColumn.Width = 120;
            // 
            // SettingsColumn
            // 
            this.SettingsColumn.ContentWidth = 0;
            this.SettingsColumn.Text = "Settings";
            this.SettingsColumn.Width = 50;
            // 
            // PortColumn
            // 
            this.PortColumn.ContentWidth = 0;
            this.PortColumn.Text = "Port";
            this.PortColumn.Width = 55;
            // 
            // PortConfigurationColumn
            // 
            this.PortConfigurationColumn.ContentWidth = 0;
            this.PortConfigurationColumn.Text = "Port Configuration";
            this.PortConfigurationColumn.Width = 150;
            // 
            // RateColumn
            // 
            this.RateColumn.ContentWidth = 0;
            this.RateColumn.ShowUpDownButtons = true;
            this.RateColumn.Text = "Telegram Rate (Hz)";
            this.RateColumn.Width = 60;
            // 
            // OffsetColumn
            // 
            this.OffsetColumn.ContentWidth = 0;
            this.OffsetColumn.Minimum = new decimal(new int[] {
            1000,
            0,
            0,
            -2147483648});
            this.OffsetColumn.Text = "Offset";
            this.OffsetColumn.Width = 50;
            // 
            // JitterColumn
            // 
            this.JitterColumn.ContentWidth = 0;
            this.JitterColumn.Text = "Noise (SD)";
            this.JitterColumn.Width = 50;
            // 
            // LatencyColumn
            // 
            this.LatencyColumn.ContentWidth = 0;
            this.LatencyColumn.Maximum = new decimal(new int[] {
            120000,
            0,
            0,
            0});
            this.LatencyColumn.Minimum = new decimal(new int[] {
            120000,
            0,
            0,
            -2147483648});
            this.LatencyColumn.Text = "Latency (ms)";
            this.LatencyColumn.Width = 50;
            // 
            // OutputControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.table1);
            this.Name = "OutputControl";
            this.Size = new System.Drawing.Size(750, 342);
            ((System.ComponentModel.ISupportInitialize)(this.table1)).EndInit();
            this.ResumeLayout(false);

        }
        #endregion

        private System.ComponentModel.IContainer components;

        private XPTable.Models.Table table1;
        private XPTable.Models.ColumnModel columnModel1;
        /// <summary>
        /// Holds every row; each configured row's Tag is its TelegramConfig.
        /// </summary>
        private XPTable.Models.TableModel tableModel1;
        private XPTable.Models.ComboBoxColumn TypeColumn;
        private XPTable.Models.ComboBoxColumn PortColumn;
        private XPTable.Models.ComboBoxColumn PortConfigurationColumn;
        private XPTable.Models.NumberColumn RateColumn;
        private XPTable.Models.NumberColumn OffsetColumn;
        private XPTable.Models.NumberColumn JitterColumn;
        private XPTable.Models.NumberColumn LatencyColumn;
        /// <summary>
        /// Shown as the second column because of its place in AddRange, not the order of these
        /// fields.
        /// </summary>
        private XPTable.Models.ButtonColumn SettingsColumn;
    }
}
