using System.Collections.Generic;
using System.IO;
using ExcelDataReader;

namespace WeldMonitorCommonClasses.Model
{
    /// <summary>
    /// Reads the first sheet of an Excel workbook (.xls or .xlsx) and closes the file. GetNext moves
    /// to the next row; GetColumn gives a cell of that row as text, "" past the row's last cell or
    /// after the last row.
    /// </summary>
    public class ExcelReader
    {
        private readonly List<object[]> rows = new List<object[]>();
        private int row = -1;

        public ExcelReader(string fileName)
        {
            using (IExcelDataReader reader = ExcelReaderFactory.CreateReader(File.Open(fileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
            {
                while (reader.Read())
                {
                    object[] values = new object[reader.FieldCount];
                    for (int column = 0; column < values.Length; column++)
                    {
                        values[column] = reader.GetValue(column);
                    }
                    rows.Add(values);
                }
            }
        }

        public void GetNext()
        {
            row++;
        }

        public string GetColumn(int column)
        {
            if (row >= rows.Count || column >= rows[row].Length)
            {
                return "";
            }
            return rows[row][column]?.ToString() ?? "";
        }
    }
}
