// Stand-in for the third-party XPTable grid's ColumnModel, written from its callers in Generate2.
using System.Collections.ObjectModel;

namespace XPTable.Models
{
    /// <summary>
    /// The columns a Table shows and the height of their header.
    /// </summary>
    public class ColumnModel
    {
        /// <summary>
        /// The columns, left to right.
        /// </summary>
        public ColumnCollection Columns { get; } = new ColumnCollection();

        /// <summary>
        /// Height of the header in pixels.
        /// </summary>
        public int HeaderHeight { get; set; } = 20;
    }

    /// <summary>
    /// The columns of a ColumnModel.
    /// </summary>
    public class ColumnCollection : Collection<Column>
    {
        internal ColumnCollection()
        {
        }

        /// <summary>
        /// Appends columns in order.
        /// </summary>
        public void AddRange(Column[] columns)
        {
            foreach (Column column in columns)
            {
                Add(column);
            }
        }
    }
}
