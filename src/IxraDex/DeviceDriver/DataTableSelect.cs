using System.Data;
using System.Linq;

namespace IxraDex.DeviceDriver
{
    /// <summary>
    /// Row filters, distinct views and joins over the project tables.
    /// </summary>
    public static class DataTableSelect
    {
        /// <summary>The rows that match the filter expression; with none, an empty table with the same columns.</summary>
        public static DataTable SelectTable(DataTable dt, string filter)
        {
            DataRow[] rows = dt.Select(filter);
            return rows.Length > 0 ? rows.CopyToDataTable() : dt.Clone();
        }

        /// <summary>The distinct value combinations of the given columns.</summary>
        public static DataTable SelectDistinct(DataTable dt, string[] columns)
        {
            return dt.DefaultView.ToTable(true, columns);
        }

        /// <summary>The distinct value combinations of the given columns among the rows that match the filter.</summary>
        public static DataTable SelectDistinctGroup(DataTable dt, string filter, string[] columns)
        {
            return SelectDistinct(SelectTable(dt, filter), columns);
        }

        /// <summary>
        /// Every row of left, joined with each row of right whose keyRight value equals its
        /// keyLeft value; a left row without a match keeps empty right columns. Columns that right
        /// shares with left are taken from left.
        /// </summary>
        public static DataTable LeftJoin(DataTable left, DataTable right, string keyLeft, string keyRight)
        {
            DataTable result = left.Clone();
            var rightColumns = right.Columns.Cast<DataColumn>().Where(c => !result.Columns.Contains(c.ColumnName)).ToList();
            foreach (DataColumn c in rightColumns)
                result.Columns.Add(c.ColumnName, c.DataType);
            var byKey = right.Rows.Cast<DataRow>().ToLookup(r => r[keyRight].ToString());
            foreach (DataRow l in left.Rows)
            {
                var matches = byKey[l[keyLeft].ToString()].DefaultIfEmpty();
                foreach (DataRow r in matches)
                {
                    DataRow row = result.NewRow();
                    foreach (DataColumn c in left.Columns)
                        row[c.ColumnName] = l[c];
                    if (r != null)
                        foreach (DataColumn c in rightColumns)
                            row[c.ColumnName] = r[c.ColumnName];
                    result.Rows.Add(row);
                }
            }
            return result;
        }
    }
}
