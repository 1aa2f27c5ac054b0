/*
 * Reads rows of a legacy binary Excel workbook held in memory, and finds cells by the text of
 * their header row. Open consumes the first row as titles and maps each title to its column.
 * Callers then call Read to reach each data row and fetch values by title. Every getter throws
 * ExcelReadException for an unknown title.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Text;
using ExcelDataReader;

namespace Moonlit.Office.Spreadsheet
{
    internal class SpreadsheetReader : ISpreadsheetReader
    {
        private readonly IExcelDataReader _excelReader;
        private readonly IDictionary<string, int> _title2Index;

        public static SpreadsheetReader Open(byte[] bytes)
        {
            // ExcelDataReader decodes legacy workbooks with code pages such as 1252, which modern
            // .NET has only once this provider is registered.
            Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
            var excelReader = ExcelReaderFactory.CreateBinaryReader(new MemoryStream(bytes));
            // A workbook with no sheets, or with no first row, has no header. The reader is
            // disposed before each throw, because the caller gets nothing back to dispose.
            if (excelReader.ResultsCount == 0)
            {
                excelReader.Dispose();
                throw new ExcelReadException("EXCEL文件未包含标题");
            }
            if (!excelReader.Read())
            {
                excelReader.Dispose();
                throw new ExcelReadException("EXCEL文件未包含标题");
            }
            var title2Index = new Dictionary<string, int>();
            // Blank header cells are skipped, so those columns cannot be addressed. A repeated
            // title maps to its last column: Name in columns 0 and 3 maps to 3.
            for (var i = 0; i < excelReader.FieldCount; i++)
            {
                var title = excelReader.GetString(i);
                if (!string.IsNullOrEmpty(title))
                {
                    title2Index[title] = i;
                }
            }
            return new SpreadsheetReader(excelReader, title2Index);
        }

        private SpreadsheetReader(IExcelDataReader excelReader, IDictionary<string, int> title2Index)
        {
            _excelReader = excelReader;
            _title2Index = title2Index;
        }

        public void Dispose()
        {
            _excelReader?.Dispose();
        }

        /// <summary>
        /// Open has already consumed the header, so the first call moves to the first data row.
        /// </summary>
        public bool Read()
        {
            return _excelReader.Read();
        }

        public DateTime GetDateTime(string title)
        {
            return GetDateTimeInternal(GetIndex(title, true));
        }

        private DateTime GetDateTimeInternal(int index)
        {
            return _excelReader.GetDateTime(index);
        }

        private int GetIndex(string title, bool throwException)
        {
            if (_title2Index.TryGetValue(title, out var index))
            {
                return index;
            }
            if (throwException)
            {
                throw new ExcelReadException($"标题{title}未包含在Excel文件中");
            }
            return -1;
        }

        public string GetString(string title)
        {
            return GetStringInternal(GetIndex(title, true));
        }

        public int GetInt32(string title)
        {
            return GetInt32Internal(GetIndex(title, true));
        }

        private int GetInt32Internal(int index)
        {
            // Numeric cells arrive as double, and Convert rounds half to even, so 2.5 gives 2. A
            // null value gives 0.
            return Convert.ToInt32(_excelReader.GetValue(index));
        }

        private string GetStringInternal(int index)
        {
            return _excelReader.GetString(index);
        }


        public decimal GetDecimal(string title)
        {
            return GetDecimalInternal(GetIndex(title, true));
        }

        private decimal GetDecimalInternal(int index)
        {
            // As with integers, a null value gives 0.
            return Convert.ToDecimal(_excelReader.GetValue(index));
        }
    }
}
