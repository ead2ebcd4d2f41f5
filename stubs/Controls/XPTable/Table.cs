// Stand-in for the third-party XPTable grid control, written from its callers in Generate2
// (OutputControl): an owner-drawn table whose cells are edited with stock controls.
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using XPTable.Editors;
using XPTable.Events;

namespace XPTable.Models
{
    /// <summary>
    /// Which grid lines a Table draws.
    /// </summary>
    public enum GridLines
    {
        /// <summary>No lines.</summary>
        None = 0,
        /// <summary>Lines between columns.</summary>
        Columns = 1,
        /// <summary>Lines between rows.</summary>
        Rows = 2,
        /// <summary>Lines between columns and rows.</summary>
        Both = 3
    }

    /// <summary>
    /// Binds the columns of a data source to a Table. The table here is filled through its
    /// TableModel only, so the binder holds nothing.
    /// </summary>
    public class DataSourceColumnBinder
    {
    }

    /// <summary>
    /// Draws the header of its ColumnModel and the rows of its TableModel, scrolling when they do
    /// not fit. A left click on an enabled cell raises CellClick, then CellButtonClicked for a
    /// ButtonColumn, or BeginEditing and, unless cancelled, shows the column's editor over the
    /// cell; Enter, a choice from a list or leaving the editor raises EditingStopped and, unless
    /// cancelled, writes the editor's value into the cell. Disabled cells ignore clicks.
    /// </summary>
    public class Table : ScrollableControl, ISupportInitialize
    {
        private ColumnModel m_columnModel;
        private TableModel m_tableModel;
        private CellEditEventArgs m_edit;
        private int m_selectedRow = -1;
        private bool m_initialising;

        /// <summary>
        /// Makes an empty table.
        /// </summary>
        public Table()
        {
            SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw
                | ControlStyles.Selectable | ControlStyles.UserPaint, true);
            BackColor = SystemColors.Window;
            AutoScroll = true;
        }

        /// <summary>
        /// Raised by a left click on an enabled cell.
        /// </summary>
        public event CellMouseEventHandler CellClick;

        /// <summary>
        /// Raised by a left click on an enabled cell of a ButtonColumn, after CellClick.
        /// </summary>
        public event CellButtonEventHandler CellButtonClicked;

        /// <summary>
        /// Raised before the editor is shown; setting Cancel keeps it hidden.
        /// </summary>
        public event CellEditEventHandler BeginEditing;

        /// <summary>
        /// Raised when the edit ends, before the cell takes the editor's value; setting Cancel keeps
        /// the old value.
        /// </summary>
        public event CellEditEventHandler EditingStopped;

        /// <summary>
        /// Colour of the border while the table has the focus.
        /// </summary>
        public Color BorderColor { get; set; } = Color.Black;

        /// <summary>
        /// Colour of the border while the table does not have the focus.
        /// </summary>
        public Color UnfocusedBorderColor { get; set; } = Color.Black;

        /// <summary>
        /// Background of the selected (last clicked) row.
        /// </summary>
        public Color SelectionBackColor { get; set; } = SystemColors.Highlight;

        /// <summary>
        /// Text colour of the selected row.
        /// </summary>
        public Color SelectionForeColor { get; set; } = SystemColors.HighlightText;

        /// <summary>
        /// Whether a focus rectangle marks the selected row while the table has the focus.
        /// </summary>
        public bool ShowSelectionRectangle { get; set; } = true;

        /// <summary>
        /// The grid lines drawn.
        /// </summary>
        public GridLines GridLines { get; set; }

        /// <summary>
        /// None hides the header; otherwise it is shown (it does not respond to clicks).
        /// </summary>
        public ColumnHeaderStyle HeaderStyle { get; set; } = ColumnHeaderStyle.Clickable;

        /// <summary>
        /// Binder of data-source columns; kept, as the table reads no data source.
        /// </summary>
        public DataSourceColumnBinder DataSourceColumnBinder { get; set; }

