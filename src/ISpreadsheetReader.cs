using System;

namespace Moonlit.Office.Spreadsheet
{
    /// <summary>
    /// Reads a workbook row by row, fetching values by heading.
    /// </summary>
    public interface ISpreadsheetReader : IDisposable
    {
        bool Read();

        string GetString(string title);

        int GetInt32(string title);

        decimal GetDecimal(string title);

        DateTime GetDateTime(string title);
    }
}
