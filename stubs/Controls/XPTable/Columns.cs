// Stand-in for the third-party XPTable grid's columns, written from their callers in Generate2.
using System.Drawing;
using System.Windows.Forms;
using XPTable.Editors;

namespace XPTable.Models
{
    /// <summary>
    /// A column: its header text, its width, how its cells are drawn and which editor edits them.
    /// </summary>
    public abstract class Column
    {
        private ICellEditor m_editor;

        /// <summary>
        /// Header text.
        /// </summary>
        public string Text { get; set; }

        /// <summary>
        /// Width in pixels.
        /// </summary>
        public int Width { get; set; } = 75;

        /// <summary>
        /// Width the content needs, as the designer records it; the table lays out by Width.
        /// </summary>
        public int ContentWidth { get; set; }

        internal ICellEditor Editor => m_editor ?? (m_editor = CreateEditor());

        internal virtual TextFormatFlags Alignment => TextFormatFlags.Left;

        internal virtual ICellEditor CreateEditor()
        {
            return null;
        }

        internal virtual void Paint(Graphics g, Cell cell, Rectangle bounds, Font font, Color color)
        {
            bounds.Inflate(-2, 0);
            TextRenderer.DrawText(g, cell.Text, font, bounds, cell.Enabled ? color : SystemColors.GrayText,
                Alignment | TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis);
        }
    }

    /// <summary>
    /// A column of plain text cells.
    /// </summary>
    public class TextColumn : Column
    {
    }

    /// <summary>
    /// A column whose cells are picked from the drop-down list of a ComboBoxCellEditor.
    /// </summary>
    public class ComboBoxColumn : Column
    {
        internal override ICellEditor CreateEditor()
        {
            return new ComboBoxCellEditor();
        }

        internal override void Paint(Graphics g, Cell cell, Rectangle bounds, Font font, Color color)
        {
            ControlPaint.DrawComboButton(g, bounds.Right - 16, bounds.Y + 2, 15, bounds.Height - 4, cell.Enabled ? ButtonState.Flat : ButtonState.Inactive);
            base.Paint(g, cell, new Rectangle(bounds.X, bounds.Y, bounds.Width - 16, bounds.Height), font, color);
        }
    }

    /// <summary>
    /// A column of push buttons labelled with the cell text; a click raises CellButtonClicked.
    /// </summary>
    public class ButtonColumn : Column
    {
        internal override TextFormatFlags Alignment => TextFormatFlags.HorizontalCenter;

        internal override void Paint(Graphics g, Cell cell, Rectangle bounds, Font font, Color color)
        {
            bounds.Inflate(-2, -2);
            ControlPaint.DrawButton(g, bounds, cell.Enabled ? ButtonState.Normal : ButtonState.Inactive);
            base.Paint(g, cell, bounds, font, SystemColors.ControlText);
        }
    }

    /// <summary>
    /// A column of decimal cells edited by a NumberCellEditor within Minimum and Maximum.
    /// </summary>
    public class NumberColumn : Column
    {
        /// <summary>
        /// Least value the editor accepts.
        /// </summary>
        public decimal Minimum { get; set; } = 0;

        /// <summary>
        /// Greatest value the editor accepts.
        /// </summary>
        public decimal Maximum { get; set; } = 100;

        /// <summary>
        /// Whether the editor shows up and down buttons.
        /// </summary>
        public bool ShowUpDownButtons { get; set; }

        internal override TextFormatFlags Alignment => TextFormatFlags.Right;

        internal override ICellEditor CreateEditor()
        {
            return new NumberCellEditor(this);
        }
    }
}
