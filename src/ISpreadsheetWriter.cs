using System;

namespace Moonlit.Office.Spreadsheet
{
    /// <summary>
    /// Sets values by row and heading, then saves the workbook to bytes.
    /// </summary>
    public interface ISpreadsheetWriter : IDisposable
    {
        void Set(int rowIndex, string title, string value);

        void Set(int rowIndex, string title, DateTime value);

        void Set(int rowIndex, string title, decimal value);

        byte[] Save();
    }
}
