/*
 * Shows a list of telegram names taken from a supplied dictionary and lets the user pick one,
 * filtered live by the search box. Each text change rebuilds the list through
 * PopulateTelegramTypes, and Up/Down in the search box move the list selection so the keyboard
 * never has to leave it. OK or a double-click copies the selected string into SelectedItem and
 * closes the form, while Cancel closes it without reading the list.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace Generate2
{
    public class TelegramTypeSelection : Form
    {
        // members
        readonly Dictionary<TelegramTypes, string> m_TelegramNames;
        /// <summary>
        /// Holds the chosen name, or whatever was passed in as previousItem until the user confirms
        /// a new choice.
        /// </summary>
        public string SelectedItem = "";

        // UX
        private IContainer components;
        private ListBox lbTelegramTypes;
        private TextBox txtbxUserEntry;
        private Button btnOK;
        private Button btnCancel;
        private Label lblSearch;

        // constructor
        public TelegramTypeSelection(Dictionary<TelegramTypes, string> telegramNames, string previousItem)
        {
            InitializeComponent();
            m_TelegramNames = telegramNames;
            PopulateTelegramTypes();
            // Runs after PopulateTelegramTypes so that the previous choice replaces the default
            // selection it made.
            lbTelegramTypes.SelectedItem = previousItem;
            SelectedItem = previousItem;
        }

        // methods of the Form
        private void txtbxUserEntry_TextChanged(object sender, EventArgs e)
        {
            PopulateTelegramTypes();
        }

        private void PopulateTelegramTypes()
        {
            string searchString = txtbxUserEntry.Text;
            lbTelegramTypes.Items.Clear();
            // "none" is added before filtering, so it stays first whatever the search text is.
            lbTelegramTypes.Items.Add("none");
            // Matching ignores case and spaces: the search "ab c" is reduced to "abc", which
            // matches "AB CD" reduced to "abcd". An empty search keeps every name.
            lbTelegramTypes.Items.AddRange(m_TelegramNames.Values.Where(x => x.ToLower().Replace(" ", "").Contains(searchString.ToLower().Replace(" ",""))).ToArray());
            // Selects the first match at index 1, or falls back to "none" at index 0 when nothing
            // matches.
            lbTelegramTypes.SelectedIndex = lbTelegramTypes.Items.Count > 1 ? 1 : 0;
        }

        private void txtbxUserEntry_KeyDown(object sender, KeyEventArgs e)
        {
            switch (e.KeyCode)
            {
                case Keys.Up:
                    // At index 0 or -1 nothing is subtracted, so Up never leaves the top of the
                    // list; suppressing the key keeps the caret from moving in the text box.
                    lbTelegramTypes.SelectedIndex -= lbTelegramTypes.SelectedIndex <= 0 ? 0 : 1;
                    e.SuppressKeyPress = true;
                    break;
                case Keys.Down:
                    // At the last index nothing is added; from -1 this moves to 0.
                    lbTelegramTypes.SelectedIndex += lbTelegramTypes.SelectedIndex >= lbTelegramTypes.Items.Count - 1 ? 0 : 1;
                    e.SuppressKeyPress = true;
                    break;
            }
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            // Null when no row is selected, which keeps the form open and shows the message.
            SelectedItem = (string)lbTelegramTypes.SelectedItem;
            if (SelectedItem != null)
            {
                Close();
            }
            else
            {
                MessageBox.Show("Please select a Telegram Type from the List");
            }
        }

        private void lbTelegramTypes_DoubleClick(object sender, EventArgs e)
        {
            SelectedItem = (string)lbTelegramTypes.SelectedItem;
            if (SelectedItem != null)
            {
                Close();
            }
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            Close();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        // arrangement of inetrface
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(TelegramTypeSelection));
            this.lbTelegramTypes = new ListBox();
            this.txtbxUserEntry = new TextBox();
            this.btnOK = new Button();
            this.btnCancel = new Button();
            this.lblSearch = new Label();
            this.SuspendLayout();
            // 
            // lbTelegramTypes
            // 
            this.lbTelegramTypes.Anchor = ((AnchorStyles)((((AnchorStyles.Top | AnchorStyles.Bottom)
            | AnchorStyles.Left)
            | AnchorStyles.Right)));
            this.lbTelegramTypes.FormattingEnabled = true;
            this.lbTelegramTypes.Location = new Point(7, 32);
            this.lbTelegramTypes.Name = "lbTelegramTypes";
            this.lbTelegramTypes.Size = new Size(141, 173);
            this.lbTelegramTypes.TabIndex = 1;
            this.lbTelegramTypes.DoubleClick += new EventHandler(this.lbTelegramTypes_DoubleClick);
            // 
            // txtbxUserEntry
            // 
            this.txtbxUserEntry.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left)
            | AnchorStyles.Right)));
            this.txtbxUserEntry.Location = new Point(50, 7);
            this.txtbxUserEntry.Name = "txtbxUserEntry";
            this.txtbxUserEntry.Size = new Size(98, 20);
            this.txtbxUserEntry.TabIndex = 0;
            this.txtbxUserEntry.TextChanged += new EventHandler(this.txtbxUserEntry_TextChanged);
            this.txtbxUserEntry.KeyDown += new KeyEventHandler(this.txtbxUserEntry_KeyDown);
            // 
            // btnOK
            // 
            this.btnOK.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Left)));
            this.btnOK.Location = new Point(7, 212);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new Size(67, 23);
            this.btnOK.TabIndex = 2;
            this.btnOK.Text = "OK";
            this.btnOK.UseVisualStyleBackColor = true;
            this.btnOK.Click += new EventHandler(this.btnOK_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Right)));
            this.btnCancel.Location = new Point(81, 212);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new Size(67, 23);
            this.btnCancel.TabIndex = 3;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new EventHandler(this.btnCancel_Click);
            // 
            // lblSearch
            // 
            this.lblSearch.AutoSize = true;
            this.lblSearch.Location = new Point(6, 9);
            this.lblSearch.Name = "lblSearch";
            this.lblSearch.Size = new Size(44, 13);
            this.lblSearch.TabIndex = 4;
            this.lblSearch.Text = "Search:";
            // 
            // TelegramTypeSelection
            // 
            this.AcceptButton = this.btnOK;
            this.AutoScaleDimensions = new SizeF(6f, 13f);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(154, 240);
            this.Controls.Add(this.lblSearch);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.txtbxUserEntry);
            this.Controls.Add(this.lbTelegramTypes);
            this.Icon = ((Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.MinimumSize = new Size(170, 200);
            this.Name = "TelegramTypeSelection";
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Telegram Types";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
