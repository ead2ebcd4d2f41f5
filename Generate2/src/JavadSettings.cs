/*
 * Edits a row's JAVAD attitude parameters with three RMS text boxes and three baseline check
 * boxes, built in a loop so that index i matches the same axis or baseline everywhere. The
 * constructor copies the values out of JAVADParameters. OnOK parses all three RMS boxes first and
 * writes to the JavadParams it fetches only when every one is valid.
 */
using System.Drawing;
using System.Windows.Forms;

namespace Generate2
{
    /// <summary>
    /// Edits the JAVAD $GPATT parameters: the RMS of pitch, roll and heading and whether each
    /// antenna baseline (AB, AC, AD) is fixed.
    /// </summary>
    public class JavadSettings : OKDialog
    {
        private TelegramSettings m_telegramSettings;
        /// <summary>
        /// Index 0, 1 and 2 are pitch, roll and heading; the constructor and OnOK both rely on this
        /// order.
        /// </summary>
        private TextBox[] m_rmsBoxes;
        /// <summary>
        /// Index 0, 1 and 2 are the AB, AC and AD baselines.
        /// </summary>
        private CheckBox[] m_fixedBoxes;

        /// <summary>
        /// Shows the row's settings; OK stores the edited values in them.
        /// </summary>
        public JavadSettings(TelegramSettings telegramSettings)
        {
            InitializeComponent();
            m_telegramSettings = telegramSettings;
            JavadParams parameters = m_telegramSettings.JAVADParameters;
            // ToString uses the current culture, which is the same culture double.TryParse in OnOK
            // reads with.
            m_rmsBoxes[0].Text = parameters.PitchRMS.ToString();
            m_rmsBoxes[1].Text = parameters.RollRMS.ToString();
            m_rmsBoxes[2].Text = parameters.HeadingRMS.ToString();
            m_fixedBoxes[0].Checked = parameters.ABFixed;
            m_fixedBoxes[1].Checked = parameters.ACFixed;
            m_fixedBoxes[2].Checked = parameters.ADFixed;
        }

        /// <summary>
        /// Stores the RMS values and baselines and closes, or says which RMS is invalid and stays
        /// open.
        /// </summary>
        protected override void OnOK()
        {
            double[] values = new double[3];
            for (int i = 0; i < 3; i++)
            {
                // The first box that fails is named by its Name, which is the axis text such as
                // "Roll RMS", and nothing is stored.
                if (!double.TryParse(m_rmsBoxes[i].Text, out values[i]))
                {
                    MessageBox.Show("Invalid value for " + m_rmsBoxes[i].Name, "Error");
                    return;
                }
            }
            JavadParams parameters = m_telegramSettings.JAVADParameters;
            parameters.PitchRMS = values[0];
            parameters.RollRMS = values[1];
            parameters.HeadingRMS = values[2];
            parameters.ABFixed = m_fixedBoxes[0].Checked;
            parameters.ACFixed = m_fixedBoxes[1].Checked;
            parameters.ADFixed = m_fixedBoxes[2].Checked;
            Close();
        }

        /// <summary>
        /// Rows are 26 pixels apart. The tab order runs down the three RMS boxes (0 to 2) and then
        /// down the check boxes (3 to 5).
        /// </summary>
        private void InitializeComponent()
        {
            string[] rmsNames = { "Pitch RMS", "Roll RMS", "Heading RMS" };
            string[] fixedNames = { "AB fixed", "AC fixed", "AD fixed" };
            this.m_rmsBoxes = new TextBox[3];
            this.m_fixedBoxes = new CheckBox[3];
            // 
            // one row per axis and baseline
            // 
            for (int i = 0; i < 3; i++)
            {
                Label label = new Label();
                label.AutoSize = true;
                label.Location = new Point(12, 15 + 26 * i);
                label.Text = rmsNames[i] + " (deg)";
                this.Controls.Add(label);

                this.m_rmsBoxes[i] = new TextBox();
                this.m_rmsBoxes[i].Location = new Point(120, 12 + 26 * i);
                this.m_rmsBoxes[i].Name = rmsNames[i];
                this.m_rmsBoxes[i].Size = new Size(60, 20);
                this.m_rmsBoxes[i].TabIndex = i;
                this.m_rmsBoxes[i].TextAlign = HorizontalAlignment.Right;
                this.Controls.Add(this.m_rmsBoxes[i]);

                this.m_fixedBoxes[i] = new CheckBox();
                this.m_fixedBoxes[i].AutoSize = true;
                this.m_fixedBoxes[i].Location = new Point(200, 14 + 26 * i);
                this.m_fixedBoxes[i].Name = fixedNames[i];
                this.m_fixedBoxes[i].TabIndex = 3 + i;
                this.m_fixedBoxes[i].Text = fixedNames[i];
                this.Controls.Add(this.m_fixedBoxes[i]);
            }
            InitializeDialog("JAVAD Settings", 292, 124);
        }
    }
}
