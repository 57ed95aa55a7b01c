/*
 * Checks the elements built in code, a Table with its rows and cells and a Paragraph with text and
 * data fields. Each is inserted with CreateTable or CreateParagraph, and word/document.xml is read
 * back through the Pkg helpers. CheckFormatAndContent is tested on its own, and so are the lookup
 * extensions over field lists. Each document comes from Open, a fresh package whose body ends with
 * the placemark #m#. Grid and Cell build tables and cells in a line or two.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using cz.belletix.LibOpenXML.DocxElement;
using cz.belletix.OpenXML.LibXLSX;
using Xunit;
using static cz.belletix.OpenXML.Tests.Pkg;

namespace cz.belletix.OpenXML.Tests
{
    public class DocxElementTests
    {
        /// <summary>
        /// Each call gives a new directory and package, so no test sees another test's changes.
        /// </summary>
        static DOCX Open()
        {
            return new DOCX(NewDir(), Docx(P("#m#")));
        }

        /// <summary>
        /// ColSpan is set before AddCell, and the cell is returned so the test can set borders,
        /// padding and height afterwards.
        /// </summary>
        static TableCell Cell(TableRow row, string text, int span = 1)
        {
            var cell = new TableCell { ColSpan = span };
            cell.ContentParagraph.Text = text;
            row.AddCell(cell);
            return cell;
        }

        /// <summary>
        /// Widths are percentages, one per grid column, and only the widths given are added.
        /// </summary>
        static Table Grid(int columns, params int[] widths)
        {
            var table = new Table { ColumnCount = columns };
            table.ColumnWidthsInPercent.AddRange(widths);
            return table;
        }

        [Fact]
        public void CreateTablePlacesATableBuiltInCodeBeforeThePlacemark()
        {
            var table = Grid(3, 20, 30, 50);
            table.Border = 1;
            var row = new TableRow();
            table.AddRow(row);
            var wide = Cell(row, "wide [F]", 2);
            wide.BorderWidthBottom = 1;
            wide.PaddingLeft = 2;
            wide.VerticalAlignment = VerticalAlignmentType.Middle;
            wide.Height = 15;
            Cell(row, "narrow").Height = 10;
            // Settings made after the cells are added still reach every cell paragraph.
            table.KeepTogether = true;
            table.DocumentItemId = 4;
            // The field belongs to the table through DocumentItemId 4, and its name [F] appears in
            // the wide cell's text. The output puts its text in a text box in the first cell.
            var field = new TextField { Name = "[F]", DocumentItemId = 4 };
            field.TextContent.Text = "boxed";
            table.TextFields = new List<TextField> { field };
            Assert.True(table.CheckFormatAndContent());

            var doc = Open();
            doc.CreateTable("m", table);
            // One width too many makes the table invalid, so the second CreateTable throws and the
            // body still holds one table.
            table.ColumnWidthsInPercent.Add(10);
            Assert.Equal("Bad table format!", Assert.Throws<Exception>(() => doc.CreateTable("m", table)).Message);

            var xml = Part(doc.GetOpenXMLFile(), "word/document.xml");
            Assert.Equal("tbl,p,sectPr", Shape(xml, "/w:document/w:body"));
            Assert.Equal("tblPr,tblGrid,tr", Shape(xml, "//w:tbl"));
            // pct 5000 is the full width, counted in fiftieths of a percent.
            Assert.Equal("pct,5000", Texts(xml, "//w:tblW/@w:type") + "," + Texts(xml, "//w:tblW/@w:w"));
            Assert.Equal("top,left,bottom,right,insideH,insideV", Shape(xml, "//w:tblBorders"));
            Assert.Equal("single,8", Texts(xml, "//w:tblBorders/w:top/@w:val") + "," + Texts(xml, "//w:tblBorders/w:top/@w:sz"));
            Assert.Equal("gridCol,gridCol,gridCol", Shape(xml, "//w:tblGrid"));
            // The tallest cell gives the row height, in twentieths.
            Assert.Equal("300", Texts(xml, "//w:trHeight/@w:val"));
            Assert.Equal("tcW:pct,gridSpan,tcBorders,tcMar,vAlign / tcW:pct", Shape(xml, "//w:tcPr"));
            Assert.Equal("2", Texts(xml, "//w:gridSpan/@w:val"));
            // Each cell takes the widths of the grid columns it spans.
            Assert.Equal("2500 | 2500", Texts(xml, "//w:tcW/@w:w"));
            Assert.Equal("top,left,bottom,right", Shape(xml, "//w:tcBorders"));
            // Only the bottom width was set on the wide cell, so its other sides are none, and the
            // narrow cell gets no tcBorders at all.
            Assert.Equal("none | none | single | none", Texts(xml, "//w:tcBorders/*/@w:val"));
            Assert.Equal("top:dxa,left:dxa,bottom:dxa,right:dxa", Shape(xml, "//w:tcMar"));
            // PaddingLeft 2 is expected as 16 on the left margin, with all other sides 0.
            Assert.Equal("0 | 16 | 0 | 0", Texts(xml, "//w:tcMar/*/@w:w"));
            Assert.Equal("center", Texts(xml, "//w:vAlign/@w:val"));
            Assert.Equal("keepNext / keepNext", Shape(xml, "//w:tc/w:p/w:pPr"));
            Assert.Equal("boxed", Texts(xml, "//w:tc[1]/w:p/w:r/w:pict/v:shape/v:textbox/w:txbxContent"));
        }

        [Fact]
        public void CheckFormatAndContentWantsAWidthForEveryColumnAndSpansThatFillTheGrid()
        {
            var table = Grid(3, 50, 50);
            // Three columns with two widths fail. Adding a third width of 0 passes, so zero counts
            // as a width.
            Assert.False(table.CheckFormatAndContent());
            table.ColumnWidthsInPercent.Add(0);
            Assert.True(table.CheckFormatAndContent());

            var row = new TableRow();
            table.AddRow(row);
            Cell(row, "a", 2);
            // Spans must sum to the column count exactly: 2 fails, 2 + 1 passes, and 2 + 1 + 1
            // fails.
            Assert.False(table.CheckFormatAndContent());
            Cell(row, "b");
            Assert.True(table.CheckFormatAndContent());
            Cell(row, "c");
            Assert.False(table.CheckFormatAndContent());
        }

        [Fact]
        public void CreateParagraphWritesMarkupStylesAndFields()
        {
            var doc = Open();
            // The paragraph text spells the mark [name], while the field's Name is [NAME]. The
            // assertions still expect a grey text box, and the blank field text set to the name.
            var field = new TextField { Name = "[NAME]", DocumentItemId = 7, Id = 3 };
            doc.CreateParagraph("m", new Paragraph
            {
                Text = "plain [B]bold[N] [I]it[N] [U]un[N] [name] [DATA]",
                ParagraphStyle = "Body",
                HorizontalAlignment = HorizontalAlignmentType.Block,
                FontSize = 11,
                KeepNext = true,
                DocumentItemId = 7,
                TextFields = new List<TextField> { field },
                DataFields = new List<DataFieldText> { new DataFieldText { Name = "[DATA]", DocumentItemId = 7, Id = 5, Text = "val" } }
            });
            // DocumentItemId 8 differs from the field's 7, and the assertion expects only "no
            // fields " as this paragraph's text.
            doc.CreateParagraph("m", new Paragraph { Text = "no fields [NAME]", DocumentItemId = 8, TextFields = new List<TextField> { new TextField { Name = "[NAME]", DocumentItemId = 7 } } });
            // A null paragraph adds nothing, so the last body paragraph is still the placemark.
            doc.CreateParagraph("m", null);

            var xml = Part(doc.GetOpenXMLFile(), "word/document.xml");
            Assert.Equal("pStyle,keepNext,jc", Shape(xml, "//w:p[1]/w:pPr"));
            // Block alignment is expected as jc both.
            Assert.Equal("Body,both", Texts(xml, "//w:p[1]/w:pPr/w:pStyle/@w:val") + "," + Texts(xml, "//w:p[1]/w:pPr/w:jc/@w:val"));
            // The spaces around each marked-up segment stay.
            Assert.Equal("plain bold it un  val", string.Concat(Nodes(xml, "/w:document/w:body/w:p[1]/w:r/w:t").Cast<XmlNode>().Select(t => t.InnerText)));
            Assert.Equal("sz,szCs / b,sz,szCs / sz,szCs / i,sz,szCs / sz,szCs / sz,szCs,u / sz,szCs / sz,szCs / noProof / sz,szCs", Shape(xml, "/w:document/w:body/w:p[1]/w:r/w:rPr"));
            // FontSize 11 is written as 22, in half-points.
            Assert.Equal("22", Texts(xml, "/w:document/w:body/w:p[1]/w:r[1]/w:rPr/w:sz/@w:val"));
            // A text field is a grey text box; a blank text takes the field's name.
            Assert.Equal("#d8d8d8", Texts(xml, "/w:document/w:body/w:p[1]/w:r/w:pict/v:shape/@fillcolor"));
            Assert.Equal("[NAME]", field.TextContent.Text);
            // A data field is a form text field between bookmarks of its id.
            Assert.Equal("[DATA],5,5", Texts(xml, "//w:bookmarkStart/@w:name") + "," + Texts(xml, "//w:bookmarkStart/@w:id") + "," + Texts(xml, "//w:bookmarkEnd/@w:id"));
            Assert.Equal("[DATA] | val", Texts(xml, "//w:ffData/w:name/@w:val") + " | " + Texts(xml, "//w:ffData/w:textInput/w:default/@w:val"));
            Assert.Equal("begin | separate | end", Texts(xml, "//w:fldChar/@w:fldCharType"));
            Assert.Equal(" FORMTEXT ", Texts(xml, "//w:instrText"));
            Assert.Equal("no fields  | #m#", Texts(xml, "/w:document/w:body/w:p[position() > 1]"));
        }

        [Fact]
        public void FieldListsAreSearchedByNameWithItemIdAndById()
        {
            var texts = new List<TextField> { new TextField { Name = "[A]", DocumentItemId = 1, Id = 10 }, new TextField { Name = "[A]", DocumentItemId = 2, Id = 11 } };
            var datas = new List<DataFieldText> { new DataFieldText { Name = "[D]", DocumentItemId = 1, Id = 20 } };
            // Both fields are named [A], so DocumentItemId 2 picks Id 11. The name match is
            // case-sensitive.
            Assert.Equal(11, texts.GetTextFieldByName("[A]", 2).Id);
            Assert.Null(texts.GetTextFieldByName("[a]", 2));
            Assert.Equal(2, texts.GetTextFieldById(11).DocumentItemId);
            Assert.Null(texts.GetTextFieldById(12));
            Assert.Equal(20, datas.GetDataFieldTextByName("[D]", 1).Id);
            Assert.Null(datas.GetDataFieldTextByName("[D]", 2));
            Assert.Equal("[D]", datas.GetDataFieldTextById(20).Name);
            // A null list gives null rather than throwing.
            Assert.Null(((List<DataFieldText>)null).GetDataFieldTextById(20));
        }
    }
}
