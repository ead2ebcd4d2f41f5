// Stand-in for the third-party XPTable grid's events, written from their callers in Generate2.
using System;
using System.Windows.Forms;
using XPTable.Editors;
using XPTable.Models;

namespace XPTable.Events
{
    /// <summary>
    /// Handles a click on an enabled cell.
    /// </summary>
    public delegate void CellMouseEventHandler(object sender, CellMouseEventArgs e);

    /// <summary>
    /// Handles a click on an enabled cell of a ButtonColumn.
    /// </summary>
    public delegate void CellButtonEventHandler(object sender, CellButtonEventArgs e);

    /// <summary>
    /// Handles the start or the end of a cell edit.
    /// </summary>
    public delegate void CellEditEventHandler(object sender, CellEditEventArgs e);

    /// <summary>
    /// A mouse click and the cell it hit.
    /// </summary>
    public class CellMouseEventArgs : MouseEventArgs
    {
        internal CellMouseEventArgs(Cell cell, MouseEventArgs e) : base(e.Button, e.Clicks, e.X, e.Y, e.Delta)
        {
            Cell = cell;
        }

        /// <summary>
        /// The cell clicked.
        /// </summary>
        public Cell Cell { get; }
    }

    /// <summary>
    /// The button cell that was pressed.
    /// </summary>
    public class CellButtonEventArgs : EventArgs
    {
        internal CellButtonEventArgs(Cell cell)
        {
            Cell = cell;
        }

        /// <summary>
        /// The button cell pressed.
        /// </summary>
        public Cell Cell { get; }
    }

    /// <summary>
    /// A cell edit: the cell, its position and the editor of its column.
    /// </summary>
    public class CellEditEventArgs : EventArgs
    {
        internal CellEditEventArgs(Cell cell, ICellEditor editor, int row, int column)
        {
            Cell = cell;
            Editor = editor;
            Row = row;
            Column = column;
        }

        /// <summary>
        /// The cell being edited.
        /// </summary>
        public Cell Cell { get; }

        /// <summary>
        /// The editor of the cell's column (a ComboBoxCellEditor or a NumberCellEditor).
        /// </summary>
        public ICellEditor Editor { get; }

        /// <summary>
        /// Index of the cell's row in the TableModel.
        /// </summary>
        public int Row { get; }

        /// <summary>
        /// Index of the cell's column in the ColumnModel.
        /// </summary>
        public int Column { get; }

        /// <summary>
        /// Set in BeginEditing: the editor is not shown. Set in EditingStopped: the cell keeps its
        /// value.
        /// </summary>
        public bool Cancel { get; set; }
    }
}