        /// <summary>
        /// Member of the data source shown; kept, as the table reads no data source.
        /// </summary>
        public string DataMember { get; set; }

        /// <summary>
        /// The columns shown.
        /// </summary>
        public ColumnModel ColumnModel
        {
            get { return m_columnModel; }
            set { m_columnModel = value; ModelChanged(null, null); }
        }

        /// <summary>
        /// The rows shown; the table redraws when they change.
        /// </summary>
        public TableModel TableModel
        {
            get
            {
                return m_tableModel;
            }
            set
            {
                if (m_tableModel != null)
                {
                    m_tableModel.Changed -= ModelChanged;
                }
                m_tableModel = value;
                if (value != null)
                {
                    value.Changed += ModelChanged;
                }
                ModelChanged(null, null);
            }
        }

        private ColumnCollection Columns => m_columnModel != null ? m_columnModel.Columns : new ColumnCollection();

        private int HeaderHeight => HeaderStyle == ColumnHeaderStyle.None || m_columnModel == null ? 0 : m_columnModel.HeaderHeight;

        private int RowHeight => Font.Height + 8;

        private int RowCount => m_tableModel?.Rows.Count ?? 0;

        /// <summary>
        /// Holds back layout until EndInit.
        /// </summary>
        public void BeginInit()
        {
            m_initialising = true;
        }

        /// <summary>
        /// Lays the table out.
        /// </summary>
        public void EndInit()
        {
            m_initialising = false;
            ModelChanged(null, null);
        }

