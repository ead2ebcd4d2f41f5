// Stand-in for the third-party XPTable grid's Row, written from its callers in Generate2.
using System.Collections.ObjectModel;

namespace XPTable.Models
{
    /// <summary>
    /// One row of a TableModel: its cells, left to right in column order, and a user tag.
    /// </summary>
    public class Row
    {
        /// <summary>
        /// Makes a row with no cells.
        /// </summary>
        public Row()
        {
            Cells = new CellCollection(this);
        }

        /// <summary>
        /// The cells; a row may hold fewer cells than there are columns.
        /// </summary>
        public CellCollection Cells { get; }

        /// <summary>
        /// Position of the row in its TableModel; -1 when in none.
        /// </summary>
        public int Index => Rows?.IndexOf(this) ?? -1;

        /// <summary>
        /// Any object the user keeps with the row.
        /// </summary>
        public object Tag { get; set; }

        internal RowCollection Rows { get; set; }

        internal void Changed()
        {
            Rows?.Changed();
        }
    }

    /// <summary>
    /// The cells of a Row.
    /// </summary>
    public class CellCollection : Collection<Cell>
    {
        private readonly Row m_row;

        internal CellCollection(Row row)
        {
            m_row = row;
        }

        /// <summary>
        /// Adds cell to the row and redraws the table.
        /// </summary>
        protected override void InsertItem(int index, Cell item)
        {
            item.Row = m_row;
            base.InsertItem(index, item);
            m_row.Changed();
        }
    }
}
