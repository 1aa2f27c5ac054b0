/*
 * Checks the reader against fixture workbooks: each Read advances one data row, getters fetch
 * typed values by heading, and both an unknown heading and a workbook without a heading row raise
 * ExcelReadException.
 */
using System;
using System.IO;
using Xunit;

namespace Moonlit.Office.Spreadsheet.Tests
{
    public class ReaderTests
    {
        private static ISpreadsheetReader Open(string file)
        {
            // Fixtures are resolved against the test output directory, so the .xls files must be
            // copied there with the build.
            return new SpreadsheetFactory().OpenReader(File.ReadAllBytes(Path.Combine(AppContext.BaseDirectory, file)));
        }

        [Fact]
        public void ReadsEachRowByHeading()
        {
            using var reader = Open("orders.xls");
            Assert.True(reader.Read());
            Assert.Equal("Apple", reader.GetString("Name"));
            Assert.Equal(3, reader.GetInt32("Quantity"));
            Assert.Equal(1.25m, reader.GetDecimal("Price"));
            Assert.Equal(new DateTime(2024, 5, 6), reader.GetDateTime("Date"));
            Assert.True(reader.Read());
            Assert.Equal("Pear", reader.GetString("Name"));
            Assert.Equal(12, reader.GetInt32("Quantity"));
            Assert.Equal(0.5m, reader.GetDecimal("Price"));
            Assert.Equal(new DateTime(2024, 12, 31), reader.GetDateTime("Date"));
            // Read returns false once both data rows are consumed.
            Assert.False(reader.Read());
        }

        [Fact]
        public void MissingHeadingsThrow()
        {
            using var reader = Open("orders.xls");
            reader.Read();
            Assert.Throws<ExcelReadException>(() => reader.GetString("Total"));
            // Here the failure comes from OpenReader itself, before any Read call.
            Assert.Throws<ExcelReadException>(() => Open("empty.xls"));
        }
    }
}
