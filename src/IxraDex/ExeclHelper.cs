using System.Data;
using System.IO;
using NPOI.SS.UserModel;

namespace NPOITest
{
    public static class ExeclHelper
    {
        /// <summary>
        /// Reads one sheet of an .xls or .xlsx workbook into a table of text columns. With
        /// isFirstRowColumn the first row names the columns; the file is opened read-only, so a
        /// workbook open elsewhere can still be read. Whole numbers read as "10", not "10.0".
        /// </summary>
        public static DataTable ExcelToDataTable(string fileName, string sheetName, bool isFirstRowColumn)
        {
            using (var stream = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                IWorkbook workbook = WorkbookFactory.Create(stream);
                ISheet sheet = workbook.GetSheet(sheetName) ?? throw new IOException("no sheet " + sheetName + " in " + fileName);
                var formatter = new DataFormatter();
                var table = new DataTable(sheetName);
                IRow first = sheet.GetRow(sheet.FirstRowNum);
                if (first == null)
                    return table;
                for (int c = 0; c < first.LastCellNum; c++)
                {
                    string name = isFirstRowColumn ? formatter.FormatCellValue(first.GetCell(c)) : "Column" + (c + 1);
                    table.Columns.Add(name.Length > 0 && !table.Columns.Contains(name) ? name : "Column" + (c + 1));
                }
                for (int r = isFirstRowColumn ? sheet.FirstRowNum + 1 : sheet.FirstRowNum; r <= sheet.LastRowNum; r++)
                {
                    IRow row = sheet.GetRow(r);
                    if (row == null)
                        continue;
                    DataRow dr = table.NewRow();
                    for (int c = 0; c < table.Columns.Count; c++)
                        dr[c] = formatter.FormatCellValue(row.GetCell(c));
                    table.Rows.Add(dr);
                }
                return table;
            }
        }
    }
}
