/*
 * Fills a Word template and an Excel template with sample data, writes filled.docx and filled.xlsx
 * into the folder named by the first argument (or "out" when none is given), and prints both
 * paths. Both templates are read from the application's base directory, and DOCX and XLSX share
 * one temporary folder. The Word steps run in a set order. First marks are substituted, then text,
 * a table and a paragraph are inserted before their placemarks. Then the template table is
 * dropped, and only after that are the placemarks deleted.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using cz.belletix.LibOpenXML.DocxElement;
using cz.belletix.OpenXML.LibXLSX;

namespace Example
{
    /// <summary>
    /// Fills template.docx and template.xlsx and writes them into the folder given as the argument.
    /// </summary>
    internal static class Program
    {
        private static void Main(string[] args)
        {
            // CreateDirectory also succeeds on an existing folder, so a rerun overwrites both
            // output files.
            string outDir = Directory.CreateDirectory(args.Length > 0 ? args[0] : "out").FullName;
            string templates = AppDomain.CurrentDomain.BaseDirectory;
            string temp = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "openxml-example")).FullName;

            var docx = new DOCX(temp, templates, "template.docx");
            docx.Substitute(new Dictionary<string, string> { { "customer", "Example Ltd." }, { "date", DateTime.Today.ToString("yyyy-MM-dd") } });
            docx.AddText("items", "Delivery within five days.", "Payment by invoice.");
            var orders = new DataTable();
            orders.Columns.Add("Product");
            orders.Columns.Add("Quantity");
            orders.Rows.Add("Paper", "10");
            orders.Rows.Add("Ink", "2");
            orders.Rows.Add("Pens", "25");
            // No caption is set on the columns, and Caption defaults to the column name, so the
            // header row reads Product and Quantity.
            docx.AddTable("orders", "table", orders, true);
            docx.DeleteTableTemplate("orders");
            docx.CreateParagraph("note", new Paragraph { Text = "Thank you for your [B]order[N]." });
            foreach (string mark in new[] { "items", "table", "note", "remove" }) docx.DeletePlaceMark(mark);
            string docxPath = Path.Combine(outDir, "filled.docx");
            File.WriteAllBytes(docxPath, docx.GetOpenXMLFile());

            var xlsx = new XLSX(temp, templates, "template.xlsx");
            xlsx.WriteCell("Data", "A", 2, "Paper", "Text");
            xlsx.WriteCell("Data", "B", 2, 10.5, "Number");
            xlsx.WriteCell("Data", "C", 2, DateTime.Today, "Date");
            xlsx.WriteCell("Data", "A", 4, "Prices include VAT.", "Text");
            xlsx.MergeCells("Data", "A4", "C4");
            xlsx.WriteCell("Data", "A", 5, "Our website", "Text");
            xlsx.WriteHyperlink("Data", "A", 5, "Our website", "https://example.org/");
            string xlsxPath = Path.Combine(outDir, "filled.xlsx");
            File.WriteAllBytes(xlsxPath, xlsx.GetOpenXMLFile());

            Console.WriteLine(docxPath);
            Console.WriteLine(xlsxPath);
        }
    }
}
