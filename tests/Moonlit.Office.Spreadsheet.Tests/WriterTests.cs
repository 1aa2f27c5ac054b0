/*
 * Writes a workbook, reopens the saved bytes with the Open XML SDK and checks the layout: heading
 * row first, rows sorted by index, text and dates as string cells, numbers as untyped invariant
 * text.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;
using Xunit;

namespace Moonlit.Office.Spreadsheet.Tests
{
    public class WriterTests
    {
        [Fact]
        public void WritesValuesUnderTheirHeadings()
        {
            var culture = CultureInfo.CurrentCulture;
            // German culture uses a comma decimal separator, so a culture-dependent number format
            // would fail the numeric assertions below.
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            byte[] bytes;
            try
            {
                using var writer = new SpreadsheetFactory().Create("订单", new[] { "Name", "Date", "Price" });
                // Cells are set out of order, highest row index first, so the assertions below
                // show Save sorts them.
                writer.Set(2, "Price", 0.75m);
                writer.Set(2, "Name", "梨");
                // The Thai culture uses the Buddhist calendar, so this checks the date text
                // ignores the current calendar.
                CultureInfo.CurrentCulture = new CultureInfo("th-TH");
                writer.Set(0, "Date", new DateTime(2024, 5, 6, 13, 30, 0));
                CultureInfo.CurrentCulture = new CultureInfo("de-DE");
                writer.Set(0, "Name", "苹果");
                writer.Set(0, "Price", 1234.5m);
                writer.Set(1, "Name", "桃子");
                bytes = writer.Save();
            }
            finally
            {
                CultureInfo.CurrentCulture = culture;
            }

            using var document = SpreadsheetDocument.Open(new MemoryStream(bytes), false);
            var rows = document.WorkbookPart.WorksheetParts.First().Worksheet.GetFirstChild<SheetData>()
                .Elements<Row>().Select(row => row.Elements<Cell>().ToArray()).ToArray();
            Assert.Equal(4, rows.Length);
            AssertText(rows[0], "Name", "Date", "Price");
            AssertText(rows[1], "苹果", "2024-05-06");
            AssertText(rows[2], "桃子");
            AssertText(rows[3], "梨");
            // The Date column of the last row was never set, yet a blank cell still holds its
            // position.
            Assert.Null(rows[3][1].CellValue);
            Assert.Equal("1234.5", rows[1][2].CellValue.Text);
            // A null DataType marks the cell as a plain number rather than text.
            Assert.Null(rows[1][2].DataType);
            Assert.Equal("0.75", rows[3][2].CellValue.Text);
        }

        private static void AssertText(Cell[] cells, params string[] texts)
        {
            for (var i = 0; i < texts.Length; i++)
            {
                Assert.Equal(CellValues.String, cells[i].DataType.Value);
                Assert.Equal(texts[i], cells[i].CellValue.Text);
            }
        }

        [Fact]
        public void UnknownHeadingThrows()
        {
            using var writer = new SpreadsheetFactory().Create("订单", new[] { "Name" });
            Assert.Throws<ExcelReadException>(() => writer.Set(0, "Price", 1m));
        }
    }
}
