/*
 * xUnit tests for the XLSX class, run against templates from Pkg.Xlsx. Each test writes a template
 * into a fresh temp directory, constructs XLSX over it, calls WriteCell, MergeCells,
 * WriteHyperlink, AddSheet or DeleteSheet, and then takes the package bytes from GetOpenXMLFile.
 * Those bytes are parsed back with the Pkg helpers and compared as joined strings. Every test
 * opens its own instances, so the tests share no state.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml;
using cz.belletix.OpenXML.LibXLSX;
using Xunit;
using static cz.belletix.OpenXML.Tests.Pkg;

namespace cz.belletix.OpenXML.Tests
{
    public class XlsxTests
    {
        /// <summary>
        /// Path of the first sheet's relationship part. It is both read back and passed as an extra
        /// template part name.
        /// </summary>
        const string SheetRels = "xl/worksheets/_rels/sheet1.xml.rels";

        /// <summary>
        /// The template lies in its own fresh directory, and the constructor gets another fresh
        /// directory as its first argument, so tests never share files.
        /// </summary>
        static XLSX Open(byte[] template)
        {
            string dir = NewDir();
            File.WriteAllBytes(Path.Combine(dir, "t.xlsx"), template);
            return new XLSX(NewDir(), dir, "t.xlsx");
        }

        static string Cells(XmlDocument sheet)
        {
            // Each cell in document order becomes r:t:s:text. A missing attribute gives an empty
            // field, so "C2:n::42" is a cell with no s.
            return string.Join(" ", Nodes(sheet, "//x:c").Cast<XmlElement>().Select(c =>
                c.GetAttribute("r") + ":" + c.GetAttribute("t") + ":" + c.GetAttribute("s") + ":" + c.InnerText));
        }

        [Fact]
        public void WriteCellWritesEachValueTypeWithANamedStyle()
        {
            var xlsx = Open(Xlsx());
            Assert.True(xlsx.IsStyle("Text"));
            Assert.False(xlsx.IsStyle("Nope"));
            // "Free" is in the shared strings, but no cell of the Styles sheet names it, so it is
            // not a style.
            Assert.False(xlsx.IsStyle("Free"));
            Assert.True(xlsx.IsSheet("Data"));
            // The Styles sheet is taken out of the workbook.
            Assert.False(xlsx.IsSheet("Styles"));

            xlsx.WriteCell("Data", "B", 2, "hello", "Text");
            xlsx.WriteCell("Data", "A", 2, 1.5, "Num");
            xlsx.WriteCell("Data", "C", 2, 42, "Plain");
            xlsx.WriteCell("Data", "D", 2, 2.25m, "Num");
            xlsx.WriteCell("Data", "E", 2, new DateTime(2024, 1, 31), "Num");
            xlsx.WriteCell("Data", "F", 2, " =A2*2", "Num");
            xlsx.WriteCell("Data", "G", 2, DBNull.Value, "Text");
            // A1 is written last but is expected first in the sheet, and "hello" is written a
            // second time to check that it is not added to the shared strings again.
            xlsx.WriteCell("Data", "A", 1, "hello", "Text");

            byte[] pkg = xlsx.GetOpenXMLFile();
            // "hello" is appended as shared string 4 after the four template strings, and A1
            // reuses index 4. Text maps to s=1, Num to s=2 and Plain to no s. " =A2*2" becomes a
            // t="str" cell whose text is what follows the "=". The DateTime is expected as its
            // serial day number.
            Assert.Equal("A1:s:1:4 A2:n:2:1.5 B2:s:1:4 C2:n::42 D2:n:2:2.25 E2:n:2:45322 F2:str:2:A2*2 G2:s:1:5",
                Cells(Part(pkg, "xl/worksheets/sheet1.xml")));
            // DBNull adds an empty shared string at index 5, which gives the trailing empty item.
            Assert.Equal("Text | Num | Plain | Free | hello | ", Texts(Part(pkg, "xl/sharedStrings.xml"), "//x:si"));
            Assert.Equal("Data", Texts(Part(pkg, "xl/workbook.xml"), "//x:sheet/@name"));
            Assert.Null(Raw(pkg, "xl/worksheets/sheet2.xml"));
            // Removing the Styles sheet also removes its part and its content-type Override.
            Assert.Empty(Nodes(Part(pkg, "[Content_Types].xml"), "//ct:Override[@PartName='/xl/worksheets/sheet2.xml']"));
        }

        [Fact]
        public void WriteCellKeepsRowsAndColumnsInOrderAndReplacesACell()
        {
            // Trace: C3 adds row 3 after row 2. AA2 goes after B2, because columns are ordered by
            // number, not text. A2 goes before B2. B2 replaces the existing cell's value, adding
            // no second cell. A1 adds row 1 before row 2.
            var xlsx = Open(Xlsx("<sheetData><row r=\"2\"><c r=\"B2\"><v>1</v></c></row></sheetData>"));
            xlsx.WriteCell("Data", "C", 3, 3, "Plain");
            xlsx.WriteCell("Data", "AA", 2, 27, "Plain");
            xlsx.WriteCell("Data", "A", 2, 0, "Plain");
            xlsx.WriteCell("Data", "B", 2, 2, "Plain");
            xlsx.WriteCell("Data", "A", 1, 0, "Plain");

            Assert.Equal("A1:n::0 A2:n::0 B2:n::2 AA2:n::27 C3:n::3", Cells(Part(xlsx.GetOpenXMLFile(), "xl/worksheets/sheet1.xml")));
        }

        [Fact]
        public void WriteCellRefusesAnUnknownStyleSheetColumnOrValueType()
        {
            var xlsx = Open(Xlsx());
            Assert.Equal("Nezámý styl Nope", Assert.Throws<Exception>(() => xlsx.WriteCell("Data", "A", 1, "x", "Nope")).Message);
            Assert.Equal("Nezámý list Styles", Assert.Throws<Exception>(() => xlsx.WriteCell("Styles", "A", 1, "x", "Text")).Message);
            // WriteCell rejects a lower-case column letter, although ColumnToInt below accepts
            // one.
            Assert.Equal("Nezámý sloupec a", Assert.Throws<Exception>(() => xlsx.WriteCell("Data", "a", 1, "x", "Text")).Message);
            Assert.Equal("Nezámý sloupec ABCD", Assert.Throws<Exception>(() => xlsx.WriteCell("Data", "ABCD", 1, "x", "Text")).Message);
            Assert.Equal("Nezámý sloupec A1", Assert.Throws<Exception>(() => xlsx.WriteCell("Data", "A1", 1, "x", "Text")).Message);
            Assert.Equal("Neznamy typ dat System.Guid", Assert.Throws<Exception>(() => xlsx.WriteCell("Data", "A", 1, Guid.Empty, "Text")).Message);

            // The constructor itself throws when no sheet is named Styles.
            Assert.Equal("Nenalezen list Styles", Assert.Throws<Exception>(() => Open(Xlsx("<sheetData/>", false))).Message);
        }

        [Fact]
        public void MergeCellsAndHyperlinksAreWrittenIntoTheSheet()
        {
            // pageMargins follows sheetData, so the merge and hyperlink blocks must be inserted
            // between them; the Shape check below expects that order.
            var xlsx = Open(Xlsx("<sheetData/><pageMargins left=\"0.7\" right=\"0.7\" top=\"0.75\" bottom=\"0.75\" header=\"0.3\" footer=\"0.3\"/>"));
            xlsx.MergeCells("Data", "A1", "B1");
            xlsx.MergeCells("Data", "A2", "A3");
            xlsx.WriteHyperlink("Data", "A", 1, "site", "https://example.org/");
            xlsx.WriteHyperlink("Data", "A", 2, "there", "Data!C5");
            Assert.Equal("Neexistuje list X", Assert.Throws<Exception>(() => xlsx.MergeCells("X", "A1", "B1")).Message);
            Assert.Equal("Neexistuje list X", Assert.Throws<Exception>(() => xlsx.WriteHyperlink("X", "A", 1, "a", "b")).Message);
            // The relationship for the web link already exists before the package is built.
            Assert.Equal("rId1", Texts(xlsx.GetSheetRels("Data"), "//rr:Relationship/@Id"));

            byte[] pkg = xlsx.GetOpenXMLFile();
            var sheet = Part(pkg, "xl/worksheets/sheet1.xml");
            Assert.Equal("sheetData,mergeCells,hyperlinks,pageMargins", Shape(sheet, "/x:worksheet"));
            Assert.Equal("2", Texts(sheet, "//x:mergeCells/@count"));
            Assert.Equal("A1:B1 | A2:A3", Texts(sheet, "//x:mergeCell/@ref"));
            // The web link keeps only an r:id, which points to an External relationship. The
            // "Data!C5" link gets location and display and no relationship.
            Assert.Equal("A1,rId1, | A2,,Data!C5,there", string.Join(" | ", Nodes(sheet, "//x:hyperlink").Cast<XmlElement>().Select(h =>
                h.GetAttribute("ref") + "," + h.GetAttribute("id", "http://schemas.openxmlformats.org/officeDocument/2006/relationships") +
                "," + h.GetAttribute("location") + (h.HasAttribute("display") ? "," + h.GetAttribute("display") : ""))));
            var rel = (XmlElement)Nodes(Part(pkg, SheetRels), "//rr:Relationship")[0];
            Assert.Equal("https://example.org/,External,http://schemas.openxmlformats.org/officeDocument/2006/relationships/hyperlink",
                rel.GetAttribute("Target") + "," + rel.GetAttribute("TargetMode") + "," + rel.GetAttribute("Type"));
        }

        [Fact]
        public void AWebLinkTakesThePrinterSettingsIdWhenThatIsTheHighestAndTheNextIdOtherwise()
        {
            const string Rel = "http://schemas.openxmlformats.org/officeDocument/2006/relationships/";
            string printer = "<Relationships xmlns=\"http://schemas.openxmlformats.org/package/2006/relationships\">" +
                "<Relationship Id=\"rId1\" Type=\"" + Rel + "drawing\" Target=\"../drawings/drawing1.xml\"/>" +
                "<Relationship Id=\"rId2\" Type=\"" + Rel + "printerSettings\" Target=\"../printerSettings/printerSettings1.bin\"/></Relationships>";
            // Template: rId1 is a drawing, and rId2 is the printer settings that pageSetup refers
            // to.
            var xlsx = Open(Xlsx("<sheetData/><pageSetup r:id=\"rId2\"/>", true, SheetRels, printer));
            xlsx.WriteHyperlink("Data", "A", 1, "site", "http://example.org/");
            byte[] pkg = xlsx.GetOpenXMLFile();
            // Here the printer settings hold the highest Id (2), so they move to rId3, pageSetup
            // follows them, and the hyperlink takes rId2. Substring drops the Type prefix.
            Assert.Equal("rId1 drawing | rId3 printerSettings | rId2 hyperlink", string.Join(" | ", Nodes(Part(pkg, SheetRels), "//rr:Relationship").Cast<XmlElement>()
                .Select(r => r.GetAttribute("Id") + " " + r.GetAttribute("Type").Substring(Rel.Length))));
            Assert.Equal("rId3", Texts(Part(pkg, "xl/worksheets/sheet1.xml"), "//x:pageSetup/@r:id"));
            Assert.Equal("rId2", Texts(Part(pkg, "xl/worksheets/sheet1.xml"), "//x:hyperlink/@r:id"));

            // With the drawing at rId9, the highest Id is 9, so the printer settings keep rId2 and
            // the link gets rId10.
            xlsx = Open(Xlsx("<sheetData/>", true, SheetRels, printer.Replace("rId1", "rId9")));
            xlsx.WriteHyperlink("Data", "A", 1, "site", "ftp://example.org/");
            pkg = xlsx.GetOpenXMLFile();
            Assert.Equal("rId9 | rId2 | rId10", Texts(Part(pkg, SheetRels), "//rr:Relationship/@Id"));
        }

        [Fact]
        public void SheetsAreGotAddedAndDeleted()
        {
            var xlsx = Open(Xlsx("<sheetData><row r=\"1\"><c r=\"A1\"><v>5</v></c></row></sheetData>"));
            Assert.Equal("5", xlsx.GetSheet("Data").InnerText);
            var sheet = new XmlDocument();
            sheet.LoadXml("<worksheet xmlns=\"" + XLSX.NS_MAIN + "\"><sheetData/></worksheet>");
            // The new sheet is expected to take worksheets/sheet2.xml, the part the removed Styles
            // sheet had.
            xlsx.AddSheet("New", sheet);
            xlsx.WriteCell("New", "B", 2, "in new", "Text");
            xlsx.WriteHyperlink("New", "B", 2, "site", "https://example.org/");
            xlsx.DeleteSheet("Data");
            Assert.False(xlsx.IsSheet("Data"));

            byte[] pkg = xlsx.GetOpenXMLFile();
            var workbook = Part(pkg, "xl/workbook.xml");
            Assert.Equal("New", Texts(workbook, "//x:sheet/@name"));
            // Follows the remaining sheet's r:id through the workbook relationships to its part
            // path.
            string target = Texts(Part(pkg, "xl/_rels/workbook.xml.rels"), "//rr:Relationship[@Id='" + Texts(workbook, "//x:sheet/@r:id") + "']/@Target");
            Assert.Equal("worksheets/sheet2.xml", target);
            // "in new" becomes shared string 4, with the Text style s=1.
            Assert.Equal("B2:s:1:4", Cells(Part(pkg, "xl/" + target)));
            Assert.Equal("https://example.org/", Texts(Part(pkg, "xl/worksheets/_rels/sheet2.xml.rels"), "//rr:Relationship/@Target"));
            Assert.Null(Raw(pkg, "xl/worksheets/sheet1.xml"));
            // Deleting Data removes sheet1.xml and its Override, which leaves these three in this
            // order.
            Assert.Equal("/xl/workbook.xml | /xl/sharedStrings.xml | /xl/worksheets/sheet2.xml", Texts(Part(pkg, "[Content_Types].xml"), "//ct:Override/@PartName"));
        }

        [Fact]
        public void ColumnLettersAndNumbersConvertBothWays()
        {
            // Columns are numbered in bijective base 26: ZA = 26·26 + 1 = 677, ZZ = 26·26 + 26 =
            // 702, AAA = 676 + 26 + 1 = 703.
            var pairs = new[] { Tuple.Create(1, "A"), Tuple.Create(26, "Z"), Tuple.Create(27, "AA"), Tuple.Create(677, "ZA"), Tuple.Create(702, "ZZ"), Tuple.Create(703, "AAA") };
            Assert.Equal(pairs.Select(p => p.Item2), pairs.Select(p => XLSX.IntToColumn(p.Item1)));
            Assert.Equal(pairs.Select(p => p.Item1), pairs.Select(p => XLSX.ColumnToInt(p.Item2.ToLower())));
            // Columns compare by number and ignore case: AA (27) comes after Z (26).
            Assert.True(XLSX.CompareColumns("AA", "Z") > 0);
            Assert.True(XLSX.CompareColumns("B", "C") < 0);
            Assert.Equal(0, XLSX.CompareColumns("c", "C"));
        }
    }
}