        /// <summary>
        /// Draws header, cells, grid lines, selection and border.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            g.TranslateTransform(AutoScrollPosition.X, AutoScrollPosition.Y);
            int header = HeaderHeight;
            int rowHeight = RowHeight;
            int x = 0;
            for (int c = 0; c < Columns.Count; c++)
            {
                Column column = Columns[c];
                Rectangle head = new Rectangle(x, 0, column.Width, header);
                if (header > 0)
                {
                    ControlPaint.DrawButton(g, head, ButtonState.Normal);
                    TextRenderer.DrawText(g, column.Text, Font, head, ForeColor,
                        TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter | TextFormatFlags.WordBreak);
                }
                for (int r = 0; r < RowCount; r++)
                {
                    CellCollection cells = m_tableModel.Rows[r].Cells;
                    Rectangle bounds = new Rectangle(x, header + r * rowHeight, column.Width, rowHeight);
                    if (r == m_selectedRow)
                    {
                        using (Brush brush = new SolidBrush(SelectionBackColor))
                        {
                            g.FillRectangle(brush, bounds);
                        }
                    }
                    if (c < cells.Count)
                    {
                        column.Paint(g, cells[c], bounds, Font, r == m_selectedRow ? SelectionForeColor : ForeColor);
                    }
                }
                x += column.Width;
                if ((GridLines & GridLines.Columns) != 0)
                {
                    g.DrawLine(SystemPens.ControlDark, x - 1, header, x - 1, header + RowCount * rowHeight - 1);
                }
            }
            for (int r = 1; r <= RowCount && (GridLines & GridLines.Rows) != 0; r++)
            {
                g.DrawLine(SystemPens.ControlDark, 0, header + r * rowHeight - 1, x - 1, header + r * rowHeight - 1);
            }
            if (ShowSelectionRectangle && Focused && m_selectedRow >= 0 && m_selectedRow < RowCount)
            {
                ControlPaint.DrawFocusRectangle(g, new Rectangle(0, header + m_selectedRow * rowHeight, x, rowHeight));
            }
            g.ResetTransform();
            using (Pen pen = new Pen(Focused ? BorderColor : UnfocusedBorderColor))
            {
                g.DrawRectangle(pen, 0, 0, ClientSize.Width - 1, ClientSize.Height - 1);
            }
        }

        /// <summary>
        /// Ends an edit in progress, selects the row under the mouse and takes the focus.
        /// </summary>
        protected override void OnMouseDown(MouseEventArgs e)
        {
            EndEditing();
            int column;
            CellAt(e.Location, out m_selectedRow, out column);
            Focus();
            Invalidate();
            base.OnMouseDown(e);
        }

        /// <summary>
        /// Raises the cell events for a left click on an enabled cell and starts its edit.
        /// </summary>
        protected override void OnMouseClick(MouseEventArgs e)
        {
            base.OnMouseClick(e);
            int row, column;
            Cell cell = CellAt(e.Location, out row, out column);
            if (cell == null || !cell.Enabled || e.Button != MouseButtons.Left)
            {
                return;
            }
            CellClick?.Invoke(this, new CellMouseEventArgs(cell, e));
            ICellEditor editor = Columns[column].Editor;
            if (Columns[column] is ButtonColumn)
            {
                CellButtonClicked?.Invoke(this, new CellButtonEventArgs(cell));
            }
            else if (editor != null)
            {
                CellEditEventArgs args = new CellEditEventArgs(cell, editor, row, column);
                BeginEditing?.Invoke(this, args);
                if (args.Cancel)
                {
                    return;
                }
                Control control = editor.Control;
                if (control.Parent != this)
                {
                    control.Leave += delegate { EndEditing(); };
                    control.KeyDown += (s, k) => { if (k.KeyCode == Keys.Enter) EndEditing(); };
                    ComboBox combo = control as ComboBox;
                    if (combo != null)
                    {
                        combo.SelectionChangeCommitted += delegate { BeginInvoke((MethodInvoker)EndEditing); };
                    }
                    Controls.Add(control);
                }
                m_edit = args;
                int left = AutoScrollPosition.X;
                for (int c = 0; c < column; c++)
                {
                    left += Columns[c].Width;
                }
                control.SetBounds(left, AutoScrollPosition.Y + HeaderHeight + row * RowHeight, Columns[column].Width, RowHeight);
                control.Show();
                control.Focus();
                editor.Load(cell);
            }
        }

        /// <summary>
        /// Redraws the border in its focused colour.
        /// </summary>
        protected override void OnGotFocus(EventArgs e)
        {
            Invalidate();
            base.OnGotFocus(e);
        }

        /// <summary>
        /// Redraws the border in its unfocused colour.
        /// </summary>
        protected override void OnLostFocus(EventArgs e)
        {
            Invalidate();
            base.OnLostFocus(e);
        }

        private void ModelChanged(object sender, EventArgs e)
        {
            if (m_initialising)
            {
                return;
            }
            int width = 0;
            foreach (Column column in Columns)
            {
                width += column.Width;
            }
            AutoScrollMinSize = new Size(width, HeaderHeight + RowCount * RowHeight);
            Invalidate();
        }

        private Cell CellAt(Point location, out int row, out int column)
        {
            Point p = location - new Size(AutoScrollPosition);
            row = p.Y < HeaderHeight || p.Y >= HeaderHeight + RowCount * RowHeight ? -1 : (p.Y - HeaderHeight) / RowHeight;
            column = -1;
            for (int c = 0, x = 0; c < Columns.Count; x += Columns[c++].Width)
            {
                if (p.X >= x && p.X < x + Columns[c].Width)
                {
                    column = c;
                }
            }
            if (row < 0 || column < 0 || column >= m_tableModel.Rows[row].Cells.Count)
            {
                return null;
            }
            return m_tableModel.Rows[row].Cells[column];
        }

        private void EndEditing()
        {
            CellEditEventArgs args = m_edit;
            if (args == null)
            {
                return;
            }
            m_edit = null;
            EditingStopped?.Invoke(this, args);
            if (!args.Cancel)
            {
                args.Editor.Save(args.Cell);
            }
            args.Editor.Control.Hide();
        }
    }
}
