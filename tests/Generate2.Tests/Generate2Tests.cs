/*
 * Runs the Generate2 program end to end by reaching into its private fields and methods through
 * reflection, and also checks network ports, telegram text and UTM conversion on their own. The
 * App wrapper opens Form1. Named controls are found and set, clicks on the outputs table are made
 * by working out pixel positions, and modal dialogs are answered by arming a WinForms timer before
 * the call that opens them. Tests share process-wide state: the static constructor points the hub
 * at loopback, and Save writes the settings that the next start reads. Serial cases need Socat to
 * have created both linked pty paths before the form opens one.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using GeodesyLib;
using Ixmebex.Communication;
using Ixmebex.Helpers;
using Ixmebex.Time;
using Ixmebex.UID;
using XPTable.Editors;
using XPTable.Events;
using XPTable.Models;
using Xunit;

namespace Generate2.Tests
{
    /// <summary>
    /// The program through Form1 and its own forms, under Xvfb. A WinForms timer
    /// answers each modal dialog inside its message loop; serial cases use socat pty pairs and
    /// the pty ioctl stand-in (LD_PRELOAD).
    /// </summary>
    public class Generate2Tests
    {
        /// <summary>
        /// Binding flags shared by F, Call and ClickCell so that reflection finds public and
        /// private instance members; static members are not found with them.
        /// </summary>
        const BindingFlags Any = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance;

        /// <summary>
        /// Runs once before the first test uses the class, so every App starts with the hub address
        /// on loopback. It writes the shared settings object, which every later reader of that
        /// setting also sees.
        /// </summary>
        static Generate2Tests()
        {
            // OutputControl.Initialize connects to the hub at this address.
            Properties.Settings.Default.NSHAddress = "127.0.0.1";
        }

        #region Helpers
        /// <summary>
        /// Reads a named field from the runtime type of o and casts it. GetField returns null for
        /// an unknown name, so a misspelt field ends in a NullReferenceException, and a wrong T
        /// ends in an InvalidCastException.
        /// </summary>
        static T F<T>(object o, string name) => (T)o.GetType().GetField(name, Any).GetValue(o);
        /// <summary>
        /// GetMethod throws an AmbiguousMatchException if overloads share the name. An exception
        /// thrown by the invoked method reaches the test wrapped in a TargetInvocationException.
        /// </summary>
        static object Call(object o, string name, params object[] args) => o.GetType().GetMethod(name, Any).Invoke(o, args);
        /// <summary>
        /// Searches the whole control tree for a button of that name and raises Click as a user
        /// would; First throws if there is none.
        /// </summary>
        static void Click(Control form, string button) => form.Controls.Find(button, true).OfType<Button>().First().PerformClick();

        /// <summary>
        /// Sets a control in the way its kind takes input: a CheckBox from a bool, a ComboBox by
        /// selecting an item equal to value, and anything else through Text. A value of the wrong
        /// type fails the cast.
        /// </summary>
        static void Set(Control form, string name, object value)
        {
            // Find searches nested containers, and only the first match is used, so a name must be
            // unique in the form it is looked up in.
            Control c = form.Controls.Find(name, true)[0];
            if (c is CheckBox) ((CheckBox)c).Checked = (bool)value;
            else if (c is ComboBox) ((ComboBox)c).SelectedItem = value;
            else c.Text = (string)value;
        }

        /// <summary>Runs act on the first visible form that matches, once a modal loop shows it.</summary>
        static void When(Func<Form, bool> match, Action<Form> act)
        {
            // A WinForms timer ticks on the UI thread. It keeps firing while ShowDialog runs its
            // own message loop, which lets the test act on a dialog while the call that opened it
            // is still blocked.
            var timer = new System.Windows.Forms.Timer { Interval = 50 };
            timer.Tick += (s, e) =>
            {
                // LastOrDefault takes the form opened most recently. A message box raised from
                // inside a dialog is therefore found before the dialog that owns it.
                Form f = Application.OpenForms.Cast<Form>().LastOrDefault(x => x.Visible && match(x));
                if (f != null)
                {
                    // The timer is disposed before act runs, so each When handles one form. An act
                    // that opens a further modal form must arm its own When, as Message does when
                    // it is called inside an act.
                    timer.Dispose();
                    // The program never disposes its dialogs; under Mono their finalizers would lay
                    // out owners that the test has disposed.
                    GC.SuppressFinalize(f);
                    act(f);
                }
            };
            // Must be started before the action that shows the dialog, because that action does
            // not return until the dialog closes.
            timer.Start();
        }

        /// <summary>The text of the message box that action shows; the box is closed.</summary>
        static string Message(Action action)
        {
            // Stays null if action returns without a message box having been shown.
            string text = null;
            // Reads the box's private msgbox_text and closes the box, which ends its modal loop
            // and lets action go on.
            When(f => f.GetType().Name == "MessageBoxForm", f => { text = F<string>(f, "msgbox_text"); f.Close(); });
            action();
            return text;
        }

        /// <summary>A left click on a cell of the outputs table; returns the edit it starts.</summary>
        static CellEditEventArgs ClickCell(Table t, int row, int column)
        {
            // Reads the table's non-public layout properties by name; both are taken to be ints.
            Func<string, int> p = name => (int)t.GetType().GetProperty(name, Any).GetValue(t);
            // Places x two pixels inside the left edge of the target column by adding up the
            // widths of the columns before it. For example, with widths 100 and 80, column 2 gives
            // x = 182.
            int x = t.ColumnModel.Columns.Take(column).Sum(c => c.Width) + 2;
            // y is the header height, plus one row height for each row above, plus 2. With a 20 px
            // header and 18 px rows, row 1 gives y = 40. This holds only while the table is
            // unscrolled and its rows are all the same height.
            MouseEventArgs e = new MouseEventArgs(MouseButtons.Left, 1, x, p("HeaderHeight") + row * p("RowHeight") + 2, 0);
            // Calls the protected handlers directly instead of posting input messages, so the edit
            // starts before this returns. Any dialog the click opens must already be armed with
            // When.
            Call(t, "OnMouseDown", e);
            Call(t, "OnMouseClick", e);
            // m_edit holds the edit that the click began; it is null if the click began none.
            return F<CellEditEventArgs>(t, "m_edit");
        }

        /// <summary>Chooses a port type in a row's Port cell; act answers the dialog it opens.</summary>
        static void PickPort(App app, string port, Action<Form> act, int row = 0)
        {
            // Armed first because committing the Port editor opens that port type's dialog modally
            // from inside EndEditing.
            When(f => f.Modal, act);
            ((ComboBoxCellEditor)ClickCell(app.Table, row, 2).Editor).SelectedItem = port;
            Call(app.Table, "EndEditing");
        }

        /// <summary>Removes a row by choosing "none" as its type.</summary>
        static void RemoveRow(App app, int row)
        {
            // Index 0 of the type list is the "none" entry, and choosing it with OK removes the
            // row. Column 0 is the telegram type cell.
            When(f => f is TelegramTypeSelection, f => { F<ListBox>(f, "lbTelegramTypes").SelectedIndex = 0; Click(f, "btnOK"); });
            ClickCell(app.Table, row, 0);
        }

        /// <summary>Pitch, roll, heading, depth (each with its offset scale), lat, long, east and north velocity, depth velocity, convergence, CMG, speed.</summary>
        static double[] Values(Simulation sim, DateTime t)
        {
            // Sixteen slots filled in the order of GetValues' out parameters: pitch 0 and 1, roll
            // 2 and 3, heading 4 and 5, depth 6 and 7, latitude 8, longitude 9, east 10, north 11,
            // depth velocity 12, convergence 13, CMG 14, speed 15.
            double[] v = new double[16];
            // The UTM zone that GetValues reports is not used by any test.
            string zone;
            sim.GetValues(t, out v[0], out v[1], out v[2], out v[3], out v[4], out v[5], out v[6], out v[7], out v[8], out v[9], out v[10], out v[11], out v[12], out v[13], out v[14], out v[15], out zone);
            return v;
        }

        /// <summary>Metres east and north of the first preset (50.78, -1.2).</summary>
        static double[] Offset(double[] v)
        {
            double n0, e0, n, e;
            // Both points are forced into zone 30U so the two grids match and a plain subtraction
            // gives metres. A point 100 m due east of the preset comes out as {100, 0}.
            GeodesyLib.GeodesyLib.ConvertLLtoUTM(Ellipsoids.WGS84, 50.78, -1.2, out n0, out e0, "30U");
            GeodesyLib.GeodesyLib.ConvertLLtoUTM(Ellipsoids.WGS84, v[8], v[9], out n, out e, "30U");
            // Rounded to centimetres so that floating-point noise from the projection does not
            // break exact equality.
            return new[] { Math.Round(e - e0, 2), Math.Round(n - n0, 2) };
        }

        static string Temp(string sections)
        {
            // GetTempFileName creates an empty file at its own name; ".gen" is appended so that
            // the path handed to the program ends in that extension.
            string path = Path.GetTempFileName() + ".gen";
            File.WriteAllText(path, "<GenerateConfig>" + sections + "</GenerateConfig>");
            return path;
        }

        /// <summary>
        /// NMEA checksum check: XORs every character between the leading '$' and the '*', formats
        /// the result as two uppercase hex digits and compares it with the two characters after
        /// '*'. For "$A*41", 'A' is 0x41, giving "41". The string is assumed to start with a single
        /// prefix character.
        /// </summary>
        static bool ChecksumOk(string s) => s.Substring(s.IndexOf('*') + 1, 2) == s.Substring(1, s.IndexOf('*') - 1).Aggregate(0, (a, c) => a ^ c).ToString("X2");

        static string ReadLine(StreamReader reader)
        {
            // Reads on a pool thread so that a pty that never delivers a line fails the test after
            // 5 s instead of hanging it; a read that never ends keeps its thread busy.
            Task<string> line = Task.Run(() => reader.ReadLine());
            Assert.True(line.Wait(5000));
            return line.Result;
        }

        /// <summary>Form1 shown with its start argument; Dispose closes it, which releases its ports.</summary>
        class App : IDisposable
        {
            public readonly Form1 Form;
            public App(string arg)
            {
                // The argument is passed to Form1 as it stands: null, a .gen path, or an ADD line,
                // as the tests use it.
                Form = new Form1(arg);
                Form.Show();
                // Lets Load and pending layout run, so that controls, the table and the simulation
                // exist before the test reads them.
                Application.DoEvents();
            }
            public Simulation Sim => F<Simulation>(Form, "m_sim");
            public Table Table => F<Table>(F<OutputControl>(Form, "outputControl1"), "table1");
            public RowCollection Rows => F<TableModel>(F<OutputControl>(Form, "outputControl1"), "tableModel1").Rows;
            /// <summary>
            /// Each table row's Tag holds the TelegramConfig behind it, so row indices and config
            /// indices stay aligned.
            /// </summary>
            public TelegramConfig Config(int row) => (TelegramConfig)Rows[row].Tag;
            /// <summary>
            /// PerformClick runs the menu handler before returning; a modal dialog opened by the
            /// item must be armed with When first.
            /// </summary>
            public void Menu(string item) => F<ToolStripMenuItem>(Form, item).PerformClick();
            public void Dispose()
            {
                // The replay and CASIUS windows, which are never disposed either.
                Array.ForEach(Form.OwnedForms, f => f.Dispose());
                // Close runs Form1's closing handlers, which release the ports its rows hold;
                // Dispose then frees the window handles.
                Form.Close();
                Form.Dispose();
                // Form1's close leaves the hub client that OutputControl.Initialize started polling:
                // it is stopped once a poll already under way has ended, so it cannot reconnect.
                OutputControl output = F<OutputControl>(Form, "outputControl1");
                // Read from the disposed form; the field references are still there after Dispose.
                Ixmebex.NSH.NavigationSensorHub hub = F<Ixmebex.NSH.NavigationSensorHub>(output, "m_nsh");
                hub.UnInitialise();
                object poll = F<object>(hub, "m_TimeDateUpdateTimer");
                // Waits until the poll timer's busy counter falls to zero, that is, until no poll
                // callback is still running.
                NSHTests.Until(() => F<int>(poll, "m_nBusy") == 0);
                // Removes the hub's controller from the factory by its UID, so the stopped hub is
                // not left registered.
                F<CommunicationFactory>(output, "m_communication").RemoveController(hub.UID);
            }
        }

        /// <summary>A socat pty pair /dev/ttyS{a} - /dev/ttyS{b}.</summary>
        class Socat : IDisposable
        {
            readonly Process m_socat;
            readonly string[] m_links;
            public Socat(int a, int b)
            {
                // Both link paths are fixed by the two numbers, so each test picks its own pair to
                // keep pty paths apart.
                m_links = new[] { "/dev/ttyS" + a, "/dev/ttyS" + b };
                // Deletes links left from an earlier run so that the wait below sees only the new
                // ones; File.Delete does not throw for a missing file.
                Array.ForEach(m_links, File.Delete);
                // One socat process joins two raw, echo-off ptys and links each to its ttyS path;
                // socat must be on PATH.
                m_socat = Process.Start(new ProcessStartInfo("socat", string.Join(" ", m_links.Select(l => "pty,raw,echo=0,link=" + l))) { UseShellExecute = false });
                // Waits up to 50 × 100 ms = 5 s for both links to appear and does not throw if
                // they never do; opening the path then fails in the test.
                for (int i = 0; i < 50 && !m_links.All(File.Exists); i++) Thread.Sleep(100);
            }
            public void Dispose()
            {
                // Waits for exit after Kill so that the ptys are gone before their links are
                // deleted.
                m_socat.Kill();
                m_socat.WaitForExit();
                Array.ForEach(m_links, File.Delete);
            }
        }
        #endregion

        #region Start, files, command line
        [Fact]
        public void StartShowsTheTabsAndReopensTheLastFile()
        {
            string gen = Temp("<Outputs />");
            // Clears the stored last file, so this first start opens nothing and shows the bare
            // title.
            Properties.Settings.Default.LastConfigFile = "";
            using (App app = new App(null))
            {
                Assert.Equal(new[] { "Outputs", "Position", "Attitude" }, F<TabControl>(app.Form, "TabControl").TabPages.Cast<TabPage>().Select(p => p.Text));
                Assert.Equal("Generate2", app.Form.Text);
                // Save records the path as the last file in the settings as well as writing it.
                Call(app.Form, "Save", gen);
            }
            // The next start reads what Save stored.
            Properties.Settings.Default.Reload();
            // A start with no argument reopens the last file, which shows up as its file name in
            // the title.
            using (App app = new App(null))
            {
                Assert.Equal("Generate2 - " + Path.GetFileName(gen), app.Form.Text);
            }
        }

        [Fact]
        public void FilesOpenSaveAsNewSaveAndABadFile()
        {
            // One HEHDT row at rate 2 with no port, and a water depth of 55, both to be checked
            // after a reload.
            string gen = Temp("<Outputs><TelegramConfig Type=\"HEHDT\" PortType=\"None\" TelegramRate=\"2\" /></Outputs><SimulationSettings WaterDepth=\"55\" />");
            string saved = Path.GetTempFileName() + ".gen";
            using (App app = new App(gen))
            {
                Assert.Equal(2.0, app.Config(0).TelegramRate);
                // What Save as does with the chosen name.
                Call(app.Form, "Save", saved);
                Assert.Equal("Generate2 - " + Path.GetFileName(saved), app.Form.Text);
                // New leaves a single row, the blank "none" row the table keeps at its end, and
                // disables Save because no file is current.
                app.Menu("newToolStripMenuItem");
                Assert.Single(app.Rows);
                Assert.False(F<ToolStripMenuItem>(app.Form, "saveToolStripMenuItem").Enabled);
                // Reloading the saved file brings back the row type and the simulation's water
                // depth.
                Call(app.Form, "LoadFromFile", saved);
                Assert.Equal(TelegramTypes.HEHDT, app.Config(0).Id);
                Assert.Equal(55, app.Sim.WaterDepth);
                // Deleting the file first shows that the Save menu item writes to the current
                // path, not just that a file already exists.
                File.Delete(saved);
                app.Menu("saveToolStripMenuItem");
                Assert.True(File.Exists(saved));
                // A missing path gives a message naming that path.
                Assert.Equal("Failed to open file " + gen + "x", Message(() => Call(app.Form, "LoadFromFile", gen + "x")));
            }
        }

        [Fact]
        public void AnAddLineSendsGGAOnASerialPort()
        {
            using (new Socat(30, 31))
            using (StreamReader reader = new StreamReader(new FileStream("/dev/ttyS31", FileMode.Open, FileAccess.Read)))
            using (App app = new App("ADD,GGA,/dev/ttyS30,9600,N-8-1,5"))
            {
                // The Port cell lists port, baud, data bits, parity and stop bits, so N-8-1 reads
                // back as 8,None,1.
                Assert.Equal("/dev/ttyS30,9600,8,None,1", app.Rows[0].Cells[3].Text);
                // The first line may start in mid-sentence.
                ReadLine(reader);
                // The position is the first preset written as degrees and decimal minutes: 50.78
                // becomes 50°46.8' N, and -1.2 becomes 001°12.0' W.
                string line = ReadLine(reader);
                Assert.StartsWith("$GPGGA,", line);
                Assert.Contains(",5046.80000,N,00112.00000,W,5,", line);
                Assert.True(ChecksumOk(line));
            }
        }

        /// <summary>A serial port (and its controller) that records its settings; a pty here refuses parity.</summary>
        class Port : CommunicationDevice, ICommunicationsController
        {
            /// <summary>
            /// Each framing setter just stores its value, so after loading a row the test can read
            /// back exactly what reached the device.
            /// </summary>
            public override Parity Parity { get; set; }
            public override StopBits Stopbits { get; set; }
            public override int BaudRate { get; set; }
            public override int Databits { get; set; }
            /// <summary>
            /// Every send succeeds and nothing is written anywhere.
            /// </summary>
            public override bool Transmit(byte[] bytes) => true;
            public override string GetName() => "PORT";
            public override string GetPortType() => "Serial";
            public override bool Close() => true;
            public List<string> GetAvailablePorts() => new List<string> { "PORT" };
            public List<string> GetAvailablePorts(string type) => GetAvailablePorts();
            /// <summary>
            /// Returns this same object for any name, so every port that the factory asks this
            /// controller for is this recorder.
            /// </summary>
            public ICommunicationDevice GetPort(string port, ITimeProvider itp, bool highPriority = false) => this;
        }

        [Theory]
        [InlineData("ADD,GGA,PORT,4800,O-7-2,5")]
        [InlineData("<Outputs><TelegramConfig Type=\"GGA\" SerialName=\"PORT\" SerialBaud=\"BAUD4800\" SerialSettings=\"O_7_2\" /></Outputs>")]
        public void FramingFromAnAddLineOrAFileReachesTheDevice(string start)
        {
            Port port = new Port();
            using (App app = new App(Temp("<Outputs />")))
            {
                // Registering the controller with the form's factory makes the name PORT resolve
                // to the recorder.
                F<CommunicationFactory>(F<OutputControl>(app.Form, "outputControl1"), "m_communication").AddController(port, new DeviceUID());
                // ADD lines go straight to LoadFromFile, while XML is written to a temporary .gen
                // file first.
                Call(app.Form, "LoadFromFile", start.StartsWith("ADD") ? start : Temp(start));
                Assert.Equal(new object[] { 4800, Parity.Odd, 7, StopBits.Two }, new object[] { port.BaudRate, port.Parity, port.Databits, port.Stopbits });
            }
        }

        [Fact]
        public void ARowSavedWithNoPortSendsAtItsRateOnceGivenOne()
        {
            using (UdpClient receiver = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0)))
            using (App app = new App(Temp("<Outputs><TelegramConfig Type=\"HEHDT\" PortType=\"None\" TelegramRate=\"2\" /></Outputs>")))
            {
                // The 3 s timeout turns a telegram that never comes into a SocketException instead
                // of a hang.
                receiver.Client.ReceiveTimeout = 3000;
                // Gives the row a unicast UDP port aimed at the receiver's ephemeral port on
                // loopback.
                Assert.True(app.Config(0).CreatePort(new NetworkSettings(IPAddress.Loopback, IPAddress.Loopback, ((IPEndPoint)receiver.Client.LocalEndPoint).Port, eNetworkType.Unicast)));
                IPEndPoint from = null;
                // The first datagram is dropped because its timing after port creation varies; the
                // timing is measured between later ones.
                receiver.Receive(ref from);
                // At rate 2 the telegrams are 0.5 s apart, so two more take about 1 s; the range
                // allows 0.2 s of scheduling slack either way.
                Stopwatch watch = Stopwatch.StartNew();
                receiver.Receive(ref from);
                receiver.Receive(ref from);
                Assert.InRange(watch.Elapsed.TotalSeconds, 0.8, 1.2);
            }
        }
        #endregion

        #region Outputs table and port dialogs
        [Fact]
        public void TheOutputsTableAddsEditsAndRemovesARow()
        {
            using (App app = new App(Temp("<Outputs />")))
            {
                // Typed in lower case; the selection dialog accepts it and the row shows $HEHDT.
                When(f => f is TelegramTypeSelection, f => { Set(f, "txtbxUserEntry", "hehdt"); Click(f, "btnOK"); });
                // Clicking the type cell of the table's blank last row opens the type selection.
                ClickCell(app.Table, 0, 0);
                // Filling the blank row adds a new blank "none" row after it.
                Assert.Equal(new[] { "$HEHDT", "none" }, app.Rows.Select(r => r.Cells[0].Text));
                // Columns 4 to 7 take rate, amplitude offset, amplitude jitter and latency, in the
                // order the assertion reads them back.
                decimal[] values = { 2, 3, 0.5m, 40 };
                for (int i = 0; i < values.Length; i++)
                {
                    ((NumberCellEditor)ClickCell(app.Table, 0, 4 + i).Editor).Value = values[i];
                    // Ending the edit commits the editor's value into the row's TelegramConfig.
                    Call(app.Table, "EndEditing");
                }
                TelegramConfig config = app.Config(0);
                Assert.Equal(new[] { 2, 3, 0.5, 40 }, new[] { config.TelegramRate, config.AmplitudeOffset, config.AmplitudeJitter, config.Latency });
                When(f => f is TelegramTypeSelection, f => { F<ListBox>(f, "lbTelegramTypes").SelectedIndex = 0; Click(f, "btnOK"); });
                ClickCell(app.Table, 0, 0);
                Assert.Single(app.Rows);
            }
        }

        [Fact]
        public void AnOffsetTypedAtTheFirstEditIsKept()
        {
            using (App app = new App(Temp("<Outputs><TelegramConfig Type=\"HEHDT\" PortType=\"None\" /></Outputs>")))
            {
                // The keys 3 and Enter into the editor's text box: key down, character, key up.
                Control box = ClickCell(app.Table, 0, 5).Editor.Control.Controls[1];
                foreach (var key in new[] { (Keys.D3, '3'), (Keys.Enter, '\r') })
                {
                    foreach (int msg in new[] { 0x100, 0x102, 0x101 })
                    {
                        // The character message carries the character itself, while the key down
                        // and key up messages carry the virtual key code; WndProc is called
                        // directly so the keys are handled before the next line.
                        Call(box, "WndProc", System.Windows.Forms.Message.Create(box.Handle, msg, (IntPtr)(msg == 0x102 ? key.Item2 : (int)key.Item1), IntPtr.Zero));
                    }
                }
                // Enter ends the first edit, and the typed 3 must survive it instead of being
                // replaced by the value the editor opened with.
                Assert.Equal(3, app.Config(0).AmplitudeOffset);
            }
        }

        [Fact]
        public void EachSettingsDialogsValueIsSavedAndReloaded()
        {
            // Each case names a row type, the control in that type's settings dialog, the value to
            // enter, how to read the setting back, and what to expect. Text entries are converted:
            // "0.25" becomes 0.25, "F" becomes the char 'F', the GGA combo's display text becomes
            // RTKInteger, and the typed escapes \x01\r\n become the bytes 0x01, CR and LF.
            var cases = new (TelegramTypes type, string control, object value, Func<TelegramSettings, object> read, object expected)[]
            {
                (TelegramTypes.PHOCT, "chkValidUTC", false, s => s.PHOCTValidUTC, false),
                (TelegramTypes.PRDID, "chkAHRSSettled", true, s => s.AHRSSettled, true),
                (TelegramTypes.DVLPD4, "cbValue", DVLTelegramMode.ASCII, s => s.DVLTelegramFormat, DVLTelegramMode.ASCII),
                (TelegramTypes.DVLSONDV, "cbValue", DVLMode.WaterTrack, s => s.DVLDataMode, DVLMode.WaterTrack),
                (TelegramTypes.PSON1, "cbValue", GPSFlags.GGA, s => s.GPSSettings, GPSFlags.GGA),
                (TelegramTypes.XDEPTH, "txtbxDepthSD", "0.25", s => s.XDEPTHSD, 0.25),
                (TelegramTypes.TSS1, "cbFlags", TSSFlags.Custom, s => s.TSSSettings, TSSFlags.Custom),
                (TelegramTypes.TSS2, "txtbxStatusChar", "F", s => s.TSSStatusChar, 'F'),
                (TelegramTypes.GGA, "cbValue", "4 = Real Time Kinematic, Integer", s => s.GPSFixSettings, GPSFixQuality.RTKInteger),
                (TelegramTypes.CUSTOM, "txtbxString", "$AB\\x01\\r\\n", s => Encoding.ASCII.GetString(s.CustomString), "$AB\x01\r\n"),
                (TelegramTypes.JAVAD_ATT, "Pitch RMS", "0.5", s => s.JAVADParameters.PitchRMS, 0.5),
            };
            // One row per case in the same order, so row i belongs to case i.
            string gen = Temp("<Outputs>" + string.Concat(cases.Select(c => "<TelegramConfig Type=\"" + c.type + "\" PortType=\"None\" />")) + "</Outputs>");
            using (App app = new App(gen))
            {
                for (int i = 0; i < cases.Length; i++)
                {
                    var c = cases[i];
                    // c is a new variable in each pass, so each armed When closes over its own
                    // case.
                    When(f => f.Modal, f => { Set(f, c.control, c.value); Click(f, "btnOK"); });
                    // The Edit button of the row's Settings cell.
                    ClickCell(app.Table, i, 1);
                }
                // Saving and then reloading makes the values travel through the file, not just
                // stay in memory.
                Call(app.Form, "Save", gen);
                Call(app.Form, "LoadFromFile", gen);
                // Reads each reloaded row's settings and compares all cases at once, in case
                // order.
                Assert.Equal(cases.Select(c => c.expected), cases.Select((c, i) => c.read(app.Config(i).telegramSettings)));
            }
        }

        [Fact]
        public void PortDialogsOpenSerialTCPAndUDPAndRefuseBadEntries()
        {
            // Port 0 asks the system for a free port, which is read back on the next lines.
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            string[] messages = new string[2];
            object[] triggers = null;
            using (new Socat(32, 33))
            using (App app = new App(Temp("<Outputs><TelegramConfig Type=\"HEHDT\" PortType=\"None\" /></Outputs>")))
            {
                PickPort(app, "Serial", f => { Set(f, "m_PortCombo", "/dev/ttyS32"); Set(f, "m_BaudCombo", "19200"); Click(f, "OKButton"); });
                Assert.Equal("/dev/ttyS32,19200,8,None,1", app.Rows[0].Cells[3].Text);
                // The baud chosen in the dialog reaches the open device, not only the text of the
                // cell.
                Assert.Equal(19200, F<ICommunicationDevice>(app.Config(0), "m_commDevice").BaudRate);

                PickPort(app, "TCP", f =>
                {
                    // 70000 is above the 65535 limit of a TCP port, so OK is refused and the
                    // dialog stays open.
                    Set(f, "m_PortNumber", "70000");
                    messages[0] = Message(() => Click(f, "OKButton"));
                    Set(f, "m_PortNumber", port.ToString());
                    // An octet of 256 is not a valid IPv4 address, so this entry is refused too.
                    Set(f, "m_RemoteIP", "127.0.0.256");
                    messages[1] = Message(() => Click(f, "OKButton"));
                    Set(f, "m_RemoteIP", "127.0.0.1");
                    Click(f, "OKButton");
                });
                // Both messages were captured by nested Message calls while the TCP dialog's own
                // loop was running.
                Assert.Equal(new[] { "Port number not in valid range", "Invalid Destination IP Address" }, messages);
                Assert.Equal(new object[] { "TCP", port }, new object[] { app.Config(0).GetPort(), app.Config(0).Port });
                // A pending connection on the listener shows that the TCP client port actually
                // connected.
                Assert.True(listener.Pending());

                PickPort(app, "UDP", f => { Set(f, "m_PortNumber", port.ToString()); Click(f, "OKButton"); });
                Assert.Equal(eNetworkType.Unicast, app.Config(0).networkSettings.NetworkType);

                // The hub's trigger ports; closing without OK sets nothing up.
                PickPort(app, "Trigger", f => { triggers = ((ComboBox)f.Controls.Find("m_TriggerCombo", true)[0]).Items.Cast<object>().ToArray(); f.Close(); });
                Assert.Equal(F<CommunicationFactory>(F<OutputControl>(app.Form, "outputControl1"), "m_communication").GetAvailablePorts("Trigger", false), triggers);
                // Closing without OK leaves the row on its earlier UDP port.
                Assert.Equal("UDP", app.Rows[0].Cells[2].Text);
            }
            listener.Stop();
        }

        [Fact]
        public void AReopenedTCPServerDialogSelectsItsSavedAdapter()
        {
            int port = Ixmebex.IPHelpers.GetFreePort(IPAddress.Loopback);
            object selected = null;
            using (App app = new App(Temp("<Outputs><TelegramConfig Type=\"HEHDT\" PortType=\"TCP\" AdaptorIPAddress=\"127.0.0.1\" NetworkPort=\"" + port + "\" NetworkType=\"Server\" /></Outputs>")))
            {
                When(f => f.Modal, f => { selected = F<ComboBox>(f, "m_AdaptorIP").SelectedItem; f.Close(); });
                // Column 3 of the row opens the dialog for its current port.
                ClickCell(app.Table, 0, 3);
            }
            // The "Listen on all" item comes first, so it is chosen when the saved adapter is not found.
            Assert.Equal("127.0.0.1", ((string)selected).Split(' ')[0]);
        }

        [Fact]
        public void RemovingASerialRowReleasesItsPort()
        {
            using (new Socat(60, 61))
            using (App app = new App(Temp("<Outputs><TelegramConfig Type=\"HEHDT\" SerialName=\"/dev/ttyS60\" /></Outputs>")))
            {
                CommunicationFactory factory = F<CommunicationFactory>(F<OutputControl>(app.Form, "outputControl1"), "m_communication");
                // The row's serial port is the factory's one device, and removing the row must
                // remove it.
                Assert.Single(factory.GetCommunicationDevices());
                RemoveRow(app, 0);
                Assert.Empty(factory.GetCommunicationDevices());
            }
        }

        [Fact]
        public void ARowMovedUpByARemovalStillOpensItsPortDialog()
        {
            string row = "<TelegramConfig Type=\"HEHDT\" PortType=\"None\" />";
            using (App app = new App(Temp("<Outputs>" + row + row + row + "</Outputs>")))
            {
                // Row 1 gets a UDP port before row 0 is removed.
                PickPort(app, "UDP", f => Click(f, "OKButton"), 1);
                RemoveRow(app, 0);
                // The third row is now where the second was.
                PickPort(app, "UDP", f => Click(f, "OKButton"), 1);
                // The dialog acts on the row that is now at index 1, which was third in the file.
                Assert.Equal("UDP", app.Config(1).GetPort());
            }
        }

        [Fact]
        public void ATriggerPortIsStillATriggerOnceSavedAndReloaded()
        {
            string gen = Temp("<Outputs><TelegramConfig Type=\"PPS\" PortType=\"None\" /></Outputs>");
            using (App app = new App(gen))
            {
                // The recording controller lets the name PORT resolve without a real serial
                // device.
                F<CommunicationFactory>(F<OutputControl>(app.Form, "outputControl1"), "m_communication").AddController(new Port(), new DeviceUID());
                // The second SerialSettings argument is true, and after a save and reload the Port
                // cell must still show PORT Trigger.
                Assert.True(app.Config(0).CreatePort(new SerialSettings("PORT", true, eBaudRates.BAUD9600, ePortSettings.N_8_1)));
                Call(app.Form, "Save", gen);
                Call(app.Form, "LoadFromFile", gen);
                Assert.Equal("PORT Trigger", app.Rows[0].Cells[3].Text);
            }
        }

        [Fact]
        public void ARowLoadedWithRateZeroSendsNothingUntilGivenARate()
        {
            using (UdpClient receiver = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0)))
            using (App app = new App(Temp("<Outputs><TelegramConfig Type=\"HEHDT\" PortType=\"None\" TelegramRate=\"0\" /></Outputs>")))
            {
                // 1.5 s is long enough that a row sending at any real rate would deliver
                // something.
                receiver.Client.ReceiveTimeout = 1500;
                Assert.True(app.Config(0).CreatePort(new NetworkSettings(IPAddress.Loopback, IPAddress.Loopback, ((IPEndPoint)receiver.Client.LocalEndPoint).Port, eNetworkType.Unicast)));
                IPEndPoint from = null;
                // The timeout ends the receive with a SocketException, which shows nothing was
                // sent.
                Assert.Throws<SocketException>(() => receiver.Receive(ref from));
                // Setting a rate on the running row starts sends without recreating its port.
                app.Config(0).TelegramRate = 2;
                receiver.Receive(ref from);
            }
        }
        #endregion

        #region Network ports
        /// <summary>A PC time ms from now, at which the network ports' 1 ms scheduler sends.</summary>
        static InstrumentTime In(int ms) => PCInstrumentTime.Now + TimeSpan.FromMilliseconds(ms);

        /// <summary>Each network port type, sending to or listening on 127.0.0.1:port.</summary>
        static ICommunicationDevice[] NetworkPorts(int port) => new ICommunicationDevice[]
        {
            new NetworkTCPClient(IPAddress.Loopback, port), new NetworkTCPServer(IPAddress.Loopback, Ixmebex.IPHelpers.GetFreePort(IPAddress.Loopback)),
            new NetworkUDPUnicast(IPAddress.Loopback, port), new NetworkUDPMulticast(IPAddress.Loopback, IPAddress.Parse("239.255.42.42"), port),
            new NetworkUDPBroadcast(IPAddress.Loopback, Ixmebex.IPHelpers.GetFreePort(IPAddress.Loopback)),
        };

        [Fact]
        public void ClosedNetworkPortsStopTheirSchedulerAndSendNothing()
        {
            // The listener gives the TCP client something to connect to when it is created.
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            foreach (ICommunicationDevice port in NetworkPorts(((IPEndPoint)listener.LocalEndpoint).Port))
            {
                // Still queued at Close.
                Assert.True(port.Transmit(new byte[] { 1 }, In(1000)));
                port.Close();
                // The scheduler's timer must be stopped by Close even while a send is still
                // queued.
                Assert.False(F<Multimedia.Timer>(port, "m_TXScheduler").IsRunning, port.GetType().Name);
                // After Close a direct send returns false; the type name tells which port failed.
                Assert.False(port.Transmit(new byte[] { 2 }), port.GetType().Name);
            }
            listener.Stop();
        }

        [Fact]
        public void ScheduledSendsDueInOneTickGoOutTogetherAndOneThatThrowsIsDropped()
        {
            using (UdpClient receiver = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0)))
            {
                receiver.Client.ReceiveTimeout = 2000;
                NetworkUDPUnicast port = new NetworkUDPUnicast(IPAddress.Loopback, ((IPEndPoint)receiver.Client.LocalEndPoint).Port);
                // Two sends share one due time, so the scheduler sends them on the same tick.
                InstrumentTime due = In(200);
                port.Transmit(new byte[] { 1 }, due);
                port.Transmit(new byte[] { 2 }, due);
                // No data: its send throws.
                port.Transmit(null, due);
                // Due later than the null send, so it arrives only if the scheduler keeps running
                // after that send throws.
                port.Transmit(new byte[] { 3 }, In(400));
                IPEndPoint from = null;
                Assert.Equal(new byte[] { 1 }, receiver.Receive(ref from));
                Assert.Equal(new byte[] { 2 }, receiver.Receive(ref from));
                // The null send throws and is dropped, and 1, 2 and 3 still arrive in order.
                Assert.Equal(new byte[] { 3 }, receiver.Receive(ref from));
                port.Close();
            }
        }

        [Fact]
        public void AnINSPortRemovesTheClientAtTheGivenAddressAndPort()
        {
            int p = Ixmebex.IPHelpers.GetFreePort(IPAddress.Loopback);
            // The INS port listens on loopback at the free port p and accepts clients on its own.
            INSPort ins = new INSPort(IPAddress.Loopback, (ushort)p);
            using (TcpClient kept = new TcpClient("127.0.0.1", p))
            using (TcpClient removed = new TcpClient("127.0.0.1", p))
            {
                // Waits until both clients have been accepted before one is removed.
                NSHTests.Until(() => F<List<TcpClient>>(ins, "m_ClientConnections").Count == 2);
                removed.Client.ReceiveTimeout = kept.Client.ReceiveTimeout = 2000;
                // The removed client's local endpoint is the address and port that the server sees
                // for it.
                IPEndPoint end = (IPEndPoint)removed.Client.LocalEndPoint;
                ins.RemoveClientConnection(end.Address, (ushort)end.Port);
                ins.WriteToAllClientConnections(new byte[] { 7 });
                // The kept client still gets the byte written to all clients.
                Assert.Equal(7, kept.GetStream().ReadByte());
                // -1 is end of stream: the server closed the removed client's connection.
                Assert.Equal(-1, removed.GetStream().ReadByte());
            }
        }

        [Fact]
        public void AnINSPortKeepsWritingToTheOtherClientsWhenOneDrops()
        {
            int p = Ixmebex.IPHelpers.GetFreePort(IPAddress.Loopback);
            INSPort ins = new INSPort(IPAddress.Loopback, (ushort)p);
            List<TcpClient> clients = F<List<TcpClient>>(ins, "m_ClientConnections");
            TcpClient dropped = new TcpClient("127.0.0.1", p);
            // Waits for the first accept before the second client connects.
            NSHTests.Until(() => clients.Count == 1);
            using (TcpClient kept = new TcpClient("127.0.0.1", p))
            {
                NSHTests.Until(() => clients.Count == 2);
                kept.Client.ReceiveTimeout = 2000;
                // Reset rather than closed in turn, so the next write to it fails.
                dropped.Client.LingerState = new LingerOption(true, 0);
                dropped.Close();
                // Gives the reset time to reach the server before the write.
                Thread.Sleep(100);
                ins.WriteToAllClientConnections(new byte[] { 7 });
                Assert.Equal(7, kept.GetStream().ReadByte());
                // The failed client is removed from the list, and the write still reaches the kept
                // client.
                Assert.Single(clients);
            }
        }

        [Fact]
        public void AnINSPortStopsReadingFromAClientThatClosed()
        {
            int p = Ixmebex.IPHelpers.GetFreePort(IPAddress.Loopback);
            INSPort ins = new INSPort(IPAddress.Loopback, (ushort)p);
            TcpClient client = new TcpClient("127.0.0.1", p);
            NSHTests.Until(() => F<List<TcpClient>>(ins, "m_ClientConnections").Count == 1);
            // Counts the reads issued after the first one.
            int reads = 0;
            // Keeps the original callback so the wrapper can pass each completion on to it.
            AsyncCallback read = F<AsyncCallback>(ins, "m_AsyncReadCallback");
            // A read that was already issued completes through the delegate it was started with,
            // so only reads issued after this swap are counted.
            ins.GetType().GetField("m_AsyncReadCallback", Any).SetValue(ins, new AsyncCallback(r => { Interlocked.Increment(ref reads); read(r); }));
            client.Close();
            Thread.Sleep(500);
            // Closing the client ends the pending read, and no further read is issued for it.
            Assert.Equal(0, reads);
        }
        #endregion

        #region Simulation
        [Fact]
        public void PatternsGivePositionDepthAttitudeAndCourseMadeGood()
        {
            using (App app = new App(Temp("<Outputs />")))
            {
                // The circle pattern's values are radius 100 m and period 600 s.
                LatLong position = F<LatLong>(app.Form, "LatLongSettings");
                // Radius 100 m, period 600 s.
                F<RadioButton>(position, "CircleRadio").Checked = true;
                // The fixed depth centre is 12 m, read back as the depth value.
                F<NullFX.Controls.NumericTextBox>(F<FixedSine>(app.Form, "DepthSettings"), "m_sCentre").NumericValue = 12;
                // Heading follows the course made good instead of its own pattern.
                F<RadioButton>(F<FixedSine>(app.Form, "HeadingSettings"), "CMGradio").Checked = true;
                F<RadioButton>(F<FixedSine>(app.Form, "PitchSettings"), "SineRadio").Checked = true;
                // A quarter period on: due east of the centre, heading south.
                DateTime t = F<DateTime>(position, "m_t0").AddSeconds(150);
                double[] v = Values(app.Sim, t);
                // Speed round the circle is 2π × 100 / 600 ≈ 1.047 m/s.
                double speed = Math.Round(2 * Math.PI * 100 / 600, 9);
                // Heading south means heading and CMG are 180, east velocity is 0 and north
                // velocity is minus the speed, all rounded to 9 places.
                Assert.Equal(new[] { 180, 12, 0, -speed, 180, speed }, new[] { v[4], v[6], v[10], v[11], v[14], v[15] }.Select(x => Math.Round(x, 9)));
                // The circle is centred on the first preset, so a quarter period on puts the point
                // 100 m east of it.
                Assert.Equal(new[] { 100.0, 0 }, Offset(v));
                Assert.InRange(v[0], -1, 1);
                // With a sine pitch the value changes from one second to the next.
                Assert.NotEqual(v[0], Values(app.Sim, t.AddSeconds(1))[0]);
            }
        }

        [Fact]
        public void ASineDepthsVelocityIsItsRateOfChangePerSecond()
        {
            // Peak 10 m, cycle 10 s.
            using (App app = new App(Temp("<DepthSettings Mode=\"Sine\" Peak=\"10\" CycleTime=\"10000\" />")))
            {
                DateTime t = DateTime.UtcNow;
                // Takes depth 5000 ticks, that is 0.5 ms, either side of t; the span is 0.001 s,
                // so the difference over it is the change per second.
                double change = (Values(app.Sim, t.AddTicks(5000))[6] - Values(app.Sim, t.AddTicks(-5000))[6]) / 0.001;
                // The reported depth velocity must match the numerical rate of change to 3 decimal
                // places.
                Assert.Equal(change, Values(app.Sim, t)[12], 3);
            }
        }

        [Fact]
        public void LodestarInTheLoopReplacesAttitudeWithSON2()
        {
            using (new Socat(34, 35))
            using (App app = new App(Temp("<Outputs />")))
            {
                // Enables the feature on the first pty of the pair, which the program then reads.
                When(f => f is LodestarInTheLoop, f => { Set(f, "chkEnable", true); Set(f, "cbPort", "/dev/ttyS34"); Click(f, "btnOK"); });
                app.Menu("lodestarInTheLoopToolStripMenuItem");
                // With the feature on, only two tabs remain, so the Attitude tab is gone.
                Assert.Equal(2, F<TabControl>(app.Form, "TabControl").TabPages.Count);
                using (FileStream far = new FileStream("/dev/ttyS35", FileMode.Open, FileAccess.Write))
                {
                    // Written into the far end of the pair; the test expects pitch 2.5, roll -1.5
                    // and heading 45 from this line.
                    byte[] son2 = Encoding.ASCII.GetBytes(":120000000-001500 002500 045000 1\r\n");
                    far.Write(son2, 0, son2.Length);
                }
                double[] v = null;
                // Polls every 100 ms for up to 5 s until pitch reads 2.5.
                for (int i = 0; i < 50 && (v = Values(app.Sim, DateTime.UtcNow))[0] != 2.5; i++) Thread.Sleep(100);
                Assert.Equal(new[] { 2.5, -1.5, 45 }, new[] { v[0], v[2], v[4] });
            }
        }

        [Fact]
        public void LodestarInTheLoopFromAFileReadsItsPort()
        {
            // The feature, its port and its baud are all set from the file, with no dialog.
            using (new Socat(36, 37))
            using (App app = new App(Temp("<SimulationSettings EnableLSITL=\"true\" LSITLPort=\"/dev/ttyS36\" LSITLBaud=\"115200\" />")))
            using (FileStream far = new FileStream("/dev/ttyS37", FileMode.Open, FileAccess.Write))
            {
                byte[] son2 = Encoding.ASCII.GetBytes(":120003000 002000 001000 045000 1A\r\n");
                far.Write(son2, 0, son2.Length);
                far.Flush();
                double[] v = null;
                // Polls for up to 5 s until the heading reads 45.
                for (int i = 0; i < 50 && (v = Values(app.Sim, DateTime.UtcNow))[4] != 45; i++) Thread.Sleep(100);
                Assert.Equal(new[] { 1.0, 2, 45 }, new[] { v[0], v[2], v[4] });
            }
        }

        [Fact]
        public void CASIUSOffsetsMoveThePositionAndTurnTheHeading()
        {
            using (App app = new App(Temp("<Outputs />")))
            {
                // Opens the CASIUS window, which Form1 owns and App disposes at the end.
                app.Menu("cASIUSAssistantToolStripMenuItem");
                CASIUSAssistant casius = F<CASIUSAssistant>(app.Form, "m_CASIUS");
                Set(casius, "RadiusTextBox", "50");
                // Apply takes the 50 m radius.
                Click(casius, "ApplyButton");
                // The E180 point puts the position due east of the preset and turns the heading to
                // 180.
                F<RadioButton>(casius, "CardinalE180").Checked = true;
                double[] v = Values(app.Sim, DateTime.UtcNow);
                Assert.Equal(180, v[4]);
                Assert.Equal(new[] { 50.0, 0 }, Offset(v));
            }
        }

        [Fact]
        public void CASIUSApplyWithABadAngleLeavesTheAppliedRadius()
        {
            using (App app = new App(Temp("<Outputs />")))
            {
                app.Menu("cASIUSAssistantToolStripMenuItem");
                CASIUSAssistant casius = F<CASIUSAssistant>(app.Form, "m_CASIUS");
                Set(casius, "RadiusTextBox", "50");
                Set(casius, "AngularOffsetTextBox", "x");
                // The bad angle is refused with a message, and the radius entered with it is not
                // applied.
                Assert.Equal("Invalid value for Angular Offset", Message(() => Click(casius, "ApplyButton")));
                // The default radius of 100 m still applies.
                F<RadioButton>(casius, "CardinalE0").Checked = true;
                Assert.Equal(new[] { 100.0, 0 }, Offset(Values(app.Sim, DateTime.UtcNow)));
            }
        }

        [Fact]
        public void CASIUSApplyAfterReopeningKeepsTheChosenPoint()
        {
            using (App app = new App(Temp("<Outputs />")))
            {
                app.Menu("cASIUSAssistantToolStripMenuItem");
                CASIUSAssistant casius = F<CASIUSAssistant>(app.Form, "m_CASIUS");
                // The chosen point must survive closing and reopening the window.
                F<RadioButton>(casius, "CardinalE180").Checked = true;
                casius.Close();
                app.Menu("cASIUSAssistantToolStripMenuItem");
                // The same form object is used after reopening, so its state from before closing
                // is what Apply sees.
                Click(casius, "ApplyButton");
                double[] v = Values(app.Sim, DateTime.UtcNow);
                Assert.Equal(180, v[4]);
                // Heading 180 and 100 m east: the chosen point and the default radius both hold.
                Assert.Equal(new[] { 100.0, 0 }, Offset(v));
            }
        }
        #endregion

        #region Replay, custom string, water depth, about box
        [Fact]
        public void ReplayRowSendsTheFilesMessagesInTurnWhilePlaying()
        {
            string file = Path.GetTempFileName();
            // Two CRLF-ended messages, A then B.
            File.WriteAllText(file, "A\r\nB\r\n");
            using (UdpClient receiver = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0)))
            using (App app = new App(Temp("<Outputs><TelegramConfig Type=\"REPLAY\" PortType=\"None\" /></Outputs>")))
            {
                receiver.Client.ReceiveTimeout = 3000;
                // Opens the replay window, which Form1 owns and App disposes at the end.
                app.Menu("replayToolStripMenuItem");
                Replay replay = F<Replay>(app.Form, "m_ReplayForm");
                Set(replay, "txtbxFile", file);
                Click(replay, "btnPlay");
                Assert.True(app.Config(0).CreatePort(new NetworkSettings(IPAddress.Loopback, IPAddress.Loopback, ((IPEndPoint)receiver.Client.LocalEndPoint).Port, eNetworkType.Unicast)));
                IPEndPoint from = null;
                // After B the replay wraps round to A again.
                Assert.Equal(new[] { "A\r\n", "B\r\n", "A\r\n" }, Enumerable.Range(0, 3).Select(i => Encoding.ASCII.GetString(receiver.Receive(ref from))));
                Click(replay, "btnStop");
                // Stop clears the next replay message.
                Assert.Null(app.Sim.NextReplayMessage);
            }
        }

        [Fact]
        public void CustomStringRefusesADynamicDelimiterThatIsNotAPair()
        {
            // The dialog writes into these settings only when OK is accepted.
            TelegramSettings settings = new TelegramSettings();
            using (CustomString dialog = new CustomString(settings))
            {
                dialog.Show();
                Set(dialog, "chkDynamic", true);
                Set(dialog, "txtbxDelimiter", "");
                // An empty delimiter is refused while dynamic fields are on.
                Assert.Equal("The delimiter of dynamic fields is two characters, the opening and the closing one", Message(() => Click(dialog, "btnOK")));
                // The refused OK leaves the settings unchanged.
                Assert.False(settings.CustomStringDynamic);
                Set(dialog, "txtbxDelimiter", "[]");
                Click(dialog, "btnOK");
                // Two characters, an opening one and a closing one, are accepted and stored with
                // the dynamic flag.
                Assert.Equal(new object[] { true, "[]" }, new object[] { settings.CustomStringDynamic, settings.CustomStringDelimiter });
            }
        }

        [Fact]
        public void XPOSPreviewReleasesEachGraphicsItDrawsWith()
        {
            using (TelegramSettingsXPOS dialog = new TelegramSettingsXPOS(new TelegramSettings()))
            {
                dialog.Show();
                // Typing a major value redraws the preview with the graphics kept in m_graphics.
                Set(dialog, "txtbxXPOSMajor", "5");
                // A disposed Graphics refuses every call.
                Assert.Throws<ArgumentException>(() => F<System.Drawing.Graphics>(dialog, "m_graphics").SmoothingMode);
            }
        }

        [Fact]
        public void XPOSTakesAMajorTooLargeForAFloat()
        {
            TelegramSettings settings = new TelegramSettings();
            using (TelegramSettingsXPOS dialog = new TelegramSettingsXPOS(settings))
            {
                dialog.Show();
                Set(dialog, "txtbxXPOSMinor", "1");
                // 1e40 is above the largest float (about 3.4e38), so it only survives if it is
                // parsed and stored as a double.
                Set(dialog, "txtbxXPOSMajor", "1e40");
                Click(dialog, "btnOK");
                Assert.Equal(new[] { 1e40, 1 }, new[] { settings.XPOSMajor, settings.XPOSMinor });
            }
        }

        [Fact]
        public void WaterDepthRefusesANegativeDepth()
        {
            string message = null;
            using (App app = new App(Temp("<Outputs />")))
            {
                // Both entries are made in one act because the refused OK keeps the dialog open
                // for the second try.
                When(f => f is WaterDepthSettings, f =>
                {
                    Set(f, "m_txtbxDepth", "-5");
                    message = Message(() => Click(f, "m_btnOK"));
                    Set(f, "m_txtbxDepth", "25");
                    Click(f, "m_btnOK");
                });
                app.Menu("waterDepthToolStripMenuItem");
                Assert.Equal("Water Depth must be a positive value", message);
                // Only the accepted 25 reaches the simulation.
                Assert.Equal(25, app.Sim.WaterDepth);
            }
        }

        [Fact]
        public void AboutBoxShowsTheAssemblyAttributes()
        {
            string[] lines = null;
            using (App app = new App(Temp("<Outputs />")))
            {
                // Reads only labels placed directly on the form, in control order.
                When(f => f is AboutBox1, f => { lines = f.Controls.OfType<Label>().Select(l => l.Text).ToArray(); f.Close(); });
                app.Menu("aboutGenerate2ToolStripMenuItem");
            }
            Assert.Equal(new[] { "Generate2", "Version 2.0.0.0", "Copyright © the Generate2 authors", "Navigation and sensor telegram simulator" }, lines);
        }
        #endregion

        #region Rules: NMEA telegrams, UTM
        /// <summary>
        /// Every case uses the same inputs: heading 370.456, depth 2.5 m, water 30 m, position
        /// -33.5, 151.25 in zone 56H, CMG 45 at 5 m/s, a differential fix, and 12:34:56.789 UTC on
        /// 5 March 2024.
        /// </summary>
        [Theory]
        [InlineData(TelegramTypes.GGA, "$GPGGA,123456.78,3330.00000,S,15115.00000,E,2,10,1.0,-2.50,M,0.0,M,,*52\r\n")]
        [InlineData(TelegramTypes.GLL, "$GPGLL,3330.00000,S,15115.00000,E,123456.78,A,D*7B\r\n")]
        [InlineData(TelegramTypes.RMC, "$GPRMC,123456.78,A,3330.00000,S,15115.00000,E,9.72,45.00,050324,,,D*71\r\n")]
        [InlineData(TelegramTypes.VTG, "$GPVTG,45.00,T,,M,9.72,N,18.00,K,D*3C\r\n$GPGGA,123456.78,3330.00000,S,15115.00000,E,2,10,1.0,-2.50,M,0.0,M,,*52\r\n")]
        [InlineData(TelegramTypes.VTGONLY, "$GPVTG,45.00,T,,M,9.72,N,18.00,K,D*3C\r\n")]
        [InlineData(TelegramTypes.ZDA, "$GPZDA,123456.78,05,03,2024,00,00*6C\r\n")]
        [InlineData(TelegramTypes.HEHDT, "$HEHDT,10.46,T*2C\r\n")]
        [InlineData(TelegramTypes.HCHDM, "$HCHDM,10.46,M*2A\r\n")]
        [InlineData(TelegramTypes.GGA_HDT, "$GPGGA,123456.78,3330.00000,S,15115.00000,E,2,10,1.0,-2.50,M,0.0,M,,*52\r\n$GPHDT,10.46,T*36\r\n")]
        [InlineData(TelegramTypes.DBS, "$SDDBS,98.4,f,30.0,M,16.4,F*34\r\n")]
        [InlineData(TelegramTypes.DBT, "$SDDBT,90.2,f,27.5,M,15.0,F*39\r\n")]
        [InlineData(TelegramTypes.SDDPT, "$SDDPT,27.5,2.5*60\r\n")]
        public void NMEATelegramsCarryTheSimulatedValues(TelegramTypes type, string expected)
        {
            // Heading 370.456 deg, depth 2.5 m in 30 m of water, CMG 45 deg at 5 m/s, differential fix.
            byte[] telegram = TelegramGenerator.GenerateTelegram(type, 1, 2, 370.456, 2.5, 30, -33.5, 151.25, "56H", 3.5, 3.5, 0, 0, 45, 5,
                GPSFixQuality.DifferentialGPS, null, new DateTime(2024, 3, 5, 12, 34, 56, 789, DateTimeKind.Utc), new TelegramSettings());
            // Worked values: heading 370.456 wraps to 10.46; -33.5 becomes 3330.00000,S and 151.25
            // becomes 15115.00000,E; the time is cut to 123456.78; 5 m/s is 9.72 kn and 18.00
            // km/h; 30 m of water is 98.4 ft and 16.4 fathoms; below the 2.5 m depth there are
            // 27.5 m left; the GGA altitude is minus the depth; the differential fix gives quality
            // 2 and mode D.
            Assert.Equal(expected, Encoding.ASCII.GetString(telegram));
        }

        [Theory]
        [InlineData(51.5, -0.1275, "30U", 5709341.829, 699369.359, 2.249)]
        [InlineData(-33.5, 151.25, "56H", 6291910.313, 337440.638, 0.966)]
        public void UTMConversionsMatchTheReferenceAndRoundTrip(double lat, double lon, string zone, double northing, double easting, double convergence)
        {
            double n, e, lat2, lon2;
            // Uses the given zone rather than one worked out from the position, so 51.5, -0.1275
            // is projected into 30U.
            GeodesyLib.GeodesyLib.ConvertLLtoUTM(Ellipsoids.WGS84, lat, lon, out n, out e, zone);
            GeodesyLib.GeodesyLib.ConvertUTMtoLL(Ellipsoids.WGS84, n, e, zone, out lat2, out lon2);
            // Grid values and convergence are compared to 3 decimal places, and the round-tripped
            // latitude and longitude to 8, which is about a millimetre on the ground.
            Assert.Equal(new[] { northing, easting, lat, lon, convergence }, new[] { Math.Round(n, 3), Math.Round(e, 3), Math.Round(lat2, 8), Math.Round(lon2, 8),
                Math.Round(GeodesyLib.GeodesyLib.CalculateConvergence(lat, lon), 3) });
        }
        #endregion
    }
}
