// Stand-in for the third-party XPTable grid's cell editors, written from their callers in
// Generate2.
using System;
using System.Globalization;
using System.Windows.Forms;
using XPTable.Models;

namespace XPTable.Editors
{
    /// <summary>
    /// Edits a cell with a control that the table shows over it.
    /// </summary>
    public interface ICellEditor
    {
        /// <summary>
        /// The control shown over the cell while it is edited.
        /// </summary>
        Control Control { get; }

        /// <summary>
        /// Shows the value of cell in the control, once the control is visible.
        /// </summary>
        void Load(Cell cell);

        /// <summary>
        /// Writes the control's value into cell.
        /// </summary>
        void Save(Cell cell);
    }

    /// <summary>
    /// Edits a cell by a choice from a drop-down list; the cell takes the chosen item's text.
    /// </summary>
    public class ComboBoxCellEditor : ICellEditor
    {
        private readonly ComboBox m_combo = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList };

        internal ComboBoxCellEditor()
        {
        }

        /// <summary>
        /// The items of the list.
        /// </summary>
        public ComboBox.ObjectCollection Items => m_combo.Items;

        /// <summary>
        /// Most items the list shows without scrolling.
        /// </summary>
        public int MaxDropDownItems
        {
            get { return m_combo.MaxDropDownItems; }
            set { m_combo.MaxDropDownItems = value; }
        }

        /// <summary>
        /// Index of the chosen item; -1 when none.
        /// </summary>
        public int SelectedIndex
        {
            get { return m_combo.SelectedIndex; }
            set { m_combo.SelectedIndex = value; }
        }

        /// <summary>
        /// The chosen item; null when none.
        /// </summary>
        public object SelectedItem
        {
            get { return m_combo.SelectedItem; }
            set { m_combo.SelectedItem = value; }
        }

        Control ICellEditor.Control => m_combo;

        void ICellEditor.Load(Cell cell)
        {
            m_combo.SelectedIndex = m_combo.Items.IndexOf(cell.Text);
            m_combo.DroppedDown = true;
        }

        void ICellEditor.Save(Cell cell)
        {
            if (m_combo.SelectedItem != null)
            {
                cell.Text = m_combo.SelectedItem.ToString();
            }
        }
    }

    /// <summary>
    /// Edits the decimal of a NumberColumn cell within the column's Minimum and Maximum. It shows
    /// as many decimals as the cell's value has; a typed value keeps all of its decimals.
    /// </summary>
    public class NumberCellEditor : ICellEditor
    {
        private readonly NumericUpDown m_upDown = new NumericUpDown();

        internal NumberCellEditor(NumberColumn column)
        {
            m_upDown.Minimum = column.Minimum;
            m_upDown.Maximum = column.Maximum;
            m_upDown.Controls[0].Visible = column.ShowUpDownButtons;
        }

        /// <summary>
        /// The value in the editor.
        /// </summary>
        public decimal Value
        {
            get { return m_upDown.Value; }
            set { m_upDown.Value = value; }
        }

        Control ICellEditor.Control => m_upDown;

        void ICellEditor.Load(Cell cell)
        {
            // Mono's NumericUpDown ignores the next change of its text box after it rewrites the
            // text with the same text, so a first typed key would be lost; emptying the box here
            // makes the rewrite below a change.
            m_upDown.Controls[1].Text = "";
            decimal value = Math.Max(m_upDown.Minimum, Math.Min(m_upDown.Maximum, Convert.ToDecimal(cell.Data)));
            string text = value.ToString("0.####", CultureInfo.InvariantCulture);
            m_upDown.DecimalPlaces = text.IndexOf('.') < 0 ? 0 : text.Length - text.IndexOf('.') - 1;
            m_upDown.Value = value;
            m_upDown.Select(0, m_upDown.Text.Length);
        }

        void ICellEditor.Save(Cell cell)
        {
            cell.Data = m_upDown.Value;
        }
    }
}
