/*
 * Lets the user edit a row's Custom telegram as text. The constructor turns the stored bytes into
 * C-style escapes for display. On OK the text is unescaped with Regex.Unescape and encoded through
 * TelegramGenerator.m_Latin1, and then written back to the TelegramSettings together with the
 * NMEA, dynamic and delimiter options. The settings are changed only when OK passes both checks.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace Generate2
{
    /// <summary>
    /// Edits the Custom telegram: its bytes, written with C-style escapes (\r, \n, \xHH, \\) so
    /// that control characters can be typed; whether an NMEA checksum is appended; whether it is
    /// dynamic, and the delimiter of its dynamic fields.
    /// </summary>
    public class CustomString : OKDialog
    {
        /// <summary>
        /// The row being edited; it is written only in OnOK.
        /// </summary>
        private TelegramSettings m_telegramSettings;
        private TextBox txtbxString;
        private CheckBox chkNMEA;
        private CheckBox chkDynamic;
        private TextBox txtbxDelimiter;

        /// <summary>
        /// Shows the row's settings; OK stores the edited values in them.
        /// </summary>
        public CustomString(TelegramSettings telegramSettings)
        {
            InitializeComponent();
            m_telegramSettings = telegramSettings;
            // Each byte becomes one printable character or one escape, so the text round-trips
            // through Regex.Unescape in OnOK; for example, the bytes 41 0D 0A show as "A\r\n".
            txtbxString.Text = string.Concat(m_telegramSettings.CustomString.Select(b => Escape(b)));
            chkNMEA.Checked = m_telegramSettings.CustomStringNMEA;
            chkDynamic.Checked = m_telegramSettings.CustomStringDynamic;
            txtbxDelimiter.Text = m_telegramSettings.CustomStringDelimiter;
        }

        /// <summary>
        /// The backslash is doubled so it is not read as the start of an escape, and CR and LF get
        /// their letters. Any other byte below 32 or above 126 becomes \x and two hex digits, so
        /// 0x1B shows as \x1B and 0xE9 as \xE9.
        /// </summary>
        private static string Escape(byte b)
        {
            switch (b)
            {
                case (byte)'\\': return "\\\\";
                case 13: return "\\r";
                case 10: return "\\n";
                default: return b < 32 || b > 126 ? "\\x" + b.ToString("X2") : ((char)b).ToString();
            }
        }

        /// <summary>
        /// Stores the unescaped bytes and options and closes, or says an escape or the dynamic
        /// fields' delimiter is invalid and stays open.
        /// </summary>
        protected override void OnOK()
        {
            byte[] bytes;
            try
            {
                // Regex.Unescape throws ArgumentException on an escape it does not know, such as
                // \q, or on a \x with too few hex digits.
                bytes = TelegramGenerator.m_Latin1.GetBytes(Regex.Unescape(txtbxString.Text));
            }
            catch (ArgumentException)
            {
                MessageBox.Show("Invalid escape in the custom string", "Error");
                return;
            }
            // The delimiter is checked only when Dynamic is on, but it is stored either way.
            if (chkDynamic.Checked && txtbxDelimiter.Text.Length != 2)
            {
                MessageBox.Show("The delimiter of dynamic fields is two characters, the opening and the closing one", "Error");
                return;
            }
            // Nothing is written until both checks pass, so a rejected OK leaves the settings as
            // they were.
            m_telegramSettings.CustomString = bytes;
            m_telegramSettings.CustomStringNMEA = chkNMEA.Checked;
            m_telegramSettings.CustomStringDynamic = chkDynamic.Checked;
            m_telegramSettings.CustomStringDelimiter = txtbxDelimiter.Text;
            Close();
        }

        private void InitializeComponent()
        {
            Label lblString = new Label();
            this.txtbxString = new TextBox();
            this.chkNMEA = new CheckBox();
            this.chkDynamic = new CheckBox();
            Label lblDelimiter = new Label();
            this.txtbxDelimiter = new TextBox();
            // 
            // lblString
            // 
            lblString.AutoSize = true;
            lblString.Location = new Point(12, 15);
            lblString.Name = "lblString";
            lblString.Text = "String";
            // 
            // txtbxString
            // 
            this.txtbxString.Location = new Point(70, 12);
            this.txtbxString.Name = "txtbxString";
            this.txtbxString.Size = new Size(300, 20);
            // 
            // chkNMEA
            // 
            this.chkNMEA.AutoSize = true;
            this.chkNMEA.Location = new Point(70, 40);
            this.chkNMEA.Name = "chkNMEA";
            this.chkNMEA.Text = "Append NMEA checksum";
            // 
            // chkDynamic
            // 
            this.chkDynamic.AutoSize = true;
            this.chkDynamic.Location = new Point(70, 64);
            this.chkDynamic.Name = "chkDynamic";
            this.chkDynamic.Text = "Dynamic";
            // 
            // lblDelimiter
            // 
            lblDelimiter.AutoSize = true;
            lblDelimiter.Location = new Point(200, 67);
            lblDelimiter.Name = "lblDelimiter";
            lblDelimiter.Text = "Delimiter";
            // 
            // txtbxDelimiter
            // 
            this.txtbxDelimiter.Location = new Point(260, 64);
            this.txtbxDelimiter.Name = "txtbxDelimiter";
            this.txtbxDelimiter.Size = new Size(40, 20);
            InitializeDialog("Custom String", 382, 126, lblString, this.txtbxString, this.chkNMEA, this.chkDynamic, lblDelimiter,
                this.txtbxDelimiter);
        }
    }
}
