/*
 * Edits four numbers held on the TelegramSettings passed to the constructor: the position major,
 * minor and direction, and the depth standard deviation. The constructor copies the current values
 * into text boxes. drawCircle redraws an ellipse preview when the form is shown, on every Paint,
 * and whenever the major, minor or direction text changes; depth plays no part in it. btnOK_Click
 * parses the boxes, and it relies on drawCircle having coloured the minor box red to reject a
 * minor larger than the major.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace Generate2
{
    /// <summary>
    /// Dialog that edits the XPOS ellipse (major, minor, direction) and the depth standard
    /// deviation on the shared TelegramSettings, with a live preview of the ellipse.
    /// </summary>
    public class TelegramSettingsXPOS : Form
    {
        // members
        private TelegramSettings m_telegramSettings;
        /// <summary>
        /// Set afresh by each drawCircle call and disposed at its end, so it holds no surface
        /// between calls.
        /// </summary>
        private Graphics m_graphics;

        // UX
        private Pen penThick = new Pen(Color.Black, 2f);
        /// <summary>
        /// The thick pen draws the ellipse and its major axis, the thin pen the minor axis.
        /// </summary>
        private Pen penThin = new Pen(Color.Black, 1f);
        private IContainer components;
        private Button btnOK;
        private Label label1;
        private Label label2;
        private TextBox txtbxXPOSMajor;
        private TextBox txtbxXPOSDir;
        private Label lblMetres;
        private Label lblDegrees;
        private Label label3;
        private TextBox txtbxXPOSMinor;
        private Label label4;
        private Panel panel1;
        private Label label5;
        private TextBox txtbxDepthSD;
        private Label label6;

        // constructor
        public TelegramSettingsXPOS(TelegramSettings telegramSettings)
        {
            InitializeComponent();
            // Each Text assignment below raises TextChanged and so runs drawCircle while the later
            // boxes are still empty; the FormatException this causes is caught there and only
            // clears the surface.
            m_telegramSettings = telegramSettings;
            txtbxXPOSMajor.Text = m_telegramSettings.XPOSMajor.ToString();
            txtbxXPOSMinor.Text = m_telegramSettings.XPOSMinor.ToString();
            txtbxXPOSDir.Text = m_telegramSettings.XPOSDir.ToString();
            txtbxDepthSD.Text = m_telegramSettings.XDEPTHSD.ToString();
        }

        // Methods of Form
        private void TelegramSettingsXPOS_Shown(object sender, EventArgs e)
        {
            // First drawing once the window is on screen, since the constructor's calls cannot
            // draw a full ellipse.
            drawCircle();
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            string err = "";

            double majordb;
            if (double.TryParse(txtbxXPOSMajor.Text, out majordb))
            {
                m_telegramSettings.XPOSMajor = majordb;
            }
            else
            {
                err += "Invalid value for Position Quality Major" + Environment.NewLine;
            }

            double minordb;
            // A minor that parses is still rejected while drawCircle has it marked red, that is
            // while it exceeds the major.
            if (txtbxXPOSMinor.ForeColor != Color.Red && double.TryParse(txtbxXPOSMinor.Text, out minordb))
            {
                m_telegramSettings.XPOSMinor = minordb;
            }
            else
            {
                err += "Invalid value for Position Quality Minor" + Environment.NewLine;
            }

            // doubleValue is reused for the direction and then the depth, and each value is stored
            // straight after its own parse.
            double doubleValue;
            if (double.TryParse(txtbxXPOSDir.Text, out doubleValue))
            {
                m_telegramSettings.XPOSDir = doubleValue;
            }
            else
            {
                err += "Invalid value for Position Major Direction" + Environment.NewLine;
            }

            if (double.TryParse(txtbxDepthSD.Text, out doubleValue))
            {
                m_telegramSettings.XDEPTHSD = doubleValue;
            }
            else
            {
                err += "Invalid value for Depth Standard Deviation" + Environment.NewLine;
            }

            // Valid fields are already stored even when another field fails; the dialog stays open
            // only so the failed ones can be corrected.
            if (err == "")
            {
                Close();
            }
            else
            {
                // Each failed field adds its own line, so one box lists every field that is still
                // wrong.
                MessageBox.Show(err, "Error");
            }
        }

        private void txtbxXPOSMajor_TextChanged(object sender, EventArgs e)
        {
            drawCircle();
        }

        private void txtbxXPOSMinor_TextChanged(object sender, EventArgs e)
        {
            drawCircle();
        }

        private void txtbxXPOSDir_TextChanged(object sender, EventArgs e)
        {
            drawCircle();
        }

        /// <summary>
        /// Each call gets its own Graphics from CreateGraphics, and the finally block disposes it
        /// on every exit, including both early returns and a caught parse error.
        /// </summary>
        private void drawCircle()
        {
            // Draws straight onto the form; panel1 is hidden and only supplies the rectangle the
            // ellipse is centred and scaled in.
            m_graphics = CreateGraphics();

            // switch on anti-aliasing
            m_graphics.SmoothingMode = SmoothingMode.AntiAlias;
            try
            {
                // Parsed as btnOK_Click parses them; a value too large for a float becomes infinity.
                float xposMajor = (float)double.Parse(txtbxXPOSMajor.Text);
                // With major 5 and minor 6 the minor box turns red and nothing is redrawn until
                // the minor is brought back to 5 or less.
                float xposMinor = (float)double.Parse(txtbxXPOSMinor.Text);

                // The previous drawing stays in place; btnOK_Click checks this red colour.
                if (xposMinor > xposMajor)
                {
                    txtbxXPOSMinor.ForeColor = Color.Red;
                    return;
                }
                else
                {
                    txtbxXPOSMinor.ForeColor = Color.Black;
                }

                // The largest axis fills 90% of the panel's shorter side, e.g. a 72x72 panel and
                // major 10 give scale 6.48, so the major is drawn 64.8 px wide.
                float scale = (float)(Math.Min(panel1.Width, panel1.Height) / Math.Max(xposMajor, xposMinor)) * 0.9f;

                xposMajor = xposMajor * scale;
                // Both axes share one scale, so their ratio is kept: major 10 and minor 5 with
                // scale 6.48 give 64.8 and 32.4 px.
                xposMinor = xposMinor * scale;
                // A zero or infinite major leaves sizes of NaN, which GDI+ cannot draw.
                if (float.IsNaN(xposMajor))
                {
                    m_graphics.Clear(BackColor);
                    return;
                }
                // The direction is parsed only after the size checks pass; text that is no number
                // lands in the FormatException handler and clears the preview.
                float xposDir = float.Parse(txtbxXPOSDir.Text);
                // Moves the origin to the hidden panel's centre, so at its designer size of 72x72
                // at (231, 6) the ellipse is centred on (267, 42).
                m_graphics.TranslateTransform(panel1.Left + (panel1.Width / 2), panel1.Top + (panel1.Height / 2));
                // Positive GDI+ angles turn clockwise on screen, so the negation turns the major
                // axis counter-clockwise from horizontal by the given degrees.
                m_graphics.RotateTransform(-xposDir);
                // Clear is not affected by the transform and wipes the previous ellipse from the
                // whole form surface.
                m_graphics.Clear(BackColor);
                // The ellipse is centred on the origin, with its width along the rotated x axis
                // and its height along the rotated y axis.
                m_graphics.DrawEllipse(penThick, -(xposMajor / 2f), -(xposMinor / 2f), xposMajor, xposMinor);
                // The thick line along the rotated x axis marks the major axis, end to end across
                // the ellipse.
                m_graphics.DrawLine(penThick, xposMajor / 2f, 0, -(xposMajor / 2f), 0);
                // The thin line along the rotated y axis marks the minor axis.
                m_graphics.DrawLine(penThin, 0, xposMinor / 2f, 0, -(xposMinor / 2f));
            }
            // A number too large for a double clears the drawing as text that is no number does;
            // btnOK_Click refuses both.
            catch (Exception ex) when (ex is FormatException || ex is OverflowException)
            {
                // Any value that is no number leaves a blank area instead of a stale ellipse.
                m_graphics.Clear(BackColor);
            }
            finally
            {
                m_graphics.Dispose();
            }
        }

        /// <summary>
        /// Drawing done with CreateGraphics is not kept, so every repaint has to draw it again.
        /// </summary>
        private void TelegramSettingsXPOS_Paint(object sender, PaintEventArgs e)
        {
            drawCircle();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(TelegramSettingsXPOS));
            this.btnOK = new Button();
            this.label1 = new Label();
            this.label2 = new Label();
            this.txtbxXPOSMajor = new TextBox();
            this.txtbxXPOSDir = new TextBox();
            this.lblMetres = new Label();
            this.lblDegrees = new Label();
            this.label3 = new Label();
            this.txtbxXPOSMinor = new TextBox();
            this.label4 = new Label();
            this.panel1 = new Panel();
            this.label5 = new Label();
            this.txtbxDepthSD = new TextBox();
            this.label6 = new Label();
            this.SuspendLayout();
            // 
            // btnOK
            // 
            this.btnOK.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right)));
            this.btnOK.Location = new Point(229, 83);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new Size(74, 21);
            this.btnOK.TabIndex = 4;
            this.btnOK.Text = "OK";
            this.btnOK.UseVisualStyleBackColor = true;
            this.btnOK.Click += new EventHandler(this.btnOK_Click);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new Point(24, 9);
            this.label1.Name = "label1";
            this.label1.Size = new Size(108, 13);
            this.label1.TabIndex = 23;
            this.label1.Text = "Position Quality Major";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new Point(14, 61);
            this.label2.Name = "label2";
            this.label2.Size = new Size(118, 13);
            this.label2.TabIndex = 24;
            this.label2.Text = "Position Major Direction";
            // 
            // txtbxXPOSMajor
            // 
            this.txtbxXPOSMajor.Location = new Point(134, 6);
            this.txtbxXPOSMajor.MaxLength = 10;
            this.txtbxXPOSMajor.Name = "txtbxXPOSMajor";
            this.txtbxXPOSMajor.Size = new Size(60, 20);
            this.txtbxXPOSMajor.TabIndex = 0;
            this.txtbxXPOSMajor.TextAlign = HorizontalAlignment.Right;
            this.txtbxXPOSMajor.TextChanged += new EventHandler(this.txtbxXPOSMajor_TextChanged);
            // 
            // txtbxXPOSDir
            // 
            this.txtbxXPOSDir.Location = new Point(134, 58);
            this.txtbxXPOSDir.MaxLength = 10;
            this.txtbxXPOSDir.Name = "txtbxXPOSDir";
            this.txtbxXPOSDir.Size = new Size(60, 20);
            this.txtbxXPOSDir.TabIndex = 2;
            this.txtbxXPOSDir.TextAlign = HorizontalAlignment.Right;
            this.txtbxXPOSDir.TextChanged += new EventHandler(this.txtbxXPOSDir_TextChanged);
            // 
            // lblMetres
            // 
            this.lblMetres.AutoSize = true;
            this.lblMetres.Location = new Point(200, 9);
            this.lblMetres.Name = "lblMetres";
            this.lblMetres.Size = new Size(15, 13);
            this.lblMetres.TabIndex = 27;
            this.lblMetres.Text = "m";
            // 
            // lblDegrees
            // 
            this.lblDegrees.AutoSize = true;
            this.lblDegrees.Location = new Point(200, 61);
            this.lblDegrees.Name = "lblDegrees";
            this.lblDegrees.Size = new Size(25, 13);
            this.lblDegrees.TabIndex = 28;
            this.lblDegrees.Text = "deg";
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new Point(200, 35);
            this.label3.Name = "label3";
            this.label3.Size = new Size(15, 13);
            this.label3.TabIndex = 31;
            this.label3.Text = "m";
            // 
            // txtbxXPOSMinor
            // 
            this.txtbxXPOSMinor.Location = new Point(134, 32);
            this.txtbxXPOSMinor.MaxLength = 10;
            this.txtbxXPOSMinor.Name = "txtbxXPOSMinor";
            this.txtbxXPOSMinor.Size = new Size(60, 20);
            this.txtbxXPOSMinor.TabIndex = 1;
            this.txtbxXPOSMinor.TextAlign = HorizontalAlignment.Right;
            this.txtbxXPOSMinor.TextChanged += new EventHandler(this.txtbxXPOSMinor_TextChanged);
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new Point(24, 35);
            this.label4.Name = "label4";
            this.label4.Size = new Size(108, 13);
            this.label4.TabIndex = 29;
            this.label4.Text = "Position Quality Minor";
            // 
            // panel1
            // 
            this.panel1.Anchor = ((AnchorStyles)((((AnchorStyles.Top | AnchorStyles.Bottom)
                        | AnchorStyles.Left)
                        | AnchorStyles.Right)));
            this.panel1.Location = new Point(231, 6);
            this.panel1.Name = "panel1";
            this.panel1.Size = new Size(72, 72);
            this.panel1.TabIndex = 32;
            this.panel1.Visible = false;
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new Point(200, 87);
            this.label5.Name = "label5";
            this.label5.Size = new Size(15, 13);
            this.label5.TabIndex = 38;
            this.label5.Text = "m";
            // 
            // txtbxDepthSD
            // 
            this.txtbxDepthSD.Location = new Point(134, 84);
            this.txtbxDepthSD.MaxLength = 10;
            this.txtbxDepthSD.Name = "txtbxDepthSD";
            this.txtbxDepthSD.Size = new Size(60, 20);
            this.txtbxDepthSD.TabIndex = 3;
            this.txtbxDepthSD.TextAlign = HorizontalAlignment.Right;
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Location = new Point(2, 87);
            this.label6.Name = "label6";
            this.label6.Size = new Size(130, 13);
            this.label6.TabIndex = 37;
            this.label6.Text = "Depth Standard Deviation";
            // 
            // TelegramSettingsXPOS
            // 
            this.AcceptButton = this.btnOK;
            this.AutoScaleDimensions = new SizeF(6f, 13f);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(312, 111);
            this.Controls.Add(this.label5);
            this.Controls.Add(this.txtbxDepthSD);
            this.Controls.Add(this.label6);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.txtbxXPOSMinor);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.lblDegrees);
            this.Controls.Add(this.lblMetres);
            this.Controls.Add(this.txtbxXPOSDir);
            this.Controls.Add(this.txtbxXPOSMajor);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.btnOK);
            this.FormBorderStyle = FormBorderStyle.FixedSingle;
            this.Icon = ((Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "TelegramSettingsXPOS";
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "XPOS Settings";
            this.Shown += new EventHandler(this.TelegramSettingsXPOS_Shown);
            this.Paint += new PaintEventHandler(this.TelegramSettingsXPOS_Paint);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }

}
