namespace Moonlit.Office.Spreadsheet
{
    /// <summary>
    /// Opens a legacy binary workbook for reading, or starts a new one-sheet workbook.
    /// </summary>
    public interface ISpreadsheetFactory
    {
        ISpreadsheetReader OpenReader(byte[] bytes);

        ISpreadsheetWriter Create(string fileTitle, string[] titles);
    }
}
