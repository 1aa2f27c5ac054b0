/*
 * Hands out spreadsheet readers over existing workbook bytes, and writers that build a new
 * single-sheet workbook in memory.
 */
namespace Moonlit.Office.Spreadsheet
{
    public class SpreadsheetFactory : ISpreadsheetFactory
    {
        public ISpreadsheetReader OpenReader(byte[] bytes)
        {
            return SpreadsheetReader.Open(bytes);
        }

        public ISpreadsheetWriter Create(string fileTitle, string[] titles)
        {
            return SpreadsheetWriter.Create(fileTitle, titles);
        }
    }
}
