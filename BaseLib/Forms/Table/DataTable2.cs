/*
 * Keeps a table of untyped entries in a System.Data.DataTable, with each column's width and
 * visibility in lists beside it, and serves all three to a view through ITableModel. A row is made
 * with NewRow, filled through DataRow2's indexer, and counted by RowCount only once AddRow has
 * added it. DataRow2 wraps a DataRow and exposes only its indexer by column position.
 */
using System.Collections.Generic;
using System.Data;
using System.Windows;

namespace BaseLib.Forms.Table
{
    public enum ColumnType
    {
        ObjectFile
    }

    /// <summary>What a table view shows and edits.</summary>
    public interface ITableModel
    {
        int RowCount { get; }
        int ColumnCount { get; }
        string GetColumnName(int column);
        int GetColumnWidth(int column);
        Visibility GetColumnVisibility(int column);
        object GetEntry(int row, int column);
        void SetEntry(int row, int column, object value);
    }

    /// <summary>A table of objects; an empty entry reads as DBNull.Value.</summary>
    public class DataTable2 : ITableModel
    {
        private readonly DataTable table;
        /// <summary>
        /// One entry per column, at the same index as in table.Columns. AddColumn is the only
        /// method that adds to these lists and to the columns, so all three stay in step.
        /// </summary>
        private readonly List<int> widths = new List<int>();
        private readonly List<Visibility> visibilities = new List<Visibility>();

        public DataTable2(string name, string description)
        {
            table = new DataTable(name);
        }

        public int RowCount => table.Rows.Count;
        public int ColumnCount => table.Columns.Count;

        /// <summary>Adds a column; its entries (of any type, here file paths) are shown as text.</summary>
        public void AddColumn(string name, int width, ColumnType type, string description, Visibility visibility)
        {
            // Typed object so that any value can be stored. An entry never set reads as
            // DBNull.Value, the DataTable default.
            table.Columns.Add(new DataColumn(name, typeof(object)));
            widths.Add(width);
            visibilities.Add(visibility);
        }

        /// <summary>
        /// The row has the table's columns but is not yet in Rows. It takes no row index until
        /// AddRow adds it.
        /// </summary>
        public DataRow2 NewRow()
        {
            return new DataRow2(table.NewRow());
        }

        /// <summary>
        /// DataTable rejects a row that is already in its Rows, or that was made by another table.
        /// </summary>
        public void AddRow(DataRow2 row)
        {
            table.Rows.Add(row.Row);
        }

        /// <summary>
        /// A new wrapper on each call, over the stored row itself, so writes through it change the
        /// table.
        /// </summary>
        public DataRow2 GetRow(int row)
        {
            return new DataRow2(table.Rows[row]);
        }

        public string GetColumnName(int column)
        {
            return table.Columns[column].ColumnName;
        }

        public int GetColumnWidth(int column)
        {
            return widths[column];
        }

        public Visibility GetColumnVisibility(int column)
        {
            return visibilities[column];
        }

        public object GetEntry(int row, int column)
        {
            return table.Rows[row][column];
        }

        public void SetEntry(int row, int column, object value)
        {
            table.Rows[row][column] = value;
        }
    }

    public class DataRow2
    {
        internal readonly DataRow Row;

        internal DataRow2(DataRow row)
        {
            Row = row;
        }

        public object this[int column]
        {
            get => Row[column];
            set => Row[column] = value;
        }
    }
}
