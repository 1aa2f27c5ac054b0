using System;
using System.IO;
using Moonlit.Office.Spreadsheet;

// Reads Name, Quantity, Price and Date from the .xls named first, and writes each row's amount
// to the .xlsx named second.
ISpreadsheetFactory factory = new SpreadsheetFactory();
using var reader = factory.OpenReader(File.ReadAllBytes(args[0]));
using var writer = factory.Create("Totals", new[] { "Name", "Date", "Amount" });
var rowIndex = 0;
while (reader.Read())
{
    writer.Set(rowIndex, "Name", reader.GetString("Name"));
    writer.Set(rowIndex, "Date", reader.GetDateTime("Date"));
    writer.Set(rowIndex, "Amount", reader.GetInt32("Quantity") * reader.GetDecimal("Price"));
    rowIndex++;
}
File.WriteAllBytes(args[1], writer.Save());
Console.WriteLine($"{rowIndex} rows written to {args[1]}");
