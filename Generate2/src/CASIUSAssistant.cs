/*
 * Turns a choice among ten radio buttons (Centre, North, East, South or West, each with heading +0
 * or +180), plus a radius and an angular offset, into X, Y and heading offsets stored on the
 * simulation. Each point handler sets a unit direction and a heading in three private fields, then
 * calls ReCalculate, which scales the direction by the radius, rotates it by the angle and writes
 * the three results. Radius and angle are read from their text boxes only when Apply is pressed,
 * which stores them on the simulation and recomputes. Closing by the user hides the form rather
 * than destroying it, so the instance and its selection persist. Enabling LSITL disables the five
 * +180 options and forces Centre +0.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Generate2
{
    /// <summary>
    /// Dialog that converts a chosen cardinal point, radius and angular offset into position and
    /// heading offsets written to the simulation.
    /// </summary>
    internal class CASIUSAssistant : Form
    {
        /// <summary>
        /// Container for designer components. Dispose releases it when it is not null.
        /// </summary>
        private System.ComponentModel.IContainer components;
        /// <summary>
        /// Simulation the dialog reads its starting radius and angle from and writes every offset
        /// to. It is set once in the constructor and used by each handler through ReCalculate.
        /// </summary>
        private Simulation m_sim;
        /// <summary>
        /// Radius last applied, in metres as the form's label shows. It scales the unit direction
        /// in ReCalculate. Text box edits do not reach it until Apply.
        /// </summary>
        private double m_dRadius;
        /// <summary>
        /// Angular offset last applied, in degrees. ReCalculate converts it to radians before
        /// rotating.
        /// </summary>
        private double m_dAngularOffset;

        public double Radius
        {
            set
            {
                m_dRadius = value;
                // Only the text box follows. The simulation is not updated until Apply.
                RadiusTextBox.Text = m_dRadius.ToString();
            }
            get
            {
                return m_dRadius;
            }
        }

        /// <summary>
        /// Like Radius, the setter only mirrors the value into its text box. It neither
        /// recalculates nor writes to the simulation.
        /// </summary>
        public double AngularOffset
        {
            set
            {
                m_dAngularOffset = value;
                AngularOffsetTextBox.Text = m_dAngularOffset.ToString();
            }
            get
            {
                return m_dAngularOffset;
            }
        }

        public CASIUSAssistant(Simulation sim)
        {
            // Must run first, because the Radius and AngularOffset setters below write to text
            // boxes it creates.
            InitializeComponent();

            m_sim = sim;
            // Starting values come from the simulation and overwrite the designer defaults of 100
            // and 0 in the text boxes.
            Radius = m_sim.CASIUSRadius;
            AngularOffset = m_sim.CASIUSOffsetAngle;
            // Designer code leaves every point unchecked. Checking Centre here raises its handler,
            // which writes zero offsets to the simulation. m_sim and both values must already be
            // set by then.
            CardinalC0.Checked = true;
        }

        private void ApplyButton_Click(object sender, EventArgs e)
        {
            // Recheck values. Both are parsed before either is kept, so a refused entry leaves
            // the applied radius and angle in place.
            double dRadius, dAngularOffset;
            // TryParse with no format arguments uses the current culture, so the decimal separator
            // follows the user's settings.
            if (!double.TryParse(RadiusTextBox.Text, out dRadius))
            {
                MessageBox.Show("Invalid value for Radius", "Error");
                return;
            }

            if (!double.TryParse(AngularOffsetTextBox.Text, out dAngularOffset))
            {
                MessageBox.Show("Invalid value for Angular Offset", "Error");
                return;
            }
            m_dRadius = dRadius;
            m_dAngularOffset = dAngularOffset;
            
            // The constructor reads these back, so a dialog built later starts from the applied
            // values.
            m_sim.CASIUSRadius = m_dRadius;
            m_sim.CASIUSOffsetAngle = m_dAngularOffset;
            // Without this, the simulation keeps offsets built from the old radius and angle until
            // another point is chosen.
            ReCalculate();
        }

        private void CardinalC0_CheckedChanged(object sender, EventArgs e)
        {
            // CheckedChanged fires for the button losing the check as well. This test lets only
            // the newly selected point recalculate.
            if (CardinalC0.Checked)
            {
                d_InternalX = 0;
                d_InternalY = 0;
                d_InternalHeading = 0;
                ReCalculate();
            }

        }

        /// <summary>
        /// Centre with heading 180. The position offsets stay zero whatever the radius and angle,
        /// so only the heading differs from Centre +0.
        /// </summary>
        private void CardinalC180_CheckedChanged(object sender, EventArgs e)
        {
            if (CardinalC180.Checked)
            {
                d_InternalX = 0;
                d_InternalY = 0;
                d_InternalHeading = 180;
                ReCalculate();
            }

        }

        /// <summary>
        /// North is +Y, so ReCalculate gives (0, radius) before rotation.
        /// </summary>
        private void CardinalN0_CheckedChanged(object sender, EventArgs e)
        {
            if (CardinalN0.Checked)
            {
                d_InternalX = 0;
                d_InternalY = 1;
                d_InternalHeading = 0;
                ReCalculate();
            }

        }

        private void CardinalN180_CheckedChanged(object sender, EventArgs e)
        {
            if (CardinalN180.Checked)
            {
                d_InternalX = 0;
                d_InternalY = 1;
                d_InternalHeading = 180;
                ReCalculate();
            }

        }

        /// <summary>
        /// East is +X.
        /// </summary>
        private void CardinalE0_CheckedChanged(object sender, EventArgs e)
        {
            if (CardinalE0.Checked)
            {
                d_InternalX = 1;
                d_InternalY = 0;
                d_InternalHeading = 0;
                ReCalculate();
            }

        }

        private void CardinalE180_CheckedChanged(object sender, EventArgs e)
        {
            if (CardinalE180.Checked)
            {
                d_InternalX = 1;
                d_InternalY = 0;
                d_InternalHeading = 180;
                ReCalculate();
            }

        }

        /// <summary>
        /// South is -Y.
        /// </summary>
        private void CardinalS0_CheckedChanged(object sender, EventArgs e)
        {
            if (CardinalS0.Checked)
            {
                d_InternalX = 0;
                d_InternalY = -1;
                d_InternalHeading = 0;
                ReCalculate();
            }

        }

        private void CardinalS180_CheckedChanged(object sender, EventArgs e)
        {
            if (CardinalS180.Checked)
            {
                d_InternalX = 0;
                d_InternalY = -1;
                d_InternalHeading = 180;
                ReCalculate();
            }

        }

        /// <summary>
        /// West is -X.
        /// </summary>
        private void CardinalW0_CheckedChanged(object sender, EventArgs e)
        {
            if (CardinalW0.Checked)
            {
                d_InternalX = -1;
                d_InternalY = 0;
                d_InternalHeading = 0;
                ReCalculate();
            }

        }

        private void CardinalW180_CheckedChanged(object sender, EventArgs e)
        {
            if (CardinalW180.Checked)
            {
                d_InternalX = -1;
                d_InternalY = 0;
                d_InternalHeading = 180;
                ReCalculate();
            }

        }

        /// <summary>
        /// Pushes offsets for the current selection into the simulation. It must run again after
        /// any change of radius, offset or point.
        /// </summary>
        private void ReCalculate()
        {
            // The unit direction (-1, 0 or 1 per axis) is scaled by the radius, so East at radius
            // 100 gives (100, 0) before rotation.
            double x = d_InternalX * m_dRadius; // Without angular rotation
            double y = d_InternalY * m_dRadius; // Without angular rotation

            // Degrees to radians, so 90 becomes π/2.
            double offsetAngle = m_dAngularOffset * Math.PI / 180;
            // Computed once and shared by both output lines.
            double sin = Math.Sin(offsetAngle);
            double cos = Math.Cos(offsetAngle);

            // Rotates by the offset angle. With East, radius 100 and 90°, sin is 1 and cos is
            // about 0, so the offsets are (0, -100): a positive angle turns East towards South.
            m_sim.dCASIUSOffsetX = x * cos + y * sin;
            // With North, radius 100 and 90°, X is 100 × 1 and Y is 100 × cos ≈ 0, so North turns
            // to East. This matches the turn shown above for East.
            m_sim.dCASIUSOffsetY = -x * sin + y * cos;
            // The heading is passed through unrotated. It is only ever 0 or 180 from the chosen
            // point, and the angular offset is not added to it.
            m_sim.dCASIUSOffsetHeading = d_InternalHeading;
        }

        /// <summary>
        /// Other close reasons, such as the owner or the application closing, let the close go
        /// ahead.
        /// </summary>
        private void CASIUSAssistant_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Cancel only on user closing
            if (e.CloseReason == CloseReason.UserClosing)
            {
                // Cancelling and hiding keeps this instance, its fields and its selection, so
                // showing it again resumes where it was.
                e.Cancel = true;
                Hide();
            }
        }

        /// <summary>
        /// Public field backing EnableLSITL. Writing it directly skips the control updates in the
        /// setter.
        /// </summary>
        public bool bEnableLSITL;
        public bool EnableLSITL
        {
            get 
            { 
                return bEnableLSITL; 
            }
            set
            {
                // Acts only on a real change, so setting the same value again leaves the selection
                // alone.
                if (bEnableLSITL != value)
                {
                    // Disabling a +180 button does not uncheck it. Checking Centre +0 below moves
                    // the selection off it and writes zero offsets through its handler.
                    bEnableLSITL = value;
                    
                    // Only the +180 options are disabled. The five +0 points stay selectable.
                    CardinalC180.Enabled = !bEnableLSITL;
                    CardinalN180.Enabled = !bEnableLSITL;
                    CardinalE180.Enabled = !bEnableLSITL;
                    CardinalS180.Enabled = !bEnableLSITL;
                    CardinalW180.Enabled = !bEnableLSITL;

                    // Reset back to 0 heading if LSITL is enabled
                    if (bEnableLSITL)
                        CardinalC0.Checked = true;
                }
            }
        }

        /// <summary>
        /// Unit direction per axis (-1, 0 or 1) and heading (0 or 180) of the selected point. The
        /// CheckedChanged handlers set them and ReCalculate reads them.
        /// </summary>
        private double d_InternalX = 0;
        private double d_InternalY = 0;
        private double d_InternalHeading = 0;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Dispose(false) comes from finalisation, where managed objects must not be touched,
            // so components are released only when disposing.
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            // The base class releases the form's window and its child controls.
            base.Dispose(disposing);
        }

        // NOTE: The following procedure is required by the Windows Forms Designer.
        // It can be modified using the Windows Forms Designer.  
        // Do not modify it using the code editor.
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CASIUSAssistant));
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.ApplyButton = new System.Windows.Forms.Button();
            this.label4 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.AngularOffsetTextBox = new System.Windows.Forms.TextBox();
            this.RadiusTextBox = new System.Windows.Forms.TextBox();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.CardinalW180 = new System.Windows.Forms.RadioButton();
            this.CardinalW0 = new System.Windows.Forms.RadioButton();
            this.CardinalS180 = new System.Windows.Forms.RadioButton();
            this.CardinalS0 = new System.Windows.Forms.RadioButton();
            this.CardinalE180 = new System.Windows.Forms.RadioButton();
            this.CardinalE0 = new System.Windows.Forms.RadioButton();
            this.CardinalN180 = new System.Windows.Forms.RadioButton();
            this.CardinalN0 = new System.Windows.Forms.RadioButton();
            this.CardinalC180 = new System.Windows.Forms.RadioButton();
            this.CardinalC0 = new System.Windows.Forms.RadioButton();
            this.groupBox1.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.ApplyButton);
            this.groupBox1.Controls.Add(this.label4);
            this.groupBox1.Controls.Add(this.label3);
            this.groupBox1.Controls.Add(this.label2);
            this.groupBox1.Controls.Add(this.label1);
            this.groupBox1.Controls.Add(this.AngularOffsetTextBox);
            this.groupBox1.Controls.Add(this.RadiusTextBox);
            this.groupBox1.Location = new System.Drawing.Point(7, 9);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(162, 109);
            this.groupBox1.TabIndex = 0;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Setup Cardinal Point Positions";
            // 
            // ApplyButton
            // 
            this.ApplyButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.ApplyButton.Location = new System.Drawing.Point(59, 76);
            this.ApplyButton.Name = "ApplyButton";
            this.ApplyButton.Size = new System.Drawing.Size(76, 21);
            this.ApplyButton.TabIndex = 6;
            this.ApplyButton.Text = "Apply";
            this.ApplyButton.UseVisualStyleBackColor = true;
            this.ApplyButton.Click += new System.EventHandler(this.ApplyButton_Click);
            // 
            // label4
            // 
            this.label4.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(134, 53);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(11, 13);
            this.label4.TabIndex = 5;
            this.label4.Text = "°";
            // 
            // label3
            // 
            this.label3.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(134, 27);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(15, 13);
            this.label3.TabIndex = 4;
            this.label3.Text = "m";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(9, 52);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(74, 13);
            this.label2.TabIndex = 3;
            this.label2.Text = "Angular Offset";
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(43, 27);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(40, 13);
            this.label1.TabIndex = 2;
            this.label1.Text = "Radius";
            // 
            // AngularOffsetTextBox
            // 
            this.AngularOffsetTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.AngularOffsetTextBox.Location = new System.Drawing.Point(86, 50);
            this.AngularOffsetTextBox.MaxLength = 10;
            this.AngularOffsetTextBox.Name = "AngularOffsetTextBox";
            this.AngularOffsetTextBox.Size = new System.Drawing.Size(48, 20);
            this.AngularOffsetTextBox.TabIndex = 1;
            this.AngularOffsetTextBox.Text = "0";
            // 
            // RadiusTextBox
            // 
            this.RadiusTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.RadiusTextBox.Location = new System.Drawing.Point(86, 24);
            this.RadiusTextBox.MaxLength = 10;
            this.RadiusTextBox.Name = "RadiusTextBox";
            this.RadiusTextBox.Size = new System.Drawing.Size(48, 20);
            this.RadiusTextBox.TabIndex = 0;
            this.RadiusTextBox.Text = "100";
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.CardinalW180);
            this.groupBox2.Controls.Add(this.CardinalW0);
            this.groupBox2.Controls.Add(this.CardinalS180);
            this.groupBox2.Controls.Add(this.CardinalS0);
            this.groupBox2.Controls.Add(this.CardinalE180);
            this.groupBox2.Controls.Add(this.CardinalE0);
            this.groupBox2.Controls.Add(this.CardinalN180);
            this.groupBox2.Controls.Add(this.CardinalN0);
            this.groupBox2.Controls.Add(this.CardinalC180);
            this.groupBox2.Controls.Add(this.CardinalC0);
            this.groupBox2.Location = new System.Drawing.Point(7, 129);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new System.Drawing.Size(162, 252);
            this.groupBox2.TabIndex = 1;
            this.groupBox2.TabStop = false;
            this.groupBox2.Text = "Cardinal Points";
            // 
            // CardinalW180
            // 
            this.CardinalW180.AutoSize = true;
            this.CardinalW180.Location = new System.Drawing.Point(20, 226);
            this.CardinalW180.Name = "CardinalW180";
            this.CardinalW180.Size = new System.Drawing.Size(131, 17);
            this.CardinalW180.TabIndex = 9;
            this.CardinalW180.TabStop = true;
            this.CardinalW180.Text = "West / Heading + 180";
            this.CardinalW180.UseVisualStyleBackColor = true;
            this.CardinalW180.CheckedChanged += new System.EventHandler(this.CardinalW180_CheckedChanged);
            // 
            // CardinalW0
            // 
            this.CardinalW0.AutoSize = true;
            this.CardinalW0.Location = new System.Drawing.Point(20, 203);
            this.CardinalW0.Name = "CardinalW0";
            this.CardinalW0.Size = new System.Drawing.Size(119, 17);
            this.CardinalW0.TabIndex = 8;
            this.CardinalW0.TabStop = true;
            this.CardinalW0.Text = "West / Heading + 0";
            this.CardinalW0.UseVisualStyleBackColor = true;
            this.CardinalW0.CheckedChanged += new System.EventHandler(this.CardinalW0_CheckedChanged);
            // 
            // CardinalS180
            // 
            this.CardinalS180.AutoSize = true;
            this.CardinalS180.Location = new System.Drawing.Point(20, 180);
            this.CardinalS180.Name = "CardinalS180";
            this.CardinalS180.Size = new System.Drawing.Size(134, 17);
            this.CardinalS180.TabIndex = 7;
            this.CardinalS180.TabStop = true;
            this.CardinalS180.Text = "South / Heading + 180";
            this.CardinalS180.UseVisualStyleBackColor = true;
            this.CardinalS180.CheckedChanged += new System.EventHandler(this.CardinalS180_CheckedChanged);
            // 
            // CardinalS0
            // 
            this.CardinalS0.AutoSize = true;
            this.CardinalS0.Location = new System.Drawing.Point(20, 157);
            this.CardinalS0.Name = "CardinalS0";
            this.CardinalS0.Size = new System.Drawing.Size(122, 17);
            this.CardinalS0.TabIndex = 6;
            this.CardinalS0.TabStop = true;
            this.CardinalS0.Text = "South / Heading + 0";
            this.CardinalS0.UseVisualStyleBackColor = true;
            this.CardinalS0.CheckedChanged += new System.EventHandler(this.CardinalS0_CheckedChanged);
            // 
            // CardinalE180
            // 
            this.CardinalE180.AutoSize = true;
            this.CardinalE180.Location = new System.Drawing.Point(20, 134);
            this.CardinalE180.Name = "CardinalE180";
            this.CardinalE180.Size = new System.Drawing.Size(127, 17);
            this.CardinalE180.TabIndex = 5;
            this.CardinalE180.TabStop = true;
            this.CardinalE180.Text = "East / Heading + 180";
            this.CardinalE180.UseVisualStyleBackColor = true;
            this.CardinalE180.CheckedChanged += new System.EventHandler(this.CardinalE180_CheckedChanged);
            // 
            // CardinalE0
            // 
            this.CardinalE0.AutoSize = true;
            this.CardinalE0.Location = new System.Drawing.Point(20, 111);
            this.CardinalE0.Name = "CardinalE0";
            this.CardinalE0.Size = new System.Drawing.Size(115, 17);
            this.CardinalE0.TabIndex = 4;
            this.CardinalE0.TabStop = true;
            this.CardinalE0.Text = "East / Heading + 0";
            this.CardinalE0.UseVisualStyleBackColor = true;
            this.CardinalE0.CheckedChanged += new System.EventHandler(this.CardinalE0_CheckedChanged);
            // 
            // CardinalN180
            // 
            this.CardinalN180.AutoSize = true;
            this.CardinalN180.Location = new System.Drawing.Point(20, 88);
            this.CardinalN180.Name = "CardinalN180";
            this.CardinalN180.Size = new System.Drawing.Size(132, 17);
            this.CardinalN180.TabIndex = 3;
            this.CardinalN180.TabStop = true;
            this.CardinalN180.Text = "North / Heading + 180";
            this.CardinalN180.UseVisualStyleBackColor = true;
            this.CardinalN180.CheckedChanged += new System.EventHandler(this.CardinalN180_CheckedChanged);
            // 
            // CardinalN0
            // 
            this.CardinalN0.AutoSize = true;
            this.CardinalN0.Location = new System.Drawing.Point(20, 65);
            this.CardinalN0.Name = "CardinalN0";
            this.CardinalN0.Size = new System.Drawing.Size(120, 17);
            this.CardinalN0.TabIndex = 2;
            this.CardinalN0.TabStop = true;
            this.CardinalN0.Text = "North / Heading + 0";
            this.CardinalN0.UseVisualStyleBackColor = true;
            this.CardinalN0.CheckedChanged += new System.EventHandler(this.CardinalN0_CheckedChanged);
            // 
            // CardinalC180
            // 
            this.CardinalC180.AutoSize = true;
            this.CardinalC180.Location = new System.Drawing.Point(20, 42);
            this.CardinalC180.Name = "CardinalC180";
            this.CardinalC180.Size = new System.Drawing.Size(137, 17);
            this.CardinalC180.TabIndex = 1;
            this.CardinalC180.TabStop = true;
            this.CardinalC180.Text = "Centre / Heading + 180";
            this.CardinalC180.UseVisualStyleBackColor = true;
            this.CardinalC180.CheckedChanged += new System.EventHandler(this.CardinalC180_CheckedChanged);
            // 
            // CardinalC0
            // 
            this.CardinalC0.AutoSize = true;
            this.CardinalC0.Location = new System.Drawing.Point(20, 19);
            this.CardinalC0.Name = "CardinalC0";
            this.CardinalC0.Size = new System.Drawing.Size(125, 17);
            this.CardinalC0.TabIndex = 0;
            this.CardinalC0.TabStop = true;
            this.CardinalC0.Text = "Centre / Heading + 0";
            this.CardinalC0.UseVisualStyleBackColor = true;
            this.CardinalC0.CheckedChanged += new System.EventHandler(this.CardinalC0_CheckedChanged);
            // 
            // CASIUSAssistant
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(177, 390);
            this.Controls.Add(this.groupBox2);
            this.Controls.Add(this.groupBox1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "CASIUSAssistant";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "CASIUS Assistant";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.CASIUSAssistant_FormClosing);
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            this.ResumeLayout(false);

        }
        /// <summary>
        /// Controls created in InitializeComponent. They are null until it runs, which is why the
        /// constructor calls it before touching any of them.
        /// </summary>
        private GroupBox groupBox1;
        private Label label2;
        private Label label1;
        private TextBox AngularOffsetTextBox;
        private TextBox RadiusTextBox;
        private GroupBox groupBox2;
        private RadioButton CardinalC0;
        private RadioButton CardinalC180;
        private RadioButton CardinalN180;
        private RadioButton CardinalN0;
        private RadioButton CardinalW180;
        private RadioButton CardinalW0;
        private RadioButton CardinalS180;
        private RadioButton CardinalS0;
        private RadioButton CardinalE180;
        private RadioButton CardinalE0;
        private Label label4;
        private Label label3;
        private Button ApplyButton;
    }
}
