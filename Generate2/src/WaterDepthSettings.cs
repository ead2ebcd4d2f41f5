/*
 * Lets the user edit the water depth of a shared Simulation. The current value is shown on open,
 * and OK parses the text, rejects anything unparsable or negative with a message, and writes the
 * new value back only when it is valid.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace Generate2
{
    public class WaterDepthSettings : Form
    {
        // members
        private Simulation m_sim;
        
        // UX
        private IContainer components;
        private TextBox m_txtbxDepth;
        private Button m_btnOK;
        private Label lblWaterDepth;
        private Label lblUnitm;

        // constructor
        public WaterDepthSettings(Simulation sim)
        {
            InitializeComponent();
            m_sim = sim;
            m_txtbxDepth.Text = m_sim.WaterDepth.ToString();
        }

        // methods of the Form
        private void m_btnOK_Click(object sender, EventArgs e)
        {
            double value;
            // Parsing follows the current culture, so the decimal separator depends on system
            // settings.
            if (double.TryParse(m_txtbxDepth.Text, out value))
            {
                // Zero passes this check; only negative values are rejected.
                if (value >= 0)
                {
                    // The new value goes straight into the Simulation passed in, so callers see it
                    // as soon as OK succeeds.
                    m_sim.WaterDepth = value;
                    Close();
                }
                else
                {
                    MessageBox.Show("Water Depth must be a positive value", "Error");
                }
            }
            else
            {
                MessageBox.Show("Invalid value for Water Depth", "Error");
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

        // setup UI
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(WaterDepthSettings));
            this.m_txtbxDepth = new TextBox();
            this.m_btnOK = new System.Windows.Forms.Button();
            this.lblWaterDepth = new Label();
            this.lblUnitm = new Label();
            this.SuspendLayout();
            // 
            // m_txtbxDepth
            // 
            this.m_txtbxDepth.Location = new System.Drawing.Point(81, 8);
            this.m_txtbxDepth.MaxLength = 10;
            this.m_txtbxDepth.Name = "m_txtbxDepth";
            this.m_txtbxDepth.Size = new System.Drawing.Size(58, 20);
            this.m_txtbxDepth.TabIndex = 1;
            // 
            // m_btnOK
            // 
            this.m_btnOK.Location = new System.Drawing.Point(64, 36);
            this.m_btnOK.Name = "m_btnOK";
            this.m_btnOK.Size = new System.Drawing.Size(75, 23);
            this.m_btnOK.TabIndex = 2;
            this.m_btnOK.Text = "OK";
            this.m_btnOK.UseVisualStyleBackColor = true;
            this.m_btnOK.Click += new System.EventHandler(this.m_btnOK_Click);
            // 
            // lblWaterDepth
            // 
            this.lblWaterDepth.AutoSize = true;
            this.lblWaterDepth.Location = new System.Drawing.Point(9, 10);
            this.lblWaterDepth.Name = "lblWaterDepth";
            this.lblWaterDepth.Size = new System.Drawing.Size(71, 13);
            this.lblWaterDepth.TabIndex = 4;
            this.lblWaterDepth.Text = "Water Depth:";
            // 
            // lblUnitm
            // 
            this.lblUnitm.AutoSize = true;
            this.lblUnitm.Location = new System.Drawing.Point(140, 11);
            this.lblUnitm.Name = "lblUnitm";
            this.lblUnitm.Size = new System.Drawing.Size(15, 13);
            this.lblUnitm.TabIndex = 5;
            this.lblUnitm.Text = "m";
            // 
            // WaterDepthSettings
            // 
            this.AcceptButton = this.m_btnOK;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(158, 64);
            this.Controls.Add(this.lblUnitm);
            this.Controls.Add(this.lblWaterDepth);
            this.Controls.Add(this.m_btnOK);
            this.Controls.Add(this.m_txtbxDepth);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "WaterDepthSettings";
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Water Depth";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
