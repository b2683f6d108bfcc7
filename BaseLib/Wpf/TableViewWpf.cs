/*
 * Shows an ITableModel in a read-only WPF DataGrid. Setting TableModel builds one text column per
 * model column, each bound by position to a Row wrapper. Invalidate replaces the items with one
 * Row per model row. Row raises no change notices, so a change to the model shows after
 * Invalidate.
 */
using System.Linq;
using System.Windows.Controls;
using System.Windows.Data;
using BaseLib.Forms.Table;

namespace BaseLib.Wpf
{
    /// <summary>Shows the rows of an <see cref="ITableModel"/>, one column each, read-only.</summary>
    public class TableViewWpf : DataGrid
    {
        private ITableModel model;

        public TableViewWpf()
        {
            AutoGenerateColumns = false;
            IsReadOnly = true;
            CanUserAddRows = false;
        }

        public ITableModel TableModel
        {
            get => model;
            // The value must not be null, because its column count is read at once.
            set
            {
                model = value;
                Columns.Clear();
                for (int c = 0; c < model.ColumnCount; c++)
                {
                    Columns.Add(new DataGridTextColumn
                    {
                        Header = model.GetColumnName(c), Width = model.GetColumnWidth(c),
                        Visibility = model.GetColumnVisibility(c), Binding = new Binding("[" + c + "]")
                    });
                }
                Invalidate(true);
            }
        }

        /// <summary>The model's indices of the selected rows.</summary>
        public int[] GetSelectedRows()
        {
            // Items are always Row objects, so the cast holds. Index is the row's position in the
            // model.
            return SelectedItems.Cast<Row>().Select(r => r.Index).ToArray();
        }

        /// <summary>Shows the model's rows and entries anew (the whole table, whatever the argument).</summary>
        public void Invalidate(bool invalidateChildren)
        {
            // Replacing ItemsSource resets the grid's items, and its selection along with them.
            ItemsSource = Enumerable.Range(0, model.RowCount).Select(i => new Row(model, i)).ToArray();
        }

        private class Row
        {
            private readonly ITableModel model;
            public readonly int Index;

            public Row(ITableModel model, int index)
            {
                this.model = model;
                Index = index;
            }

            public object this[int column] => model.GetEntry(Index, column);
        }
    }
}
