/*
 * Main window that edits, saves and reloads a simulation setup. The position and attitude setting
 * controls built by InitializeComponent are passed to a single Simulation in the constructor,
 * together with the replay form. The output control and the assistant window get that same
 * simulation, so edits in the tabs and values loaded from a file reach it through shared objects.
 * Saving writes each control and the simulation into its own child of a GenerateConfig XML root,
 * and loading hands each known child back by name. The last file path is kept in user settings so
 * the next start reopens it, and the simulation's Lodestar-in-the-loop flag decides whether the
 * Attitude tab is shown.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Xml;
using System.IO;
using System.Linq;

namespace Generate2
{
	/// <summary>
	/// Summary description for Form1.
	/// </summary>
	public class Form1 : System.Windows.Forms.Form
	{
        /// <summary>
        /// The only simulation instance, shared with the output control, the assistant and the
        /// Lodestar and water-depth dialogs; it works on the setting controls passed to its
        /// constructor.
        /// </summary>
        private Simulation          m_sim;
        /// <summary>
        /// Folder of the last file saved or loaded. It is null until then, and both file dialogs
        /// start there once it is set.
        /// </summary>
        private String              m_LastDirectory;
        /// <summary>
        /// Backing field for LastFilename; assign through the property so the stored setting, the
        /// Save item and the title stay in step.
        /// </summary>
        private String              m_LastFilename;
        private TabPage             m_AttitudeTabPage;
        /// <summary>
        /// Created once and shown non-modally; its radius and offset are refreshed from m_sim each
        /// time the menu opens it.
        /// </summary>
        private CASIUSAssistant     m_CASIUS;
        /// <summary>
        /// Created once here and passed to the simulation, so the File Replay menu shows the same
        /// instance the simulation holds.
        /// </summary>
        private Replay              m_ReplayForm;
        private System.ComponentModel.IContainer components;
        private OutputControl outputControl1;
        private System.Windows.Forms.TabControl TabControl;
        private System.Windows.Forms.TabPage PositionTab;
        private System.Windows.Forms.TabPage OutputsTab;
        private System.Windows.Forms.MenuStrip menuStrip1;
        private System.Windows.Forms.ToolStripMenuItem fileToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem helpToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem openToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem saveToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem aboutGenerate2ToolStripMenuItem;
        private TabPage AttitudeTab;
        private FixedSine PitchSettings;
        private FixedSine HeadingSettings;
        private FixedSine RollSettings;
        private FixedSine DepthSettings;
        private LatLong LatLongSettings;
        private XPTable.Models.TextColumn textColumn1;
        private XPTable.Models.TextColumn textColumn2;
        private XPTable.Models.ComboBoxColumn comboBoxColumn1;
        private XPTable.Models.ComboBoxColumn comboBoxColumn2;
        private ToolStripMenuItem newToolStripMenuItem;
        private ToolStripMenuItem saveAsToolStripMenuItem;
        private ToolStripMenuItem advancedToolStripMenuItem;
        private ToolStripMenuItem lodestarInTheLoopToolStripMenuItem;
        private ToolStripMenuItem cASIUSAssistantToolStripMenuItem;
        private ToolStripMenuItem replayToolStripMenuItem;
        private ToolStripMenuItem waterDepthToolStripMenuItem;

		/// <summary>
		/// The order matters: controls first, then the replay form, the simulation and the objects
		/// that use it, and only then a file load, because loading writes into all of them.
		/// </summary>
		public Form1(string sFilePath)
		{
            InitializeComponent();
            outputControl1.Initialize();

            // Keep a reference to the Attitude tab, because UpdateLSITL removes it from TabPages
            // and needs this field to add it back.
            m_AttitudeTabPage = TabControl.TabPages["AttitudeTab"];

            HeadingSettings.EnableCMGmode();

            // Index 0 is the Outputs page, since the pages are added to the tab control as
            // Outputs, Position, Attitude.
            TabControl.SelectedIndex = 0;

            // An owned form stays in front of this window and is minimized and closed with it.
            m_ReplayForm = new Replay();
            m_ReplayForm.Owner = this;

            // The simulation works on the same setting controls that the tabs show. That is why it
            // is built after InitializeComponent, and after the replay form it is given.
            m_sim = new Simulation(
                LatLongSettings,
                DepthSettings,
                PitchSettings,
                RollSettings,
                HeadingSettings,
                m_ReplayForm);

            // The outputs and the assistant get the simulation before any file is loaded, because
            // Import passes sections to the simulation.
            outputControl1.SetSimulation(m_sim);
            m_CASIUS = new CASIUSAssistant(m_sim);
            m_CASIUS.Owner = this;

            // A path passed in wins over the remembered file. The "ADD," form is accepted here
            // too.
            if (sFilePath != null)
            {
                    LoadFromFile(sFilePath);
            }
            else
            {
                // Any failure reading the stored setting is treated as having no last file.
                try
                {
                    sFilePath = Generate2.Properties.Settings.Default.LastConfigFile;
                }
                catch (Exception)
                {
                    sFilePath = "";
                }

                // An empty string means no last file. The LastFilename setter stores "" when it is
                // cleared.
                if (sFilePath != "")
                {
                    LoadFromFile(sFilePath);
                }
                else
                {
                    // With no file to load, the menu tick and Attitude tab still have to match the
                    // simulation's starting EnableLSITL, which LoadFromFile would otherwise do.
                    UpdateLSITL();
                    New();
                }
            }
          
        }

        private void saveAsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            SaveAs();
        }

        /// <summary>
        /// Asks for a target and writes it through Save, which also makes it the current file;
        /// cancelling leaves everything unchanged.
        /// </summary>
        private void SaveAs()
        {
            System.Windows.Forms.SaveFileDialog dlg = new System.Windows.Forms.SaveFileDialog();

            dlg.AddExtension = true;  // Configure Default File Extension
            dlg.CheckPathExists = true;
            // With AddExtension on, a typed name such as run becomes run.gen.
            dlg.DefaultExt = "gen";
            dlg.FileName = "GenerateConfig";
            dlg.Filter = "Generate Configuration files (*.gen)|*.gen";
            // The user is asked before an existing file is replaced.
            dlg.OverwritePrompt = true;

            // Until a file has been saved or loaded this stays null and the dialog uses its own
            // default folder.
            if (m_LastDirectory != null)
            {
                dlg.InitialDirectory = m_LastDirectory; //Set Initial Dir to Last Directory
            }

            if (dlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                // Only one name is returned here, because this dialog does not allow multiple
                // selection.
                foreach (String name in dlg.FileNames)
                {
                    Save(name);
                }
            }
        }

        /// <summary>
        /// Each section is written under its own element. The declaration is inserted before the
        /// root only after the root has been appended.
        /// </summary>
        private void Save(String sFilename)
        {
            // The section order written here is the order Import applies them in when this file is
            // opened again.
            XmlDocument xmlDoc = new XmlDocument();
            XmlNode xmlDecl = xmlDoc.CreateXmlDeclaration("1.0", null, null);

            XmlElement root = xmlDoc.CreateElement("GenerateConfig");

            XmlElement xmlOutputs = xmlDoc.CreateElement("Outputs");
            outputControl1.Save( xmlOutputs, xmlDoc);
            root.AppendChild(xmlOutputs);

            XmlElement xmlLatLongSettings = xmlDoc.CreateElement("LatLongSettings");
            LatLongSettings.Save(xmlLatLongSettings, xmlDoc);
            root.AppendChild(xmlLatLongSettings);

            XmlElement xmlDepthSettings = xmlDoc.CreateElement("DepthSettings");
            DepthSettings.Save(xmlDepthSettings, xmlDoc);
            root.AppendChild(xmlDepthSettings);

            XmlElement xmlPitchSettings = xmlDoc.CreateElement("PitchSettings");
            PitchSettings.Save(xmlPitchSettings, xmlDoc);
            root.AppendChild(xmlPitchSettings);

            XmlElement xmlRollSettings = xmlDoc.CreateElement("RollSettings");
            RollSettings.Save(xmlRollSettings, xmlDoc);
            root.AppendChild(xmlRollSettings);

            XmlElement xmlHeadingSettings = xmlDoc.CreateElement("HeadingSettings");
            HeadingSettings.Save(xmlHeadingSettings, xmlDoc);
            root.AppendChild(xmlHeadingSettings);

            XmlElement xmlSimSettings = xmlDoc.CreateElement("SimulationSettings");
            m_sim.Save(xmlSimSettings, xmlDoc);
            root.AppendChild(xmlSimSettings);

            xmlDoc.AppendChild(root);
            xmlDoc.InsertBefore(xmlDecl, root);
            // The directory and LastFilename change only after this write returns, so a write that
            // throws leaves the current file as it was.
            xmlDoc.Save(sFilename);

            m_LastDirectory = Path.GetDirectoryName(sFilename);
            // Setting this persists the path and enables the Save menu item.
            LastFilename = sFilename;
        }


        private void Open()
        {
            try
            {
                System.Windows.Forms.OpenFileDialog dlg = new System.Windows.Forms.OpenFileDialog();

                dlg.Filter = "Generate Configuration files (*.gen)|*.gen";
                dlg.FilterIndex = 1;
                // RestoreDirectory puts the process's current directory back after the dialog
                // closes, so browsing does not change how relative paths resolve.
                dlg.RestoreDirectory = true;
                dlg.Multiselect = false; // only allow one file to be selected

                if (m_LastDirectory != null)
                {
                    dlg.InitialDirectory = m_LastDirectory; //Set Initial Dir to Last Directory
                }

                // Multiselect is off, so FileNames holds at most one name. LoadFromFile reports
                // its own failures.
                if (dlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    foreach (String name in dlg.FileNames)
                    {
                        LoadFromFile(name);
                    }
                }
            }
            catch( Exception)
            {
            }
        }

        /// <summary>
        /// Called from the constructor for a passed or remembered path, and from Open. Any
        /// exception while parsing or importing ends the load with a message box, and controls keep
        /// whatever sections were applied before the failure.
        /// </summary>
        private void LoadFromFile(String sFileName)
        {
            if (sFileName == "") return;

            try
            {

                // A path starting with "ADD," is not a file. The text after the prefix goes to
                // ManualAdd, and the last directory and LastFilename stay as they were.
                if (sFileName.Substring(0, 4) == "ADD,")
                {
                    outputControl1.ManualAdd(sFileName.Substring(4));
                }
                else
                {
                    XmlDocument xmlDoc = new XmlDocument();

                    // Load throws for a missing file or malformed XML, and that lands in the catch
                    // below.
                    xmlDoc.Load(sFileName);
                    XmlElement root = xmlDoc.DocumentElement;

                    if (root.Name == "GenerateConfig")
                    {
                        Import(root, xmlDoc);
                    }

                    m_LastDirectory = Path.GetDirectoryName(sFileName);
                    LastFilename = sFileName;
                }
                // Loading can change EnableLSITL, so the menu tick, the assistant flag and the
                // Attitude tab are brought back in line with the simulation after either branch.
                UpdateLSITL();
            }
            catch ( Exception)
            {
                // Import may have thrown while IsLoading was true, so it is cleared here.
                m_sim.IsLoading = false;
                MessageBox.Show("Failed to open file " + sFileName);
            }
        }

        /// <summary>
        /// Called only with a document element named GenerateConfig.
        /// </summary>
        private void Import(XmlElement element, XmlDocument document)
        {
            // IsLoading stays true while every section is imported and is cleared after the last
            // child has been handled; if a section fails, the caller's catch clears it.
            m_sim.IsLoading = true;

            // Children are matched by element name, so these names must stay the same as the ones
            // Save writes. Unknown elements are ignored, and sections are applied in the order
            // they appear in the file. Comments and other nodes are skipped.
            foreach (XmlElement childElement in element.ChildNodes.OfType<XmlElement>())
            {
                // A section name that appears more than once is imported once per occurrence, so
                // the later one is applied last.
                if (childElement.Name.Equals("Outputs")) outputControl1.Import(childElement);

                if (childElement.Name.Equals("LatLongSettings")) LatLongSettings.Import(childElement, document);
                if (childElement.Name.Equals("DepthSettings")) DepthSettings.Import(childElement, document);
                if (childElement.Name.Equals("PitchSettings")) PitchSettings.Import(childElement, document); 
                if (childElement.Name.Equals("RollSettings")) RollSettings.Import(childElement, document);
                if (childElement.Name.Equals("HeadingSettings")) HeadingSettings.Import(childElement, document);
                if (childElement.Name.Equals("SimulationSettings")) m_sim.Import(childElement, document);
            }

            m_sim.IsLoading = false;
        }

        private void saveToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Save stays disabled until LastFilename is set, so this branch is a fallback.
            if(m_LastFilename == null)
            {
                SaveAs();
            }
            else
            {
                Save(m_LastFilename);
            }
        }

 
        private void openToolStripMenuItem_Click(object sender, EventArgs e)
        {
            Open();
        }

        private void newToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // New resets only the outputs. Clearing LastFilename means the next start opens
            // without a configuration file.
            New();
            LastFilename = null;
        }

        private void New()
        {
            outputControl1.New();
        }

        /// <summary>
        /// Every change is written to the user settings at once, so the next start reopens this
        /// file. A null value also disables Save and resets the title.
        /// </summary>
        private String LastFilename
        {
            get
            {
                return m_LastFilename;
            }

            set
            {
                m_LastFilename = value;

                if (m_LastFilename == null)
                {
                    Generate2.Properties.Settings.Default.LastConfigFile = "";
                    // Settings.Default.Save writes the user-scoped settings to disk at once, not
                    // only at exit.
                    Generate2.Properties.Settings.Default.Save();

                    saveToolStripMenuItem.Enabled = false;
                    this.Text = "Generate2";
                }
                else
                {
                    Generate2.Properties.Settings.Default.LastConfigFile = value;
                    Generate2.Properties.Settings.Default.Save();

                    saveToolStripMenuItem.Enabled = true;
                    // For example, a path ending in run.gen gives the title Generate2 - run.gen.
                    this.Text = "Generate2 - " + Path.GetFileName(m_LastFilename);
                }
            }
        }

        private void Form1_FormClosing(object sender, FormClosingEventArgs e)
        {
            // The outputs are closed before the form goes away.
            outputControl1.Close();
        }

        private void aboutGenerate2ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Shown modally, so the main window is blocked until the box is closed.
            AboutBox1 dlg = new AboutBox1();
            dlg.ShowDialog();
        }

        /// <summary>
        /// Draws 100 values from Deviates.GaussianDeviate with arguments 0 and 1, adding up the
        /// values and their squares in one pass, then writes the mean and standard deviation to the
        /// trace output.
        /// </summary>
        private void TestGaussianRV()
        {
            double d = 0;
            double dd = 0;

            int nN = 100;
            // Starting at the opposite extremes means the first draw sets both dMin and dMax.
            double dMin = double.MaxValue;
            double dMax = double.MinValue;
            for (int i = 0; i < nN; i++)
            {
                double dRV = Deviates.GaussianDeviate(0, 1);

                if (dRV > dMax) dMax = dRV;
                if (dRV < dMin) dMin = dRV;

                d += dRV;
                dd += dRV * dRV;
            }

            double dMean = d / nN;
            // This is the population standard deviation, sqrt(mean of squares minus squared mean).
            // For example, values 1 and 3 give a mean of 2, and 5 - 4 = 1, so SD = 1.
            double dSD   = System.Math.Sqrt(dd / nN - (dMean * dMean));

            // Trace.WriteLine goes to the registered trace listeners, such as an attached
            // debugger's output window, not to the form.
            System.Diagnostics.Trace.WriteLine("N=" + nN.ToString() + " Mean=" + dMean.ToString("F8") + " SD=" + dSD.ToString("F8"));
        }

        private void lodestarInTheLoopToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // The dialog is modal and may change EnableLSITL, so the view is refreshed when it
            // closes.
            LodestarInTheLoop dlg = new LodestarInTheLoop(m_sim);
            dlg.ShowDialog();
            UpdateLSITL();
        }

        /// <summary>
        /// Brings three views in line with m_sim.EnableLSITL: the Advanced menu tick, the
        /// assistant's own flag and whether the Attitude page is shown. It runs at startup, after a
        /// load and after the Lodestar dialog, and anything else that changes the flag needs to
        /// call it too.
        /// </summary>
        private void UpdateLSITL()
        {
            lodestarInTheLoopToolStripMenuItem.Checked = m_sim.EnableLSITL;
            m_CASIUS.EnableLSITL = m_sim.EnableLSITL;

            if (m_sim.EnableLSITL)
            {
                // Removing a page that is already gone does nothing. The page object stays in
                // m_AttitudeTabPage, so its controls and values survive while it is hidden.
                TabControl.TabPages.Remove(m_AttitudeTabPage);
            }
            else
            {
                // The Contains check stops the page from being added twice. A re-added page goes
                // at the end of the tab row.
                if (!TabControl.TabPages.Contains(m_AttitudeTabPage))
                {
                    TabControl.TabPages.Add(m_AttitudeTabPage);
                }
            }
        }

        private void cASIUSAssistantToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Radius and offset are copied from the simulation every time the assistant is shown,
            // so it opens with the current values.
            m_CASIUS.Radius = m_sim.CASIUSRadius;
            m_CASIUS.AngularOffset = m_sim.CASIUSOffsetAngle;
            // Show is non-modal, so the assistant stays open beside the main window.
            m_CASIUS.Show();
        }

        private void replayToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Non-modal; the same instance is shown each time.
            m_ReplayForm.Show();
        }

        private void waterDepthToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Modal dialog that works directly on m_sim.
            WaterDepthSettings dlg = new WaterDepthSettings(m_sim);
            dlg.ShowDialog();
        }

        #region Windows Form Designer generated code
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// disposing is false when called from a finalizer, where other managed objects must
			// not be touched.
			if( disposing )
			{
				// InitializeComponent does not assign components, so this check keeps Dispose from
				// dereferencing null.
				if (components != null) 
				{
					   components.Dispose();
				}
			}
			// The base class still releases the form's controls and window handle.
			base.Dispose( disposing );
		}

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Form1));
            this.TabControl = new System.Windows.Forms.TabControl();
            this.OutputsTab = new System.Windows.Forms.TabPage();
            this.PositionTab = new System.Windows.Forms.TabPage();
            this.AttitudeTab = new System.Windows.Forms.TabPage();
            this.menuStrip1 = new System.Windows.Forms.MenuStrip();
            this.fileToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.newToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.openToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.saveToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.saveAsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.advancedToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.lodestarInTheLoopToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.cASIUSAssistantToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.replayToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.waterDepthToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.helpToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.aboutGenerate2ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.comboBoxColumn1 = new XPTable.Models.ComboBoxColumn();
            this.comboBoxColumn2 = new XPTable.Models.ComboBoxColumn();
            this.textColumn1 = new XPTable.Models.TextColumn();
            this.textColumn2 = new XPTable.Models.TextColumn();
            this.outputControl1 = new Generate2.OutputControl();
            this.DepthSettings = new Generate2.FixedSine();
            this.LatLongSettings = new Generate2.LatLong();
            this.HeadingSettings = new Generate2.FixedSine();
            this.RollSettings = new Generate2.FixedSine();
            this.PitchSettings = new Generate2.FixedSine();
            this.TabControl.SuspendLayout();
            this.OutputsTab.SuspendLayout();
            this.PositionTab.SuspendLayout();
            this.AttitudeTab.SuspendLayout();
            this.menuStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // TabControl
            // 
            this.TabControl.Controls.Add(this.OutputsTab);
            this.TabControl.Controls.Add(this.PositionTab);
            this.TabControl.Controls.Add(this.AttitudeTab);
            this.TabControl.Dock = System.Windows.Forms.DockStyle.Fill;
            this.TabControl.Location = new System.Drawing.Point(0, 24);
            this.TabControl.Name = "TabControl";
            this.TabControl.SelectedIndex = 0;
            this.TabControl.Size = new System.Drawing.Size(638, 379);
            this.TabControl.TabIndex = 2;
            // 
            // OutputsTab
            // 
            this.OutputsTab.Controls.Add(this.outputControl1);
            this.OutputsTab.Location = new System.Drawing.Point(4, 22);
            this.OutputsTab.Name = "OutputsTab";
            this.OutputsTab.Padding = new System.Windows.Forms.Padding(3);
            this.OutputsTab.Size = new System.Drawing.Size(630, 353);
            this.OutputsTab.TabIndex = 1;
            this.OutputsTab.Text = "Outputs";
            this.OutputsTab.UseVisualStyleBackColor = true;
            // 
            // PositionTab
            // 
            this.PositionTab.AutoScroll = true;
            this.PositionTab.Controls.Add(this.DepthSettings);
            this.PositionTab.Controls.Add(this.LatLongSettings);
            this.PositionTab.Location = new System.Drawing.Point(4, 22);
            this.PositionTab.Name = "PositionTab";
            this.PositionTab.Padding = new System.Windows.Forms.Padding(3);
            this.PositionTab.Size = new System.Drawing.Size(630, 353);
            this.PositionTab.TabIndex = 0;
            this.PositionTab.Text = "Position";
            this.PositionTab.UseVisualStyleBackColor = true;
            // 
            // AttitudeTab
            // 
            this.AttitudeTab.AutoScroll = true;
            this.AttitudeTab.Controls.Add(this.HeadingSettings);
            this.AttitudeTab.Controls.Add(this.RollSettings);
            this.AttitudeTab.Controls.Add(this.PitchSettings);
            this.AttitudeTab.Location = new System.Drawing.Point(4, 22);
            this.AttitudeTab.Name = "AttitudeTab";
            this.AttitudeTab.Size = new System.Drawing.Size(630, 353);
            this.AttitudeTab.TabIndex = 2;
            this.AttitudeTab.Text = "Attitude";
            this.AttitudeTab.UseVisualStyleBackColor = true;
            // 
            // menuStrip1
            // 
            this.menuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.fileToolStripMenuItem,
            this.advancedToolStripMenuItem,
            this.helpToolStripMenuItem});
            this.menuStrip1.Location = new System.Drawing.Point(0, 0);
            this.menuStrip1.Name = "menuStrip1";
            this.menuStrip1.Size = new System.Drawing.Size(638, 24);
            this.menuStrip1.TabIndex = 1;
            this.menuStrip1.Text = "menuStrip1";
            // 
            // fileToolStripMenuItem
            // 
            this.fileToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.newToolStripMenuItem,
            this.openToolStripMenuItem,
            this.saveToolStripMenuItem,
            this.saveAsToolStripMenuItem});
            this.fileToolStripMenuItem.Name = "fileToolStripMenuItem";
            this.fileToolStripMenuItem.Size = new System.Drawing.Size(37, 20);
            this.fileToolStripMenuItem.Text = "File";
            // 
            // newToolStripMenuItem
            // 
            this.newToolStripMenuItem.Name = "newToolStripMenuItem";
            this.newToolStripMenuItem.Size = new System.Drawing.Size(121, 22);
            this.newToolStripMenuItem.Text = "New";
            this.newToolStripMenuItem.Click += new System.EventHandler(this.newToolStripMenuItem_Click);
            // 
            // openToolStripMenuItem
            // 
            this.openToolStripMenuItem.Name = "openToolStripMenuItem";
            this.openToolStripMenuItem.Size = new System.Drawing.Size(121, 22);
            this.openToolStripMenuItem.Text = "Open...";
            this.openToolStripMenuItem.Click += new System.EventHandler(this.openToolStripMenuItem_Click);
            // 
            // saveToolStripMenuItem
            // 
            this.saveToolStripMenuItem.Enabled = false;
            this.saveToolStripMenuItem.Name = "saveToolStripMenuItem";
            this.saveToolStripMenuItem.Size = new System.Drawing.Size(121, 22);
            this.saveToolStripMenuItem.Text = "Save";
            this.saveToolStripMenuItem.Click += new System.EventHandler(this.saveToolStripMenuItem_Click);
            // 
            // saveAsToolStripMenuItem
            // 
            this.saveAsToolStripMenuItem.Name = "saveAsToolStripMenuItem";
            this.saveAsToolStripMenuItem.Size = new System.Drawing.Size(121, 22);
            this.saveAsToolStripMenuItem.Text = "Save as...";
            this.saveAsToolStripMenuItem.Click += new System.EventHandler(this.saveAsToolStripMenuItem_Click);
            // 
            // advancedToolStripMenuItem
            // 
            this.advancedToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.lodestarInTheLoopToolStripMenuItem,
            this.cASIUSAssistantToolStripMenuItem,
            this.replayToolStripMenuItem,
            this.waterDepthToolStripMenuItem});
            this.advancedToolStripMenuItem.Name = "advancedToolStripMenuItem";
            this.advancedToolStripMenuItem.Size = new System.Drawing.Size(72, 20);
            this.advancedToolStripMenuItem.Text = "Advanced";
            // 
            // lodestarInTheLoopToolStripMenuItem
            // 
            this.lodestarInTheLoopToolStripMenuItem.Name = "lodestarInTheLoopToolStripMenuItem";
            this.lodestarInTheLoopToolStripMenuItem.Size = new System.Drawing.Size(191, 22);
            this.lodestarInTheLoopToolStripMenuItem.Text = "Lodestar in the Loop...";
            this.lodestarInTheLoopToolStripMenuItem.Click += new System.EventHandler(this.lodestarInTheLoopToolStripMenuItem_Click);
            // 
            // cASIUSAssistantToolStripMenuItem
            // 
            this.cASIUSAssistantToolStripMenuItem.Name = "cASIUSAssistantToolStripMenuItem";
            this.cASIUSAssistantToolStripMenuItem.Size = new System.Drawing.Size(191, 22);
            this.cASIUSAssistantToolStripMenuItem.Text = "CASIUS Assistant...";
            this.cASIUSAssistantToolStripMenuItem.Click += new System.EventHandler(this.cASIUSAssistantToolStripMenuItem_Click);
            // 
            // replayToolStripMenuItem
            // 
            this.replayToolStripMenuItem.Name = "replayToolStripMenuItem";
            this.replayToolStripMenuItem.Size = new System.Drawing.Size(191, 22);
            this.replayToolStripMenuItem.Text = "File Replay...";
            this.replayToolStripMenuItem.Click += new System.EventHandler(this.replayToolStripMenuItem_Click);
            // 
            // waterDepthToolStripMenuItem
            // 
            this.waterDepthToolStripMenuItem.Name = "waterDepthToolStripMenuItem";
            this.waterDepthToolStripMenuItem.Size = new System.Drawing.Size(191, 22);
            this.waterDepthToolStripMenuItem.Text = "Water Depth...";
            this.waterDepthToolStripMenuItem.Click += new System.EventHandler(this.waterDepthToolStripMenuItem_Click);
            // 
            // helpToolStripMenuItem
            // 
            this.helpToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.aboutGenerate2ToolStripMenuItem});
            this.helpToolStripMenuItem.Name = "helpToolStripMenuItem";
            this.helpToolStripMenuItem.Size = new System.Drawing.Size(44, 20);
            this.helpToolStripMenuItem.Text = "Help";
            // 
            // aboutGenerate2ToolStripMenuItem
            // 
            this.aboutGenerate2ToolStripMenuItem.Name = "aboutGenerate2ToolStripMenuItem";
            this.aboutGenerate2ToolStripMenuItem.Size = new System.Drawing.Size(163, 22);
            this.aboutGenerate2ToolStripMenuItem.Text = "About Generate2";
            this.aboutGenerate2ToolStripMenuItem.Click += new System.EventHandler(this.aboutGenerate2ToolStripMenuItem_Click);
            // 
            // comboBoxColumn1
            // 
            this.comboBoxColumn1.ContentWidth = 29;
            this.comboBoxColumn1.Text = "Type";
            // 
            // comboBoxColumn2
            // 
            this.comboBoxColumn2.ContentWidth = 25;
            this.comboBoxColumn2.Text = "Port";
            // 
            // textColumn1
            // 
            this.textColumn1.ContentWidth = 0;
            // 
            // textColumn2
            // 
            this.textColumn2.ContentWidth = 0;
            // 
            // outputControl1
            // 
            this.outputControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.outputControl1.Location = new System.Drawing.Point(3, 3);
            this.outputControl1.Name = "outputControl1";
            this.outputControl1.Size = new System.Drawing.Size(624, 347);
            this.outputControl1.TabIndex = 0;
            // 
            // DepthSettings
            // 
            this.DepthSettings.LabelText = "Depth";
            this.DepthSettings.Location = new System.Drawing.Point(5, 94);
            this.DepthSettings.Name = "DepthSettings";
            this.DepthSettings.Size = new System.Drawing.Size(621, 111);
            this.DepthSettings.TabIndex = 1;
            this.DepthSettings.Units = "m";
            // 
            // LatLongSettings
            // 
            this.LatLongSettings.Location = new System.Drawing.Point(5, 3);
            this.LatLongSettings.Name = "LatLongSettings";
            this.LatLongSettings.Size = new System.Drawing.Size(621, 85);
            this.LatLongSettings.TabIndex = 0;
            // 
            // HeadingSettings
            // 
            this.HeadingSettings.LabelText = "Heading";
            this.HeadingSettings.Location = new System.Drawing.Point(5, 237);
            this.HeadingSettings.Name = "HeadingSettings";
            this.HeadingSettings.Size = new System.Drawing.Size(621, 111);
            this.HeadingSettings.TabIndex = 2;
            this.HeadingSettings.Units = "degs";
            // 
            // RollSettings
            // 
            this.RollSettings.LabelText = "Roll";
            this.RollSettings.Location = new System.Drawing.Point(5, 120);
            this.RollSettings.Name = "RollSettings";
            this.RollSettings.Size = new System.Drawing.Size(621, 111);
            this.RollSettings.TabIndex = 1;
            this.RollSettings.Units = "degs";
            // 
            // PitchSettings
            // 
            this.PitchSettings.LabelText = "Pitch";
            this.PitchSettings.Location = new System.Drawing.Point(5, 3);
            this.PitchSettings.Name = "PitchSettings";
            this.PitchSettings.Size = new System.Drawing.Size(621, 111);
            this.PitchSettings.TabIndex = 0;
            this.PitchSettings.Units = "degs";
            // 
            // Form1
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(638, 403);
            this.Controls.Add(this.TabControl);
            this.Controls.Add(this.menuStrip1);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MainMenuStrip = this.menuStrip1;
            this.MinimumSize = new System.Drawing.Size(550, 295);
            this.Name = "Form1";
            this.Text = "Generate2";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.Form1_FormClosing);
            this.TabControl.ResumeLayout(false);
            this.OutputsTab.ResumeLayout(false);
            this.PositionTab.ResumeLayout(false);
            this.AttitudeTab.ResumeLayout(false);
            this.menuStrip1.ResumeLayout(false);
            this.menuStrip1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
		#endregion

	}

}
