// Stand-in for the third-party XPTable grid's Cell, written from its callers in Generate2.
using System;

namespace XPTable.Models
{
    /// <summary>
    /// One cell of a Row: a value (text, or a decimal in a NumberColumn), an enabled state and a
    /// user tag.
    /// </summary>
    public class Cell
    {
        private object m_data;
        private bool m_enabled = true;

        /// <summary>
        /// Makes a cell holding value.
        /// </summary>
        public Cell(object value)
        {
            m_data = value;
        }

        /// <summary>
        /// The row that holds the cell.
        /// </summary>
        public Row Row { get; internal set; }

        /// <summary>
        /// The value as shown; setting it replaces the value.
        /// </summary>
        public string Text
        {
            get { return m_data is decimal ? ((decimal)m_data).ToString("0.####") : Convert.ToString(m_data); }
            set { Data = value; }
        }

        /// <summary>
        /// False: the cell is drawn grey and ignores clicks.
        /// </summary>
        public bool Enabled
        {
            get { return m_enabled; }
            set { m_enabled = value; Row?.Changed(); }
        }

        /// <summary>
        /// Any object the user keeps with the cell.
        /// </summary>
        public object Tag { get; set; }

        internal object Data
        {
            get { return m_data; }
            set { m_data = value; Row?.Changed(); }
        }
    }
}
