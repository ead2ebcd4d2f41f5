/*
 * A WinForms user control that produces a signal value on demand in one of three modes, chosen by
 * radio buttons. ModeRadio_CheckedChanged enables only the numeric boxes that the chosen mode
 * reads. GetValue reads those boxes again on every call, so edits take effect at once. The
 * sinusoidal mode measures time from when the control was constructed and returns a centre line
 * plus two sine waves, along with their combined rate of change per second. Save and Import write
 * and read six numbers and a Mode string on an XML element, and the course-made-good option stays
 * hidden until EnableCMGmode is called.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Ixmebex.Helpers;
using System.Xml;

namespace Generate2
{
    /// <summary>
    /// Simulate a signal that's either fixed, sinusoidal, or the course-made-good output
    /// for a simulated vessel.
    /// </summary>
    /// <remarks>
    /// The sinusoidal signal has a constant part surrounded by two sine waves:
    /// one fast (e.g. to simulate heave), one slow (e.g. to represent drift). 
    /// </remarks>
    public class FixedSine : UserControl
    {
        public FixedSine()
        {
            InitializeComponent();

            CMGradio.Visible = false;

            // Phase origin for the sine mode: GetValue measures elapsed time from here, so both
            // waves start at zero phase when the control is created.
            m_t0 = DateTime.UtcNow;

            m_sPeak.Enabled = false;
            m_sPeakVariation.Enabled = false;
            m_sCycleTime.Enabled = false;
            m_sVariationTime.Enabled = false;

            // Checking Fixed raises CheckedChanged, so ModeRadio_CheckedChanged runs and sets the
            // enabled states for that mode.
            FixedRadio.Checked = true;

            // Some initial values.
            m_sOffsetScale.NumericValue = 1.0;
            m_sCentre.NumericValue = 0;
            m_sPeak.NumericValue = 1;
            // These replace the zeros set in InitializeComponent and match the defaults Import
            // uses for missing attributes; nonzero periods keep the sine divisions in GetValue
            // finite.
            m_sCycleTime.NumericValue = 5000;
            m_sPeakVariation.NumericValue = 0;
            m_sVariationTime.NumericValue = 20000;
         }


        /// <summary>
        /// Make additional mode (Course-Made-Good) visible
        /// </summary>
        public void EnableCMGmode()
        {
            // Only visibility changes; the radio already sits in groupBox1 with the other two, so
            // checking it still unchecks them.
            CMGradio.Visible = true;
        }

        /// <summary>
        /// Get signal at the specified time.
        /// </summary>
        /// <param name="t">The current time</param>
        /// <param name="dCurrentValue">The generated value</param>
        /// <param name="dOffsetScale">The offset scale factor</param>
        /// <param name="dCurrentVelocity">The velocity of the generated curve, per second</param>
        /// <param name="bUseCMG">True when the course-made-good mode is selected</param>
        public void GetValue(DateTime t,
            out double dCurrentValue,
            out double dOffsetScale,
            out double dCurrentVelocity,
            out bool bUseCMG)
        {
            bUseCMG = false;
            dOffsetScale = m_sOffsetScale.NumericValue;
            // Value and velocity start as NaN and stay NaN in course-made-good mode and when no
            // radio is checked, so only bUseCMG tells those two cases apart.
            dCurrentValue = double.NaN;
            dCurrentVelocity = double.NaN;

            double dCentre = m_sCentre.NumericValue;

            if (FixedRadio.Checked)
            {
                // straightforward.
                dCurrentValue = dCentre;
                dCurrentVelocity = 0;
            }
            else if (SineRadio.Checked)
            {
                // basically -- draw a line y=centre, and put a sine wave on top of it
                // with a constant peak amplitude.
                double dPeak = m_sPeak.NumericValue;
                double dCycleTime = m_sCycleTime.NumericValue;

                double dPeakVariation = m_sPeakVariation.NumericValue;
                double dVariationTime = m_sVariationTime.NumericValue;


                // Elapsed milliseconds since construction. A cycle or variation time of 0 turns
                // the divisions below into infinity or NaN, and both outputs then become NaN even
                // if the matching peak is 0.
                double d = (t - m_t0).TotalMilliseconds;

                // The velocity is the derivative per second: 2π × 1000 / cycle time (ms) times the
                // cosine.
                dCurrentValue = dCentre + dPeak * Math.Sin(d / dCycleTime * 2.0 * Math.PI);
                // Example with centre 0, peak 1 and cycle 5000 ms: at d = 1250 the phase is π/2,
                // so the value is 1 and the velocity is 1 × 2000π / 5000 × cos(π/2) = 0; at d = 0
                // the value is 0 and the velocity is about 1.257 per second.
                dCurrentVelocity = dPeak * 2000.0 * Math.PI / dCycleTime * Math.Cos(d / dCycleTime * 2.0 * Math.PI);

                // second sine wave
                dCurrentValue += dPeakVariation * Math.Sin(d / dVariationTime * 2.0 * Math.PI);
                // The slow wave is added the same way, and with the default variation peak of 0 it
                // adds nothing to either output.
                dCurrentVelocity += dPeakVariation * 2000.0 * Math.PI / dVariationTime * Math.Cos(d / dVariationTime * 2.0 * Math.PI);
            }
            else if (CMGradio.Checked)
            {
                bUseCMG = true;
            }
        }
        
        /// <summary>
        /// Save settings to the XML element
        /// </summary>
        public void Save(XmlElement element, XmlDocument document)
        {
            XMLHelper.SaveAttribute(ref document, ref element, "Centre", m_sCentre.NumericValue);
            XMLHelper.SaveAttribute(ref document, ref element, "OffsetScale", m_sOffsetScale.NumericValue);
            XMLHelper.SaveAttribute(ref document, ref element, "Peak", m_sPeak.NumericValue);
            XMLHelper.SaveAttribute(ref document, ref element, "CycleTime", m_sCycleTime.NumericValue);
            XMLHelper.SaveAttribute(ref document, ref element, "PeakVariation", m_sPeakVariation.NumericValue);
            XMLHelper.SaveAttribute(ref document, ref element, "VariationTime", m_sVariationTime.NumericValue);

            // If no radio is checked, Mode is written empty, and Import then loads it as Fixed.
            string sMode = "";
            if (FixedRadio.Checked) sMode = "Fixed";
            else if (SineRadio.Checked) sMode = "Sine";
            else if (CMGradio.Checked) sMode = "CourseMadeGood";

            XMLHelper.SaveAttribute(ref document, ref element, "Mode", sMode);
        }

        public void Import(XmlElement element, XmlDocument document)
        {
            // Each missing attribute falls back to the same starting value the constructor sets.
            m_sCentre.NumericValue = XMLHelper.LoadAttribute(element, "Centre", 0.0);
            m_sOffsetScale.NumericValue = XMLHelper.LoadAttribute(element, "OffsetScale", 1.0);
            m_sPeak.NumericValue = XMLHelper.LoadAttribute(element, "Peak", 1.0);
            m_sCycleTime.NumericValue = XMLHelper.LoadAttribute(element, "CycleTime", 5000);
            m_sPeakVariation.NumericValue = XMLHelper.LoadAttribute(element, "PeakVariation", 0.0);
            m_sVariationTime.NumericValue = XMLHelper.LoadAttribute(element, "VariationTime", 20000);

            string sMode = XMLHelper.LoadAttribute(element, "Mode", "Fixed");
            // All three radios are reset before the saved mode is applied, so any Mode string
            // other than Sine or CourseMadeGood loads as Fixed; each Checked change raises
            // ModeRadio_CheckedChanged, which updates the enabled boxes.
            FixedRadio.Checked = true;
            SineRadio.Checked = false;
            CMGradio.Checked = false;

            if (sMode == "Sine")
            {
                FixedRadio.Checked = false;
                SineRadio.Checked = true;
            }
            else if (sMode == "CourseMadeGood")
            {

                FixedRadio.Checked = false;
                // This checks the course-made-good radio whether or not EnableCMGmode has made it
                // visible.
                CMGradio.Checked = true;
            }

        }


        #region Properties

        /// <summary>
        /// Control's GroupBox label text
        /// </summary>
        public string LabelText
        {
            get { return groupBox1.Text; }
            set { groupBox1.Text = value; }
        }


        /// <summary>
        /// Units to be displayed for values (e.g. "Mag", "Elev")
        /// </summary>
        public string Units
        {
            get { return m_sUnits; }
            set
            {
                m_sUnits = value;

                // Only the three amplitude unit labels follow Units, while the two time labels
                // keep showing ms.
                units1.Text = value;
                units2.Text = value;
                units3.Text = value;
            }
        }
        private string m_sUnits = "units";
        #endregion
        /// <summary>
        /// Mode changed
        /// </summary>
        private void ModeRadio_CheckedChanged(object sender, EventArgs e)
        {
            // All three radios share this handler, so it runs for both the button being unchecked
            // and the one being checked. It reads the current radio state rather than the sender,
            // so whichever call comes last leaves the boxes matching the checked mode. The offset
            // scale box is never disabled here.
            if (FixedRadio.Checked)
            {
                m_sCentre.Enabled = true;
                m_sPeak.Enabled = false;
                m_sPeakVariation.Enabled = false;
                m_sCycleTime.Enabled = false;
                m_sVariationTime.Enabled = false;
            }
            else if (SineRadio.Checked)
            {
                m_sCentre.Enabled = true;
                m_sPeak.Enabled = true;
                m_sPeakVariation.Enabled = true;
                m_sCycleTime.Enabled = true;
                m_sVariationTime.Enabled = true;
            }
            else if (CMGradio.Checked)
            {
                m_sCentre.Enabled = false;
                m_sPeak.Enabled = false;
                m_sPeakVariation.Enabled = false;
                m_sCycleTime.Enabled = false;
                m_sVariationTime.Enabled = false;
            }
        }

        /// <summary>
        /// Import does not reset this, so loading settings does not restart the sine phase.
        /// </summary>
        private DateTime m_t0;



        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            if( disposing && (components != null) )
            {
                components.Dispose();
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
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.CMGradio = new System.Windows.Forms.RadioButton();
            this.units5 = new System.Windows.Forms.Label();
            this.label9 = new System.Windows.Forms.Label();
            this.ms = new System.Windows.Forms.Label();
            this.label7 = new System.Windows.Forms.Label();
            this.units3 = new System.Windows.Forms.Label();
            this.label5 = new System.Windows.Forms.Label();
            this.units2 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.units1 = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.SineRadio = new System.Windows.Forms.RadioButton();
            this.FixedRadio = new System.Windows.Forms.RadioButton();
            this.label2 = new System.Windows.Forms.Label();
            this.m_sVariationTime = new NullFX.Controls.NumericTextBox();
            this.m_sCycleTime = new NullFX.Controls.NumericTextBox();
            this.m_sPeakVariation = new NullFX.Controls.NumericTextBox();
            this.m_sPeak = new NullFX.Controls.NumericTextBox();
            this.m_sOffsetScale = new NullFX.Controls.NumericTextBox();
            this.m_sCentre = new NullFX.Controls.NumericTextBox();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.CMGradio);
            this.groupBox1.Controls.Add(this.units5);
            this.groupBox1.Controls.Add(this.m_sVariationTime);
            this.groupBox1.Controls.Add(this.label9);
            this.groupBox1.Controls.Add(this.ms);
            this.groupBox1.Controls.Add(this.m_sCycleTime);
            this.groupBox1.Controls.Add(this.label7);
            this.groupBox1.Controls.Add(this.units3);
            this.groupBox1.Controls.Add(this.m_sPeakVariation);
            this.groupBox1.Controls.Add(this.label5);
            this.groupBox1.Controls.Add(this.units2);
            this.groupBox1.Controls.Add(this.m_sPeak);
            this.groupBox1.Controls.Add(this.label3);
            this.groupBox1.Controls.Add(this.units1);
            this.groupBox1.Controls.Add(this.m_sOffsetScale);
            this.groupBox1.Controls.Add(this.label2);
            this.groupBox1.Controls.Add(this.m_sCentre);
            this.groupBox1.Controls.Add(this.label1);
            this.groupBox1.Controls.Add(this.SineRadio);
            this.groupBox1.Controls.Add(this.FixedRadio);
            this.groupBox1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.groupBox1.Location = new System.Drawing.Point(0, 0);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(686, 111);
            this.groupBox1.TabIndex = 1;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "FixedSine";
            // 
            // CMGradio
            // 
            this.CMGradio.AutoSize = true;
            this.CMGradio.Location = new System.Drawing.Point(10, 42);
            this.CMGradio.Name = "CMGradio";
            this.CMGradio.Size = new System.Drawing.Size(117, 17);
            this.CMGradio.TabIndex = 7;
            this.CMGradio.TabStop = true;
            this.CMGradio.Text = "Course Made Good";
            this.CMGradio.UseVisualStyleBackColor = true;
            this.CMGradio.CheckedChanged += new System.EventHandler(this.ModeRadio_CheckedChanged);
            // 
            // units5
            // 
            this.units5.AutoSize = true;
            this.units5.Location = new System.Drawing.Point(591, 79);
            this.units5.Name = "units5";
            this.units5.Size = new System.Drawing.Size(20, 13);
            this.units5.TabIndex = 16;
            this.units5.Text = "ms";
            // 
            // label9
            // 
            this.label9.AutoSize = true;
            this.label9.Location = new System.Drawing.Point(405, 79);
            this.label9.Name = "label9";
            this.label9.Size = new System.Drawing.Size(74, 13);
            this.label9.TabIndex = 14;
            this.label9.Text = "Variation Time";
            // 
            // ms
            // 
            this.ms.AutoSize = true;
            this.ms.Location = new System.Drawing.Point(591, 52);
            this.ms.Name = "ms";
            this.ms.Size = new System.Drawing.Size(20, 13);
            this.ms.TabIndex = 13;
            this.ms.Text = "ms";
            // 
            // label7
            // 
            this.label7.AutoSize = true;
            this.label7.Location = new System.Drawing.Point(420, 52);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(59, 13);
            this.label7.TabIndex = 11;
            this.label7.Text = "Cycle Time";
            // 
            // units3
            // 
            this.units3.AutoSize = true;
            this.units3.Location = new System.Drawing.Point(336, 78);
            this.units3.Name = "units3";
            this.units3.Size = new System.Drawing.Size(29, 13);
            this.units3.TabIndex = 10;
            this.units3.Text = "units";
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(148, 79);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(76, 13);
            this.label5.TabIndex = 8;
            this.label5.Text = "Peak Variation";
            // 
            // units2
            // 
            this.units2.AutoSize = true;
            this.units2.Location = new System.Drawing.Point(336, 52);
            this.units2.Name = "units2";
            this.units2.Size = new System.Drawing.Size(29, 13);
            this.units2.TabIndex = 7;
            this.units2.Text = "units";
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(192, 52);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(32, 13);
            this.label3.TabIndex = 5;
            this.label3.Text = "Peak";
            // 
            // units1
            // 
            this.units1.AutoSize = true;
            this.units1.Location = new System.Drawing.Point(336, 23);
            this.units1.Name = "units1";
            this.units1.Size = new System.Drawing.Size(29, 13);
            this.units1.TabIndex = 4;
            this.units1.Text = "units";
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(186, 23);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(38, 13);
            this.label1.TabIndex = 2;
            this.label1.Text = "Centre";
            // 
            // SineRadio
            // 
            this.SineRadio.AutoSize = true;
            this.SineRadio.Location = new System.Drawing.Point(66, 19);
            this.SineRadio.Name = "SineRadio";
            this.SineRadio.Size = new System.Drawing.Size(73, 17);
            this.SineRadio.TabIndex = 1;
            this.SineRadio.TabStop = true;
            this.SineRadio.Text = "Sinusoidal";
            this.SineRadio.UseVisualStyleBackColor = true;
            this.SineRadio.CheckedChanged += new System.EventHandler(this.ModeRadio_CheckedChanged);
            // 
            // FixedRadio
            // 
            this.FixedRadio.AutoSize = true;
            this.FixedRadio.Location = new System.Drawing.Point(10, 19);
            this.FixedRadio.Name = "FixedRadio";
            this.FixedRadio.Size = new System.Drawing.Size(50, 17);
            this.FixedRadio.TabIndex = 0;
            this.FixedRadio.TabStop = true;
            this.FixedRadio.Text = "Fixed";
            this.FixedRadio.UseVisualStyleBackColor = true;
            this.FixedRadio.CheckedChanged += new System.EventHandler(this.ModeRadio_CheckedChanged);
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(381, 23);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(98, 13);
            this.label2.TabIndex = 2;
            this.label2.Text = "Offset Scale Factor";
            this.label2.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // m_sVariationTime
            // 
            this.m_sVariationTime.AllowDecimals = true;
            this.m_sVariationTime.AllowNegative = true;
            this.m_sVariationTime.Location = new System.Drawing.Point(485, 76);
            this.m_sVariationTime.Name = "m_sVariationTime";
            this.m_sVariationTime.NumericValue = 0D;
            this.m_sVariationTime.Size = new System.Drawing.Size(100, 20);
            this.m_sVariationTime.TabIndex = 6;
            this.m_sVariationTime.Text = "0";
            this.m_sVariationTime.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            // 
            // m_sCycleTime
            // 
            this.m_sCycleTime.AllowDecimals = true;
            this.m_sCycleTime.AllowNegative = true;
            this.m_sCycleTime.Location = new System.Drawing.Point(485, 49);
            this.m_sCycleTime.Name = "m_sCycleTime";
            this.m_sCycleTime.NumericValue = 0D;
            this.m_sCycleTime.Size = new System.Drawing.Size(100, 20);
            this.m_sCycleTime.TabIndex = 5;
            this.m_sCycleTime.Text = "0";
            this.m_sCycleTime.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            // 
            // m_sPeakVariation
            // 
            this.m_sPeakVariation.AllowDecimals = true;
            this.m_sPeakVariation.AllowNegative = true;
            this.m_sPeakVariation.Location = new System.Drawing.Point(230, 75);
            this.m_sPeakVariation.Name = "m_sPeakVariation";
            this.m_sPeakVariation.NumericValue = 0D;
            this.m_sPeakVariation.Size = new System.Drawing.Size(100, 20);
            this.m_sPeakVariation.TabIndex = 4;
            this.m_sPeakVariation.Text = "0";
            this.m_sPeakVariation.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            // 
            // m_sPeak
            // 
            this.m_sPeak.AllowDecimals = true;
            this.m_sPeak.AllowNegative = true;
            this.m_sPeak.Location = new System.Drawing.Point(230, 49);
            this.m_sPeak.Name = "m_sPeak";
            this.m_sPeak.NumericValue = 0D;
            this.m_sPeak.Size = new System.Drawing.Size(100, 20);
            this.m_sPeak.TabIndex = 3;
            this.m_sPeak.Text = "0";
            this.m_sPeak.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            // 
            // m_sOffsetScale
            // 
            this.m_sOffsetScale.AllowDecimals = true;
            this.m_sOffsetScale.AllowNegative = true;
            this.m_sOffsetScale.Location = new System.Drawing.Point(485, 20);
            this.m_sOffsetScale.Name = "m_sOffsetScale";
            this.m_sOffsetScale.NumericValue = 0D;
            this.m_sOffsetScale.Size = new System.Drawing.Size(100, 20);
            this.m_sOffsetScale.TabIndex = 2;
            this.m_sOffsetScale.Text = "1";
            this.m_sOffsetScale.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            // 
            // m_sCentre
            // 
            this.m_sCentre.AllowDecimals = true;
            this.m_sCentre.AllowNegative = true;
            this.m_sCentre.Location = new System.Drawing.Point(230, 20);
            this.m_sCentre.Name = "m_sCentre";
            this.m_sCentre.NumericValue = 0D;
            this.m_sCentre.Size = new System.Drawing.Size(100, 20);
            this.m_sCentre.TabIndex = 2;
            this.m_sCentre.Text = "0";
            this.m_sCentre.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            // 
            // FixedSine
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.groupBox1);
            this.Name = "FixedSine";
            this.Size = new System.Drawing.Size(686, 111);
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.ResumeLayout(false);

        }
        #endregion

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.RadioButton SineRadio;
        private System.Windows.Forms.RadioButton FixedRadio;
        private System.Windows.Forms.Label units1;
        private NullFX.Controls.NumericTextBox m_sCentre;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label units5;
        private NullFX.Controls.NumericTextBox m_sVariationTime;
        private System.Windows.Forms.Label label9;
        private System.Windows.Forms.Label ms;
        private NullFX.Controls.NumericTextBox m_sCycleTime;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.Label units3;
        private NullFX.Controls.NumericTextBox m_sPeakVariation;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.Label units2;
        private NullFX.Controls.NumericTextBox m_sPeak;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.RadioButton CMGradio;
        /// <summary>
        /// GetValue passes this value out unchanged in every mode, and it plays no part in the
        /// computed value or velocity.
        /// </summary>
        private NullFX.Controls.NumericTextBox m_sOffsetScale;
        private System.Windows.Forms.Label label2;
    }
}
