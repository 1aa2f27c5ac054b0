/*
 * Builds a one-sheet workbook in an in-memory stream, with the given titles as its first row, and
 * fills cells by zero-based data row and title. Each Set resolves the title to a column position,
 * pads the sheet with empty rows and cells until that position exists, and then stores the value.
 * Save writes the document and returns its bytes.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;

namespace Moonlit.Office.Spreadsheet
{
    internal class SpreadsheetWriter : ISpreadsheetWriter
    {
        private readonly List<string> _cellTitles;
        private readonly WorkbookPart _workbookpart;
        private readonly SpreadsheetDocument _spreadsheetDocument;
        private readonly MemoryStream _stream;

        private SpreadsheetWriter(string[] cellTitles, WorkbookPart workbookpart, SpreadsheetDocument spreadsheetDocument, MemoryStream stream)
        {
            // When titles repeat, IndexOf in GetIndex uses the first match.
            _cellTitles = cellTitles.ToList();
            _workbookpart = workbookpart;
            _spreadsheetDocument = spreadsheetDocument;
            _stream = stream;
        }

        public byte[] Save()
        {
            // Closing flushes the package into the stream, so it must come before ToArray.
            _workbookpart.Workbook.Save();
            _spreadsheetDocument.Close();
            return _stream.ToArray();
        }

        public static ISpreadsheetWriter Create(string fileTitle, string[] cellTitles)
        {
            var stream = new MemoryStream();
            var spreadsheetDocument = SpreadsheetDocument.Create(stream, SpreadsheetDocumentType.Workbook);

            WorkbookPart workbookpart = spreadsheetDocument.AddWorkbookPart();
            workbookpart.Workbook = new Workbook();

            WorksheetPart worksheetPart = workbookpart.AddNewPart<WorksheetPart>();
            worksheetPart.Worksheet = new Worksheet(new SheetData());

            // The sheet takes fileTitle as its name and is linked to worksheetPart through its
            // relationship id.
            Sheets sheets = spreadsheetDocument.WorkbookPart.Workbook.AppendChild(new Sheets());
            Sheet sheet = new Sheet()
            {
                Id = spreadsheetDocument.WorkbookPart.GetIdOfPart(worksheetPart),
                SheetId = 1,
                Name = fileTitle,
            };
            sheets.Append(sheet);
            var sheetData = worksheetPart.Worksheet.GetFirstChild<SheetData>();
            var row = new Row() { RowIndex = 1 };
            // Inserting each title at the front while walking backwards keeps the given order: A,
            // B, C inserts C, then B, then A, giving A B C.
            foreach (var cellTitle in cellTitles.Reverse())
            {
                var cell = new Cell
                {
                    CellValue = new CellValue(cellTitle),
                    DataType = CellValues.String,
                };
                row.InsertAt(cell, 0);
            }
            // The header occupies sheet position 0, which is why SetInternal shifts data rows by
            // one.
            sheetData.InsertAt(row, 0);

            return new SpreadsheetWriter(cellTitles, workbookpart, spreadsheetDocument, stream);
        }

        public void Dispose()
        {
            _stream.Dispose();
        }

        public void Set(int rowIndex, string title, DateTime value)
        {
            var index = GetIndex(title);
            // Dates are written as Gregorian yyyy-MM-dd text, so the time part is dropped.
            SetInternal(rowIndex, index, new CellValue(value.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture)), CellValues.String);
        }

        public void Set(int rowIndex, string title, string value)
        {
            var index = GetIndex(title);
            SetInternal(rowIndex, index, new CellValue(value), CellValues.String);
        }

        /// <summary>
        /// A null dataType leaves the cell a number.
        /// </summary>
        private void SetInternal(int rowIndex, int index, CellValue cellValue, EnumValue<CellValues> dataType)
        {
            // Data row 0 lands at sheet position 1, just below the header.
            rowIndex++;
            var row = GetOrCreateRow(rowIndex);
            var cell = GetCell(index, row);
            cell.CellValue = cellValue;
            cell.DataType = dataType;
        }

        /// <summary>
        /// Cells are found by position, not by cell reference. Writing column index 2 into an empty
        /// row appends three empty cells and returns the third.
        /// </summary>
        private static Cell GetCell(int index, Row row)
        {
            while (row.Elements<Cell>().Count() < index + 1)
            {
                row.Append(new Cell());
            }
            return row.Elements<Cell>().Skip(index).First();
        }

        /// <summary>
        /// Rows are padded the same way in the first worksheet. With only the header present,
        /// rowIndex 3 appends three empty rows and returns the last.
        /// </summary>
        private Row GetOrCreateRow(int rowIndex)
        {
            var worksheetPart = _workbookpart.WorksheetParts.First();
            var sheetData = worksheetPart.Worksheet.GetFirstChild<SheetData>();
            while (sheetData.Elements<Row>().Count() < rowIndex + 1)
            {
                sheetData.Append(new Row());
            }
            return sheetData.Elements<Row>().Skip(rowIndex).First();
        }

        private int GetIndex(string title)
        {
            var index = _cellTitles.IndexOf(title);
            if (index < 0)
            {
                throw new ExcelReadException("不存在标题" + title);
            }
            return index;
        }

        public void Set(int rowIndex, string title, decimal value)
        {
            var index = GetIndex(title);
            // Numbers are written in the invariant format that SpreadsheetML expects.
            SetInternal(rowIndex, index, new CellValue(value.ToString(CultureInfo.InvariantCulture)), null);
        }
    }
}
