using System.IO;
using ExcelDataReader;

namespace WeldMonitorCommonClasses.Model
{
    /// <summary>
    /// Reads the first sheet of an Excel workbook (.xls or .xlsx) row by row. GetNext moves to
    /// the next row; GetColumn gives a cell of that row as text, "" past the row's last cell or
    /// after the last row.
    /// </summary>
    public class ExcelReader
    {
        private readonly IExcelDataReader reader;
        private bool onRow = false;

        public ExcelReader(string fileName)
        {
            reader = ExcelReaderFactory.CreateReader(File.Open(fileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite));
        }

        public void GetNext()
        {
            onRow = reader.Read();
            if (!onRow)
            {
                // The file is closed once the last row has been read.
                reader.Dispose();
            }
        }

        public string GetColumn(int column)
        {
            if (!onRow || column >= reader.FieldCount)
            {
                return "";
            }
            return reader.GetValue(column)?.ToString() ?? "";
        }
    }
}
