using System;
using System.Drawing;
using System.Windows.Forms;

namespace Generate2
{
    /// <summary>
    /// A settings dialog that picks one value of an enum from a drop-down list (named cbValue)
    /// of the values or of their descriptions.
    /// </summary>
    public abstract class EnumSettingsDialog : OKDialog
    {
        private Array m_values;
        private Action<object> m_store;
        private ComboBox m_cbValue;

        /// <summary>
        /// Lists the values of value's enum in a list nWidth wide, with value selected; OK passes
        /// the chosen one to store.
        /// </summary>
        protected EnumSettingsDialog(string text, string label, int nWidth, Enum value, Action<object> store, bool bDescriptions = false)
        {
            Label lblValue = new Label();
            m_cbValue = new ComboBox();
            m_values = Enum.GetValues(value.GetType());
            m_store = store;
            // 
            // lblValue
            // 
            lblValue.AutoSize = true;
            lblValue.Location = new Point(12, 15);
            lblValue.Name = "lblValue";
            lblValue.Text = label;
            // 
            // cbValue
            // 
            m_cbValue.DropDownStyle = ComboBoxStyle.DropDownList;
            m_cbValue.Location = new Point(100, 12);
            m_cbValue.Name = "cbValue";
            m_cbValue.Size = new Size(nWidth, 21);
            foreach (Enum v in m_values)
            {
                m_cbValue.Items.Add(bDescriptions ? v.ToDescription() : (object)v);
            }
            m_cbValue.SelectedIndex = Array.IndexOf(m_values, value);
            InitializeDialog(text, nWidth + 112, 75, lblValue, m_cbValue);
        }

        /// <summary>
        /// Passes the chosen value to store and closes.
        /// </summary>
        protected override void OnOK()
        {
            m_store(m_values.GetValue(m_cbValue.SelectedIndex));
            Close();
        }
    }
}
