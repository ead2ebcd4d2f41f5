/*
 * Supplies the simulated position. The centre's latitude and longitude are typed or picked from a
 * preset list. In circle mode GetValue moves the position round that centre, at a bearing that
 * grows with the time since the control was made. The offset is applied in UTM metres and
 * converted back, and velocity, speed and course made good are the exact derivatives of that
 * circular motion. Save and Import keep the centre, mode, radius and period as XML attributes, and
 * the radio buttons enable the radius and period boxes only in circle mode.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;
using GeodesyLib;
using Ixmebex.Helpers;

namespace Generate2
{
    /// <summary>
    /// Simulated position: fixed at a centre, or moving clockwise round a circle of a radius and
    /// period about that centre, which gives velocities, a course made good and a speed.
    /// </summary>
    public class LatLong : UserControl
    {
        /// <summary>
        /// These fill the preset box. The first entry is the default centre of a new control and of
        /// a file that has no position.
        /// </summary>
        private static readonly Preset[] m_Presets =
        {
            new Preset("Solent", 50.78, -1.20),
            new Preset("Aberdeen", 57.15, -2.05),
            new Preset("Gulf of Mexico", 28.00, -90.00),
            new Preset("Singapore Strait", 1.20, 103.85),
            new Preset("Rio de Janeiro", -22.95, -43.15),
            new Preset("Perth", -32.05, 115.70)
        };

        // Defaults of a new control and of attributes missing from a file.
        private const double m_dDefaultRadius = 100.0;
        private const double m_dDefaultPeriod = 600.0;

        /// <summary>
        /// Start of the circle: the position is due north of the centre at this time.
        /// </summary>
        private DateTime m_t0;

        /// <summary>
        /// Fixed at the first preset.
        /// </summary>
        public LatLong()
        {
            InitializeComponent();
            // This is set only here, so the circle's phase runs from when the control was made;
            // Import does not reset it.
            m_t0 = DateTime.UtcNow;
            m_cbPreset.Items.AddRange(m_Presets);
            // Fills latitude and longitude through PresetCombo_SelectedIndexChanged.
            m_cbPreset.SelectedIndex = 0;
            m_sRadius.NumericValue = m_dDefaultRadius;
            m_sPeriod.NumericValue = m_dDefaultPeriod;
            // Changing Checked raises ModeRadio_CheckedChanged, which disables the radius and
            // period boxes.
            FixedRadio.Checked = true;
        }

        /// <summary>
        /// Position (degrees), east and north velocity (m/s), course made good (degrees true),
        /// speed (m/s) and UTM zone of the position (such as "30U") at the given time.
        /// </summary>
        public void GetValue(DateTime time, out double dLat, out double dLong, out double dEastVel_ms, out double dNorthVel_ms, out double dCMG, out double dSpeed_m_s, out string sZone)
        {
            // The boxes hold the centre. In fixed mode that centre is the result, and all the
            // motion outputs stay zero.
            dLat = m_sLatitude.NumericValue;
            dLong = m_sLongitude.NumericValue;
            sZone = UTMZone(dLat, dLong);
            dEastVel_ms = 0;
            dNorthVel_ms = 0;
            dCMG = 0;
            dSpeed_m_s = 0;

            if (CircleRadio.Checked)
            {
                double dRadius = m_sRadius.NumericValue;
                // Radians per second; the bearing of the position from the centre grows with it.
                double dOmega = 2.0 * Math.PI / m_sPeriod.NumericValue;
                // For example, a period of 600 s gives an omega of about 0.01047 rad/s, so 150 s
                // after the start the bearing is π/2 and the position is due east of the centre.
                double dBearing = dOmega * (time - m_t0).TotalSeconds;
                double dNorthing, dEasting;
                GeodesyLib.GeodesyLib.ConvertLLtoUTM(Ellipsoids.WGS84, dLat, dLong, out dNorthing, out dEasting, sZone);
                // The northing is offset by R cos(bearing) and the easting by R sin(bearing), both
                // in metres, using the zone string found for the centre.
                GeodesyLib.GeodesyLib.ConvertUTMtoLL(Ellipsoids.WGS84, dNorthing + dRadius * Math.Cos(dBearing), dEasting + dRadius * Math.Sin(dBearing), sZone, out dLat, out dLong);

                // These are the time derivatives of the offsets: east R sin(ωt) gives Rω cos(ωt),
                // and north R cos(ωt) gives −Rω sin(ωt).
                dEastVel_ms = dRadius * dOmega * Math.Cos(dBearing);
                dNorthVel_ms = -dRadius * dOmega * Math.Sin(dBearing);
                // The period box accepts negatives, and a negative period gives a negative omega
                // and motion the other way round; Abs keeps the speed positive. With R 100 m and a
                // period of 600 s the speed is about 1.047 m/s.
                dSpeed_m_s = Math.Abs(dRadius * dOmega);
                // Atan2(east, north) is a bearing from north in (−180, 180]; adding 360 and taking
                // % 360 maps it into [0, 360). At bearing 0 the velocity is due east, so the CMG
                // is 90.
                dCMG = (Math.Atan2(dEastVel_ms, dNorthVel_ms) * 180.0 / Math.PI + 360.0) % 360.0;
                // The zone is recomputed for the moved position, so near a zone or band edge it
                // can differ from the centre's zone.
                sZone = UTMZone(dLat, dLong);
            }
        }

        /// <summary>
        /// Writes centre, mode, radius and period as attributes of element.
        /// </summary>
        public void Save(XmlElement element, XmlDocument document)
        {
            XMLHelper.SaveAttribute(ref document, ref element, "Latitude", m_sLatitude.NumericValue);
            XMLHelper.SaveAttribute(ref document, ref element, "Longitude", m_sLongitude.NumericValue);
            XMLHelper.SaveAttribute(ref document, ref element, "Mode", CircleRadio.Checked ? "Circle" : "Fixed");
            XMLHelper.SaveAttribute(ref document, ref element, "Radius", m_sRadius.NumericValue);
            XMLHelper.SaveAttribute(ref document, ref element, "Period", m_sPeriod.NumericValue);
        }

        /// <summary>
        /// Reads what Save writes; a missing attribute gives the value of a new control.
        /// </summary>
        public void Import(XmlElement element, XmlDocument document)
        {
            // Clearing the preset first means PresetCombo_SelectedIndexChanged finds no Preset and
            // cannot overwrite the loaded centre.
            m_cbPreset.SelectedIndex = -1;
            m_sLatitude.NumericValue = XMLHelper.LoadAttribute(element, "Latitude", m_Presets[0].Lat);
            m_sLongitude.NumericValue = XMLHelper.LoadAttribute(element, "Longitude", m_Presets[0].Long);
            m_sRadius.NumericValue = XMLHelper.LoadAttribute(element, "Radius", m_dDefaultRadius);
            m_sPeriod.NumericValue = XMLHelper.LoadAttribute(element, "Period", m_dDefaultPeriod);
            // Any Mode value other than "Circle" loads as fixed.
            CircleRadio.Checked = XMLHelper.LoadAttribute(element, "Mode", "Fixed") == "Circle";
            // Setting both radios keeps them consistent whatever was checked before, and the
            // change raises ModeRadio_CheckedChanged to enable or disable the boxes.
            FixedRadio.Checked = !CircleRadio.Checked;
        }

        /// <summary>
        /// UTM zone number and latitude band letter of a position.
        /// </summary>
        private static string UTMZone(double dLat, double dLong)
        {
            // Zones are 6 degrees wide starting at −180, so longitude −1.20 gives floor(178.8 / 6)
            // + 1 = 30. Longitude 180 would give 61, so the zone is held at 60.
            int nZone = Math.Min(60, (int)Math.Floor((dLong + 180.0) / 6.0) + 1);
            int nBand = Math.Max(0, Math.Min(19, (int)Math.Floor((dLat + 80.0) / 8.0)));
            return nZone.ToString() + "CDEFGHJKLMNPQRSTUVWX"[nBand];
        }

        /// <summary>
        /// A cleared selection (index −1) is ignored, which lets Import clear the box without
        /// moving the position.
        /// </summary>
        private void PresetCombo_SelectedIndexChanged(object sender, EventArgs e)
        {
            Preset preset = m_cbPreset.SelectedItem as Preset;
            if (preset != null)
            {
                m_sLatitude.NumericValue = preset.Lat;
                m_sLongitude.NumericValue = preset.Long;
            }
        }

        /// <summary>
        /// Both radios share this handler, so it runs for either change.
        /// </summary>
        private void ModeRadio_CheckedChanged(object sender, EventArgs e)
        {
            m_sRadius.Enabled = CircleRadio.Checked;
            m_sPeriod.Enabled = CircleRadio.Checked;
        }

        #region Component Designer generated code
        /// <summary>
        /// The preset handler is attached here, before the constructor selects index 0, so that
        /// first selection fills the latitude and longitude boxes.
        /// </summary>
        private void InitializeComponent()
        {
            this.groupBox1 = new GroupBox();
            this.FixedRadio = new RadioButton();
            this.CircleRadio = new RadioButton();
            this.m_sLatitude = new NullFX.Controls.NumericTextBox();
            this.m_sLongitude = new NullFX.Controls.NumericTextBox();
            this.m_sRadius = new NullFX.Controls.NumericTextBox();
            this.m_sPeriod = new NullFX.Controls.NumericTextBox();
            this.m_cbPreset = new ComboBox();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(NewLabel("Latitude", 10, 23));
            this.groupBox1.Controls.Add(this.m_sLatitude);
            this.groupBox1.Controls.Add(NewLabel("Longitude", 160, 23));
            this.groupBox1.Controls.Add(this.m_sLongitude);
            this.groupBox1.Controls.Add(NewLabel("Preset", 320, 23));
            this.groupBox1.Controls.Add(this.m_cbPreset);
            this.groupBox1.Controls.Add(this.FixedRadio);
            this.groupBox1.Controls.Add(this.CircleRadio);
            this.groupBox1.Controls.Add(NewLabel("Radius (m)", 160, 53));
            this.groupBox1.Controls.Add(this.m_sRadius);
            this.groupBox1.Controls.Add(NewLabel("Period (s)", 320, 53));
            this.groupBox1.Controls.Add(this.m_sPeriod);
            this.groupBox1.Dock = DockStyle.Fill;
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Position";
            // 
            // numeric boxes
            // 
            SetUpNumber(this.m_sLatitude, "m_sLatitude", 65, 20);
            SetUpNumber(this.m_sLongitude, "m_sLongitude", 225, 20);
            SetUpNumber(this.m_sRadius, "m_sRadius", 225, 50);
            SetUpNumber(this.m_sPeriod, "m_sPeriod", 365, 50);
            // 
            // m_cbPreset
            // 
            this.m_cbPreset.DropDownStyle = ComboBoxStyle.DropDownList;
            this.m_cbPreset.Location = new Point(365, 20);
            this.m_cbPreset.Name = "m_cbPreset";
            this.m_cbPreset.Size = new Size(150, 21);
            this.m_cbPreset.SelectedIndexChanged += new EventHandler(this.PresetCombo_SelectedIndexChanged);
            // 
            // FixedRadio
            // 
            this.FixedRadio.Location = new Point(10, 51);
            this.FixedRadio.Name = "FixedRadio";
            this.FixedRadio.Size = new Size(60, 17);
            this.FixedRadio.Text = "Fixed";
            this.FixedRadio.CheckedChanged += new EventHandler(this.ModeRadio_CheckedChanged);
            // 
            // CircleRadio
            // 
            this.CircleRadio.Location = new Point(75, 51);
            this.CircleRadio.Name = "CircleRadio";
            this.CircleRadio.Size = new Size(60, 17);
            this.CircleRadio.Text = "Circle";
            this.CircleRadio.CheckedChanged += new EventHandler(this.ModeRadio_CheckedChanged);
            // 
            // LatLong
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.groupBox1);
            this.Name = "LatLong";
            this.Size = new Size(621, 85);
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.ResumeLayout(false);
        }

        private static Label NewLabel(string sText, int nX, int nY)
        {
            Label label = new Label();
            label.AutoSize = true;
            label.Location = new Point(nX, nY);
            label.Text = sText;
            return label;
        }

        /// <summary>
        /// Every numeric box accepts decimals and negatives, because latitudes, longitudes and the
        /// period can be signed.
        /// </summary>
        private static void SetUpNumber(NullFX.Controls.NumericTextBox box, string sName, int nX, int nY)
        {
            box.AllowDecimals = true;
            box.AllowNegative = true;
            box.Location = new Point(nX, nY);
            box.Name = sName;
            box.Size = new Size(80, 20);
            box.TextAlign = HorizontalAlignment.Right;
        }
        #endregion

        private GroupBox groupBox1;
        private RadioButton FixedRadio;
        private RadioButton CircleRadio;
        private NullFX.Controls.NumericTextBox m_sLatitude;
        private NullFX.Controls.NumericTextBox m_sLongitude;
        private NullFX.Controls.NumericTextBox m_sRadius;
        private NullFX.Controls.NumericTextBox m_sPeriod;
        private ComboBox m_cbPreset;
    }
}
