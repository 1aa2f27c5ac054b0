using System;

namespace Moonlit.Office.Spreadsheet
{
    /// <summary>
    /// Thrown when a workbook lacks a heading row or a heading that is asked for.
    /// </summary>
    public class ExcelReadException : Exception
    {
        public ExcelReadException(string message)
            : base(message)
        {
        }
    }
}
