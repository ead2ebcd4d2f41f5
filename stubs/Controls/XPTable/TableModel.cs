// Stand-in for the third-party XPTable grid's TableModel, written from its callers in Generate2.
using System;
using System.Collections.ObjectModel;

namespace XPTable.Models
{
    /// <summary>
    /// The rows a Table shows. Any change to the rows or their cells redraws the table.
    /// </summary>
    public class TableModel
    {
        /// <summary>
        /// Makes a model with no rows.
        /// </summary>
        public TableModel()
        {
            Rows = new RowCollection(this);
        }

        /// <summary>
        /// The rows, top to bottom.
        /// </summary>
        public RowCollection Rows { get; }

        internal event EventHandler Changed;

        internal void OnChanged()
        {
            Changed?.Invoke(this, EventArgs.Empty);
        }
    }

    /// <summary>
    /// The rows of a TableModel.
    /// </summary>
    public class RowCollection : Collection<Row>
    {
        private readonly TableModel m_model;

        internal RowCollection(TableModel model)
        {
            m_model = model;
        }

        /// <summary>
        /// Appends row and returns its index.
        /// </summary>
        public new int Add(Row row)
        {
            base.Add(row);
            return Count - 1;
        }

        /// <summary>
        /// Puts row in the model at index.
        /// </summary>
        protected override void InsertItem(int index, Row item)
        {
            item.Rows = this;
            base.InsertItem(index, item);
            Changed();
        }

        /// <summary>
        /// Takes the row at index out of the model.
        /// </summary>
        protected override void RemoveItem(int index)
        {
            this[index].Rows = null;
            base.RemoveItem(index);
            Changed();
        }

        internal void Changed()
        {
            m_model.OnChanged();
        }
    }
}
