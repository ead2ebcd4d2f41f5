/*
 * Edits the TSS status setting and its two custom status characters on a TelegramSettings object.
 * The constructor fills the combo with every TSSFlags value and shows the current values. Choosing
 * Custom enables the character boxes. OK writes the values back only when both boxes hold a
 * character; otherwise the dialog stays open.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace Generate2
{
    /// <summary>
    /// Edits the TSS status flags: unaided, GPS aided, or Custom with the two status characters
    /// given here.
    /// </summary>
    public class TelegramSettingsTSS : OKDialog
    {
        private TelegramSettings m_telegramSettings;
        private ComboBox cbFlags;
        private TextBox txtbxStatusChar;
        private TextBox txtbxHeadingStatusChar;

        /// <summary>
        /// Shows the row's settings; OK stores the edited values in them.
        /// </summary>
        public TelegramSettingsTSS(TelegramSettings telegramSettings)
        {
            // Runs before the combo is filled because it creates the controls and wires the
            // selection handler, so the selection made below already sets the text boxes' enabled
            // state.
            InitializeComponent();
            m_telegramSettings = telegramSettings;
            cbFlags.Items.AddRange(Enum.GetValues(typeof(TSSFlags)).Cast<object>().ToArray());
            // Selecting the stored value raises SelectedIndexChanged, which enables or disables
            // the character boxes before their text is filled in.
            cbFlags.SelectedItem = m_telegramSettings.TSSSettings;
            txtbxStatusChar.Text = m_telegramSettings.TSSStatusChar.ToString();
            txtbxHeadingStatusChar.Text = m_telegramSettings.TSSHeadingStatusChar.ToString();
        }

        private void cbFlags_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The characters are used only with Custom.
            txtbxStatusChar.Enabled = (TSSFlags)cbFlags.SelectedItem == TSSFlags.Custom;
            txtbxHeadingStatusChar.Enabled = txtbxStatusChar.Enabled;
        }

        /// <summary>
        /// Stores the flags and characters and closes, or says a character is missing and stays
        /// open.
        /// </summary>
        protected override void OnOK()
        {
            // MaxLength is 1, so only an empty box fails here; the check runs whatever flag is
            // chosen, so even a disabled box must hold one character.
            if (txtbxStatusChar.Text.Length != 1 || txtbxHeadingStatusChar.Text.Length != 1)
            {
                MessageBox.Show("Each status must be one character", "Error");
                return;
            }
            m_telegramSettings.TSSSettings = (TSSFlags)cbFlags.SelectedItem;
            m_telegramSettings.TSSStatusChar = txtbxStatusChar.Text[0];
            m_telegramSettings.TSSHeadingStatusChar = txtbxHeadingStatusChar.Text[0];
            Close();
        }

        private void InitializeComponent()
        {
            Label lblFlags = new Label();
            this.cbFlags = new ComboBox();
            Label lblStatusChar = new Label();
            this.txtbxStatusChar = new TextBox();
            Label lblHeadingStatusChar = new Label();
            this.txtbxHeadingStatusChar = new TextBox();
            // 
            // lblFlags
            // 
            lblFlags.AutoSize = true;
            lblFlags.Location = new Point(12, 15);
            lblFlags.Name = "lblFlags";
            lblFlags.Text = "Status";
            // 
            // cbFlags
            // 
            this.cbFlags.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cbFlags.Location = new Point(130, 12);
            this.cbFlags.Name = "cbFlags";
            this.cbFlags.Size = new Size(100, 21);
            this.cbFlags.SelectedIndexChanged += new EventHandler(this.cbFlags_SelectedIndexChanged);
            // 
            // lblStatusChar
            // 
            lblStatusChar.AutoSize = true;
            lblStatusChar.Location = new Point(12, 43);
            lblStatusChar.Name = "lblStatusChar";
            lblStatusChar.Text = "Custom status";
            // 
            // txtbxStatusChar
            // 
            this.txtbxStatusChar.Location = new Point(130, 40);
            this.txtbxStatusChar.MaxLength = 1;
            this.txtbxStatusChar.Name = "txtbxStatusChar";
            this.txtbxStatusChar.Size = new Size(30, 20);
            // 
            // lblHeadingStatusChar
            // 
            lblHeadingStatusChar.AutoSize = true;
            lblHeadingStatusChar.Location = new Point(12, 69);
            lblHeadingStatusChar.Name = "lblHeadingStatusChar";
            lblHeadingStatusChar.Text = "Custom heading status";
            // 
            // txtbxHeadingStatusChar
            // 
            this.txtbxHeadingStatusChar.Location = new Point(130, 66);
            this.txtbxHeadingStatusChar.MaxLength = 1;
            this.txtbxHeadingStatusChar.Name = "txtbxHeadingStatusChar";
            this.txtbxHeadingStatusChar.Size = new Size(30, 20);
            InitializeDialog("TSS Settings", 242, 128, lblFlags, this.cbFlags, lblStatusChar, this.txtbxStatusChar,
                lblHeadingStatusChar, this.txtbxHeadingStatusChar);
        }
    }
}
